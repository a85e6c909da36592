using MelteZo.Core.Model;
using System.Globalization;

namespace MelteZo.Model;

/// <summary>
/// This immutable struct represents an aggregation of consecutive weekdays in which a certain entity
/// is valid (e.g. a certain price may be set valid during Tue, Wed and Thu so they will be
/// in a single ValidityAggregate struct)
/// </summary>
public readonly struct ValidityAggregate
{
    public IList<ValidityDay> ValidityDays { get; }
    /// <summary>
    /// StartDay and EndDay follow culture week order, not enum order, because ValidityDays is
    /// sorted by priority.
    /// </summary>
    public DayOfWeek? StartDay => ValidityDays?.FirstOrDefault()?.DayOfWeek;
    public DayOfWeek? EndDay => ValidityDays?.LastOrDefault()?.DayOfWeek;
    public int Length => ValidityDays?.Count ?? 0; // Aggregate length in days
    /// <summary>
    /// Length dominates, since DisplayPriority is at most 7; a longer run always outranks a shorter
    /// one. Example: 3 days starting on the culture's first weekday give 10*3 + 7 - 7 = 30.
    /// </summary>
    public int Priority => (10 * Length) + DisplayPriority;
    /// <summary>
    /// Smaller first-day priority raises DisplayPriority, so a start nearer the culture's first
    /// weekday wins ties on length; 0 when empty.
    /// </summary>
    public int DisplayPriority => ((7 - ValidityDays?.FirstOrDefault()?.Priority)) ?? 0; // Display Priority: Choose start day of the week

    public ValidityAggregate(IList<DayOfWeek> validDaysOfWeek) =>
        ValidityDays = GetValidityDays(validDaysOfWeek);

    private static IList<ValidityDay> GetValidityDays(IList<DayOfWeek> validDaysOfWeek)
    {
        // Depends on the current culture, so the same days can be ordered and prioritised
        // differently per locale.
        var firstDayOfWeek = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
        var validityDays = new List<ValidityDay>();

        foreach (var day in validDaysOfWeek)
        {
            var diff = (int)day - (int)firstDayOfWeek;
            if (diff < 0)
            {
                // Wraps negative offsets into the range 0–6. Example: Sunday with Monday first
                // gives 0 - 1 = -1, which becomes 6.
                diff = 7 + diff;
            }

            // Priority runs from 7 for the culture's first weekday down to 1 for its last.
            var priority = 7 - diff;

            validityDays.Add(new ValidityDay(day, priority));
        }

        // Sorting by descending priority orders the days as a week in this culture, starting from
        // its first day.
        validityDays = validityDays
            .OrderByDescending(x => x.Priority)
            .ToList();

        return validityDays;
    }
}
