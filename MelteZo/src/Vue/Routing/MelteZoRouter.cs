using MelteZo.Model.Core;
using MelteZo.Provider.Core;
using VueSharp;

namespace MelteZo.Vue.Routing
{
	/// <summary>
	/// Mounts components as the app's page, or as the page of their tab when the mounted root
	/// component holds them, and pushes components modally on top until their Present task ends.
	/// Popups and snackbars are drawn into ForemostComponent: the last pushed component, else the
	/// mounted one.
	/// </summary>
	public class MelteZoRouter : Router
	{
		public MelteZoRouter(ComponentFactory componentFactory, CatalogProvider catalogProvider)
		{
			ComponentFactory = componentFactory;
			CatalogProvider = catalogProvider;
			PushedComponents = new Stack<Component>();
		}

		private ComponentFactory ComponentFactory { get; }
		private CatalogProvider CatalogProvider { get; }
		private Stack<Component> PushedComponents { get; }
		private RootComponent? RootComponent { get; set; }
		private MountableComponent? MountedComponent { get; set; }

		public Component ForemostComponent => PushedComponents.Count > 0 ? PushedComponents.Peek() : MountedComponent;

		public Task MountComponent<Tc>(object? props = null) where Tc : MountableComponent =>
			MountComponent(ComponentFactory.CreateComponent<Tc>(), props);

		public async Task MountComponent(MountableComponent component, object? state = null)
		{
			await component.OnMounting();

			if (RootComponent != null && RootComponent.Components.Contains(component))
			{
				await RootComponent.SetCurrentTabComponent(component, state);
			}
			else if (component.OwnLayout is Page page)
			{
				RootComponent = component as RootComponent;
				Application.Current!.MainPage = page;
			}

			MountedComponent = component;

			await ApplyLocalization(component);
			await component.OnMounted(state);

			// A mounted root shows the component of the tab it opens on.
			if (component is RootComponent rootComponent &&
			    rootComponent.OwnLayout is TabbedPage { CurrentPage: var currentPage })
			{
				var tabComponent = rootComponent.Components.FirstOrDefault(c => c.OwnLayout == currentPage);

				if (tabComponent != null)
					await MountComponent(tabComponent, null);
			}
		}

		public async Task<TR> PushComponent<TC, TR>(object? state = null) where TC : PushableComponent<TR>
		{
			var component = ComponentFactory.CreateComponent<TC>();
			var navigation = Application.Current!.MainPage!.Navigation;

			await ApplyLocalization(component);
			await component.Prepare();

			// The page is shown before its state is presented, so what Present starts (animations,
			// popups) happens on a page that is on screen.
			PushedComponents.Push(component);
			await navigation.PushModalAsync((Page)component.OwnLayout, false);

			try
			{
				return await component.Present(state);
			}
			finally
			{
				PushedComponents.Pop();
				await navigation.PopModalAsync(false);
				await component.Release();
			}
		}

		private async Task ApplyLocalization(Component component)
		{
			if (component is LocalizableElement localizableElement)
				localizableElement.ApplyLocalization(await CatalogProvider.GetLocalCatalog());
		}
	}
}
