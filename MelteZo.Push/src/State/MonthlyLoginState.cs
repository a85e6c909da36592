/*
 * Immutable record of a start date and a login count, built by System.Text.Json through its
 * annotated constructor.
 */
namespace MelteZo.Push.State;

using System;
using System.Text.Json.Serialization;

public record MonthlyLoginState
{
    /// <summary>
    /// Defaults are DateTime.MinValue and zero logins.
    /// </summary>
    public MonthlyLoginState()
    {
    }

    [JsonConstructor]
    public MonthlyLoginState(DateTime currentStartDate, int numberOfMonthlyLogins)
    {
        this.CurrentStartDate = currentStartDate;
        this.NumberOfMonthlyLogins = numberOfMonthlyLogins;
    }

    public DateTime CurrentStartDate { get; }

    public int NumberOfMonthlyLogins { get; }
}
