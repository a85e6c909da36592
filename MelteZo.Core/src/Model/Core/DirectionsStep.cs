/*
 * One turn-by-turn step, with its distance, time, end points, instruction markup, maneuver and
 * path.
 */
namespace MelteZo.Model.Core;

public interface DirectionsStep
{
    public DirectionsDistance Distance { get; }

    public DirectionsDuration Duration { get; }

    public GeographicLocation StartLocation { get; }

    public GeographicLocation EndLocation { get; }

    /// <summary>
    /// This holds HTML markup, so it needs rendering or stripping before it is shown as plain text.
    /// </summary>
    public string HtmlInstructions { get; }

    public string Maneuver { get; }

    public DirectionsPolyline Polyline { get; }
}
