/*
 * A distance given both as display text and as a whole number.
 */
namespace MelteZo.Model.Core;

public interface DirectionsDistance
{
	public string Text { get; }

	public int Value { get; }
}
