namespace MelteZo.Core;

/// <summary>
/// Marks a provider contract that the container builds and hands to its users.
/// </summary>
public interface Injectable
{
}
