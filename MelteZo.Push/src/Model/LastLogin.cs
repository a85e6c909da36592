/*
 * Trigger recording a login's timestamp and whether it succeeded, both fixed at construction.
 */
namespace MelteZo.Push.Model;

public class LastLogin : TriggerBase
{
    public LastLogin(DateTime timestamp, bool isSuccess) : base(timestamp)
    {
        IsSuccess = isSuccess;
    }

    public bool IsSuccess { get; }
}
