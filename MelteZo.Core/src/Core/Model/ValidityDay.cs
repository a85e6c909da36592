/*
 * Pairs a weekday with its rank; ValidityAggregate sets the rank to 7 minus the day's offset from
 * the culture's first weekday, giving 1 to 7.
 */
namespace MelteZo.Core.Model;

public class ValidityDay
{
    public DayOfWeek DayOfWeek { get; }
    public int Priority { get; }

    public ValidityDay(DayOfWeek dayOfWeek, int priority)
    {
        DayOfWeek = dayOfWeek;
        Priority = priority;
    }
}
