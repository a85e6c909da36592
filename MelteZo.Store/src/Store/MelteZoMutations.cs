namespace MelteZo.Store;

/// <summary>
/// Mutation names for Commit; each is the name of its mutation class.
/// </summary>
public static class MelteZoMutations
{
    public const string SetCurrentCustomerCredentials = nameof(Store.SetCurrentCustomerCredentials);
}
