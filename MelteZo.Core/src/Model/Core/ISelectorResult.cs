namespace MelteZo.Model.Core;

/// <summary>
/// Outcome of a selector popup; the app's SelectorResult carries the chosen item.
/// </summary>
public interface ISelectorResult
{
}
