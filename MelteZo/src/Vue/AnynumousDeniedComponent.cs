namespace MelteZo.Vue
{
	/// <summary>
	/// Marks a component that only a signed-in customer may open.
	/// </summary>
	public interface AnynumousDeniedComponent
	{
	}
}
