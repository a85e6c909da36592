/*
 * Checks how PriceComponentValidity groups its valid weekdays into aggregates through
 * OptimalValidity. Consecutive days make one aggregate, even when the run wraps from Sunday to
 * Monday. Separate runs give one aggregate each, in week order, and a validity with no day gives
 * null.
 */
using System.Globalization;
using MelteZo.Model;
using Xunit;

namespace MelteZo.Tests.Core;

public class PriceComponentValidityTests
{
    /// <summary>
    /// Builds a validity where only the listed days are set, with the same fixed times on every
    /// day, so the tests differ only in their days.
    /// </summary>
    private static PriceComponentValidity ValidOn(params DayOfWeek[] days) =>
        new(true,
            days.Contains(DayOfWeek.Monday), days.Contains(DayOfWeek.Tuesday), days.Contains(DayOfWeek.Wednesday),
            days.Contains(DayOfWeek.Thursday), days.Contains(DayOfWeek.Friday), days.Contains(DayOfWeek.Saturday),
            days.Contains(DayOfWeek.Sunday), 480, 1200, null);

    [Fact]
    public void ConsecutiveDaysGroupIntoOneAggregateEvenAcrossTheWeekEnd()
    {
        // Fixes the current culture before OptimalValidity is read, so the grouping does not
        // depend on the machine running the test.
        CultureInfo.CurrentCulture = new CultureInfo("it-IT");

        // Friday to Sunday runs straight into Monday across the week's end, so all four days must
        // land in one aggregate of length 4.
        var validity = ValidOn(DayOfWeek.Friday, DayOfWeek.Saturday, DayOfWeek.Sunday, DayOfWeek.Monday);

        var aggregate = Assert.Single(validity.OptimalValidity);
        Assert.Equal(4, aggregate.Length);
    }

    [Fact]
    public void SeparateRunsGiveOneAggregateEachInWeekOrder()
    {
        CultureInfo.CurrentCulture = new CultureInfo("it-IT");

        // Wednesday is missing, so Monday–Tuesday forms one run and Thursday another run holding a
        // single day.
        var validity = ValidOn(DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Thursday);

        Assert.Collection(validity.OptimalValidity,
            first =>
            {
                Assert.Equal(DayOfWeek.Monday, first.StartDay);
                Assert.Equal(DayOfWeek.Tuesday, first.EndDay);
            },
            second => Assert.Equal(DayOfWeek.Thursday, Assert.Single(second.ValidityDays).DayOfWeek));
    }

    [Fact]
    public void NoValidDayGivesNoAggregate()
    {
        // The expected result is null, not an empty collection.
        Assert.Null(ValidOn().OptimalValidity);
    }
}
