namespace MelteZo.Store;

/// <summary>
/// Payload type of a dispatch that carries no payload; its default is null.
/// </summary>
public class EmptyArgument
{
}
