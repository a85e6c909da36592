namespace MelteZo.Store;

/// <summary>
/// Action names for Dispatch; each is the name of its action class.
/// </summary>
public static class MelteZoActions
{
    public const string Signout = nameof(Store.Signout);
}
