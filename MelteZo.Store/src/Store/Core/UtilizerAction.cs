namespace MelteZo.Store.Core;

/// <summary>
/// The profile actions, for nameof: each member is named after its action class.
/// </summary>
public enum UtilizerAction
{
    StoreCurrentCustomer
}
