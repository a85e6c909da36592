/*
 * Drives TriggerAggregator with an in-memory state provider and checks three triggers it works out
 * from app-open times. These are the monthly login count, the daily-user flag and the
 * push-registration prompt. All timestamps are offsets from one fixed start. The state provider is
 * inspected afterwards to see what each call saved.
 */
using MelteZo.Push.Service;
using MelteZo.Push.State;
using Xunit;

namespace MelteZo.Tests.Push;

public class TriggerAggregatorTests
{
    /// <summary>
    /// Holds the saved state in a property the tests can read back. IsRegistered is settable so a
    /// test can simulate a completed push registration.
    /// </summary>
    private sealed class MemoryStateProvider : IStateProvider
    {
        public PushRelatedState State { get; private set; } = new();
        public bool IsRegistered { get; set; }
        public PushRelatedState GetState() => State;
        public void SetState(PushRelatedState state) => State = state;
    }

    private static readonly DateTime Start = new(2026, 3, 10, 9, 0, 0);

    [Fact]
    public void MonthlyLoginsCountWithinAMonthAndRestartAfterIt()
    {
        var aggregator = new TriggerAggregator(new MemoryStateProvider());

        // Trace: the first login counts 1 and day 20 counts 2. One month later the count restarts
        // at 1, and the period timestamp moves to that login.
        Assert.Equal(1, aggregator.GetUpdatedMonthlyLogins(Start).LoginCount);
        Assert.Equal(2, aggregator.GetUpdatedMonthlyLogins(Start.AddDays(20)).LoginCount);
        var nextMonth = aggregator.GetUpdatedMonthlyLogins(Start.AddMonths(1));
        Assert.Equal(1, nextMonth.LoginCount);
        Assert.Equal(Start.AddMonths(1), nextMonth.Timestamp);
        // A login dated before the period start resets the count.
        Assert.Equal(0, aggregator.GetUpdatedMonthlyLogins(Start).LoginCount);
    }

    [Fact]
    public void DailyUserHoldsUpToFifteenDaysOfAbsence()
    {
        var aggregator = new TriggerAggregator(new MemoryStateProvider());

        // The first open makes a daily user, and a 15-day gap keeps the flag. The 16-day gap to
        // day 31 clears it. The very next day, day 32, sets it again.
        Assert.True(aggregator.GetUpdatedIsDailyUsers(Start).IsDailyUser);
        Assert.True(aggregator.GetUpdatedIsDailyUsers(Start.AddDays(15)).IsDailyUser);
        Assert.False(aggregator.GetUpdatedIsDailyUsers(Start.AddDays(31)).IsDailyUser);
        Assert.True(aggregator.GetUpdatedIsDailyUsers(Start.AddDays(32)).IsDailyUser);
    }

    [Fact]
    public void PushRegistrationIsDueOnlyForAnUnregisteredReturnTheNextDay()
    {
        var stateProvider = new MemoryStateProvider();
        var aggregator = new TriggerAggregator(stateProvider);

        // Neither the first open nor a reopen two hours later is due. An open on the following day
        // is, and that flag is saved in the state.
        Assert.False(aggregator.GetUpdatedPushRegistration(Start).MustPushRegistration);
        Assert.False(aggregator.GetUpdatedPushRegistration(Start.AddHours(2)).MustPushRegistration);
        Assert.True(aggregator.GetUpdatedPushRegistration(Start.AddDays(1).AddHours(2)).MustPushRegistration);
        Assert.True(stateProvider.State.PushRegistrationState.MustPushRegistered);

        // Once the device is registered, a later return the next day no longer asks for
        // registration.
        stateProvider.IsRegistered = true;
        Assert.False(aggregator.GetUpdatedPushRegistration(Start.AddDays(2).AddHours(3)).MustPushRegistration);
    }

    [Fact]
    public void EachTriggerKeepsTheOtherSectionsOfTheState()
    {
        var stateProvider = new MemoryStateProvider();
        var aggregator = new TriggerAggregator(stateProvider);

        // Each trigger writes only its own section. After all three calls, every section still
        // holds its own value.
        aggregator.GetUpdatedMonthlyLogins(Start);
        aggregator.GetUpdatedIsDailyUsers(Start);
        aggregator.GetUpdatedPushRegistration(Start);

        Assert.Equal(1, stateProvider.State.MonthlyLoginState.NumberOfMonthlyLogins);
        Assert.True(stateProvider.State.DailyUserState.IsDailyUser);
        Assert.Equal(Start, stateProvider.State.PushRegistrationState.CurrentLastOpenApp);
    }
}
