namespace MelteZo.Ux;

/// <summary>
/// A row of the transactions list: a transaction, a placeholder, or a notice in its place.
/// </summary>
public interface TransactionElement
{
}
