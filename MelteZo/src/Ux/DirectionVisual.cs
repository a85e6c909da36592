namespace MelteZo.Ux;

/// <summary>
/// The page on which the stages and options of a route are chosen.
/// </summary>
public interface DirectionVisual
{
}
