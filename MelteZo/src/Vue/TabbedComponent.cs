using VueSharp;

namespace MelteZo.Vue
{
	/// <summary>
	/// A component shown in one tab of the root page; the root component hands it its tab page as
	/// OwnLayout, then lets it configure that layout.
	/// </summary>
	public abstract class TabbedComponent : MountableComponent
	{
		public abstract VisualElement OwnLayout { get; set; }

		public abstract Task OnMounting();

		public abstract Task OnMounted(object state);

		public abstract Task OnDestroyed();

		public abstract void ConfigureLayout();
	}
}
