namespace MelteZo.Store.Core;

/// <summary>
/// The profile mutations, for nameof: each member is named after its mutation class.
/// </summary>
public enum UtilizerMutation
{
    SetCurrentUtilizer,
    SetCurrentCustomerCredentials
}
