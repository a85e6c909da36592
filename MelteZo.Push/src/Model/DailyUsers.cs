/*
 * Trigger pairing a timestamp with a public, writable flag for daily use.
 */
namespace MelteZo.Push.Model;

public class DailyUsers : TriggerBase
{
    public bool IsDailyUser;

    public DailyUsers(bool isDailyUser, DateTime timestamp) : base(timestamp)
    {
        IsDailyUser = isDailyUser;
    }
}
