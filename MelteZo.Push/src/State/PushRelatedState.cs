/*
 * Groups the four state records into one snapshot, equal to another only when every nested record
 * matches by value.
 */
namespace MelteZo.Push.State;

using System.Text.Json.Serialization;

public record PushRelatedState
{
    /// <summary>
    /// Leaves all four nested records null, so readers must check them first.
    /// </summary>
    public PushRelatedState()
    {
    }

    [JsonConstructor]
    public PushRelatedState(
        MonthlyLoginState monthlyLoginState ,
        DailyUserState dailyUserState ,
        PushRegistrationState pushRegistrationState,
        NotificationPreferences notificationPreferences
    ) {
        MonthlyLoginState = monthlyLoginState;
        DailyUserState = dailyUserState;
        PushRegistrationState = pushRegistrationState;
        NotificationPreferences = notificationPreferences;
    }

    /// <summary>
    /// Init accessors, absent on the nested records, let a with expression replace one part.
    /// </summary>
    public MonthlyLoginState MonthlyLoginState { get; init; }

    public DailyUserState DailyUserState { get; init; }

    public PushRegistrationState PushRegistrationState { get; init; }

    public NotificationPreferences NotificationPreferences { get; init; }
}
