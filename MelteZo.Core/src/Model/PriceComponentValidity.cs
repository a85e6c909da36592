/*
 * Describes when a price component applies: a time-bound flag, one flag per weekday, start and end
 * minute values, and an optional offset after session start. The constructor also computes
 * OptimalValidity, which groups the valid weekdays into runs of consecutive days. Starting from
 * each valid day in turn, the code walks the week once with wraparound, cuts the walk into runs at
 * every invalid day, and keeps the grouping whose best run has the highest
 * ValidityAggregate.Priority.
 */
namespace MelteZo.Model;

public class PriceComponentValidity
{
    /// <summary>
    /// Largest DayOfWeek value, Saturday (6); GetNextDayOfWeek uses it to wrap back to Sunday (0).
    /// </summary>
    private static readonly int _dayOfWeekUpperLimit =
        Enum.GetValues(typeof(DayOfWeek))
            .Cast<int>()
            .Max();

    public bool IsTimeBoundPrice { get; }
    public bool IsValidOnMonday { get; }
    public bool IsValidOnTuesday { get; }
    public bool IsValidOnWednesday { get; }
    public bool IsValidOnThursday { get; }
    public bool IsValidOnFriday { get; }
    public bool IsValidOnSaturday { get; }
    public bool IsValidOnSunday { get; }
    public int StartTimeInMinutes { get; }
    public int EndTimeInMinutes { get; }
    public int? TimeAfterSessionStartInMinutes { get; }
    public IList<ValidityAggregate> OptimalValidity { get; }

    public PriceComponentValidity(bool isTimeBound, bool isValidOnMonday, bool isValidOnTuesday,
        bool isValidOnWednesday, bool isValidOnThursday, bool isValidOnFriday, bool isValidOnSaturday,
        bool isValidOnSunday, int startTimeInMinutes, int endTimeInMinutes, int? timeAfterSessionStartInMinutes)
    {
        IsTimeBoundPrice = isTimeBound;
        IsValidOnMonday = isValidOnMonday;
        IsValidOnTuesday = isValidOnTuesday;
        IsValidOnWednesday = isValidOnWednesday;
        IsValidOnThursday = isValidOnThursday;
        IsValidOnFriday = isValidOnFriday;
        IsValidOnSaturday = isValidOnSaturday;
        IsValidOnSunday = isValidOnSunday;
        StartTimeInMinutes = startTimeInMinutes;
        EndTimeInMinutes = endTimeInMinutes;
        TimeAfterSessionStartInMinutes = timeAfterSessionStartInMinutes;
        // Must run after the weekday flags are assigned, because GetOptimalValidity reads them
        // through GetIsValidOnDayOfWeek.
        OptimalValidity = GetOptimalValidity();
    }

    /// <summary>
    /// Any value outside the seven named days counts as not valid.
    /// </summary>
    private bool GetIsValidOnDayOfWeek(DayOfWeek dayOfWeek) =>
        dayOfWeek switch
        {
            DayOfWeek.Sunday => IsValidOnSunday,
            DayOfWeek.Monday => IsValidOnMonday,
            DayOfWeek.Tuesday => IsValidOnTuesday,
            DayOfWeek.Wednesday => IsValidOnWednesday,
            DayOfWeek.Thursday => IsValidOnThursday,
            DayOfWeek.Friday => IsValidOnFriday,
            DayOfWeek.Saturday => IsValidOnSaturday,
            _ => false
        };

    private DayOfWeek GetNextDayOfWeek(DayOfWeek startDayOfWeek)
    {
        var nextDayOfWeek = ((int)startDayOfWeek) + 1;
        // Saturday (6) + 1 = 7 is above the limit, so the next day becomes Sunday (0).
        if (nextDayOfWeek > _dayOfWeekUpperLimit)
        {
            nextDayOfWeek = 0;
        }

        return (DayOfWeek)nextDayOfWeek;
    }

    private IList<ValidityAggregate> GetValidityAggregatesFromDayOfWeek(DayOfWeek startDayOfWeek)
    {
        var validDays = new List<DayOfWeek>(); // List of all valid weekdays
        var result = new List<ValidityAggregate>(); // List of all aggregates of the valid weekdays
        var dayOfWeek = startDayOfWeek;

        // Visits each of the seven days once, starting at startDayOfWeek; an invalid day closes
        // the current run, so a run that wraps past the start day is split in two.
        do
        {
            if (GetIsValidOnDayOfWeek(dayOfWeek))
            {
                validDays.Add(dayOfWeek);
            }
            else
            {
                if (validDays.Any())
                {
                    result.Add(new ValidityAggregate(validDays));
                }

                validDays = new List<DayOfWeek>();
            }

            dayOfWeek = GetNextDayOfWeek(dayOfWeek);
        } while (dayOfWeek != startDayOfWeek);

        // Adds the run still open when the loop returns to the start day.
        if (validDays.Any())
        {
            result.Add(new ValidityAggregate(validDays));
        }

        return result;
    }

    private IList<ValidityAggregate> GetOptimalValidity()
    {
        IList<ValidityAggregate>? combination = null;
        int? maxPriority = null;

        // Only valid days are tried as start days; if no day is valid the loop never runs and null
        // is returned.
        var daysOfWeek = Enum.GetValues(typeof(DayOfWeek))
            .Cast<DayOfWeek>()
            .Where(x => GetIsValidOnDayOfWeek(x));

        foreach (var dayOfWeek in daysOfWeek)
        {
            var validDaysAggregates = GetValidityAggregatesFromDayOfWeek(dayOfWeek).ToList();
            // The list is never empty here: the start day is valid, so at least one run exists and
            // Max does not throw.
            var priority = validDaysAggregates.Max(x => x.Priority);

            // Strict > keeps the earliest start day in enum order, Sunday first, when priorities
            // tie. Example: with only Sat, Sun and Mon valid, starting on Sunday gives runs [Sun,
            // Mon] and [Sat], while starting on Saturday keeps [Sat, Sun, Mon] whole; its priority
            // of at least 30 beats any two-day run, because DisplayPriority stays between 0 and 6.
            if (!maxPriority.HasValue || priority > maxPriority)
            {
                maxPriority = priority;
                combination = validDaysAggregates;
            }
        }

        return combination;
    }
}
