/*
 * Hosts the tabbed root page, binds one component to each of its three tab pages, and gates tab
 * switches through access control and the router. A tab chosen by the user is not shown directly:
 * the page change is undone, AccessControl is asked, and only on approval is the component handed
 * to Router.MountComponent. Page changes made through SetCurrentTabComponent are marked by
 * IsSettingCurrentTabComponent and only refresh the tab icons. Components are matched to tab pages
 * by comparing OwnLayout with the page reference, and TabItems is indexed by position in
 * RootPage.Children.
 */
using MelteZo.Extension;
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Provider.Core;
using MelteZo.Store;
using MelteZo.Ux;
using NGettext;
using VueSharp;


namespace MelteZo.Vue
{
	public class RootComponent : MountableComponent, LocalizableElement
    {
        public RootComponent(MelteZoStore store, Router router, CatalogProvider catalogProvider, ComponentFactory componentFactory, AccessControl accessControl)
        {
            Store = store;
            Router = router;
            CatalogProvider = catalogProvider;
            AccessControl = accessControl;
            ComponentFactory = componentFactory;
	        Components = new List<MountableComponent>();

            // Built before CreateRootPage, which subscribes the handlers that index into this
            // array.
            TabItems = CreateTabsStates();

            CreateRootPage();
        }

        public void ApplyLocalization(ICatalog catalog)
        {
            foreach (var component in Components)
            {
                if (component is LocalizableElement localizableElement)
                {
                    localizableElement.ApplyLocalization(catalog);
                }
            }
        }

        #region Private properties
        private MelteZoStore Store { get; }
        private RootPage RootPage { get; set; }
        private Router Router { get; }
        private CatalogProvider CatalogProvider { get; }
        private ComponentFactory ComponentFactory { get; }
        private AccessControl AccessControl { get; }
        /// <summary>
        /// True only while SetCurrentTabComponent assigns RootPage.CurrentPage, so the page-change
        /// handlers can tell a programmatic switch from a user tap.
        /// </summary>
        private bool IsSettingCurrentTabComponent { get; set; }
        #endregion

        #region Public properties
        public List<MountableComponent> Components { get; }
        /// <summary>
        /// The tab page currently counted as selected; HandlePagesIcon moves it forward, and
        /// HandleCurrentPageChanged restores it to undo a user tap.
        /// </summary>
        public Page LastSelectedPage { get; private set; }
        #endregion

        #region Tabs

        private TabItemState[] TabItems { get; }
        #endregion

        #region Component interface implementation

        public VisualElement OwnLayout => RootPage;

        public Task OnDestroyed()
        {
            return Task.CompletedTask;
        }

        public async Task OnMounted(object state)
        {
            var catalog = await CatalogProvider.GetLocalCatalog();
            ApplyLocalization(catalog);
        }

        public Task OnMounting()
        {
            // Gives the initial current page its selected icon and records it as LastSelectedPage.
            HandlePagesIcon();
            return Task.CompletedTask;
        }
        #endregion

        public async Task SetCurrentTabComponent<T>(object state) where T : MountableComponent
        {
            var component = ComponentFactory.CreateComponent<T>();

            await SetCurrentTabComponent(component, state);
        }

        public Task SetCurrentTabComponent(MountableComponent component, object state)
        {
            IsSettingCurrentTabComponent = true;

            Components.FirstOrDefault(c => c.OwnLayout == LastSelectedPage)?.OnDestroyed();

            if (RootPage != null)
            {
	            if (component.OwnLayout is Page page)
	            {
	                // Assigning CurrentPage raises CurrentPageChanged; with the flag set, the
	                // handler takes its icon branch, which has no await, so LastSelectedPage is
	                // already updated when control returns here.
	                RootPage.CurrentPage = page;
	                // Fills LastSelectedPage only if it is still null, for example when the page
	                // was already current and no change event fired.
	                LastSelectedPage ??= RootPage.CurrentPage;
	            }
            }

            // Cleared after the assignment so that later page changes are again treated as user
            // taps.
            IsSettingCurrentTabComponent = false;

            return Task.CompletedTask;
        }

        private void CreateRootPage()
        {
            RootPage = new RootPage();
            RootPage.Initialize();

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                // On Android the root page also reports tab taps by index, together with a
                // callback that answers whether the component at that index may be shown.
                RootPage.ConfigureForAndroid(HandleTabRequested, HandleMakeSureCanShowComponent);
            }

            RootPage.CurrentPageChanged += HandleCurrentPageChanged;

            BindComponents();
        }

        private void BindComponents()
        {
            if (RootPage == null)
            {
                return;
            }

            BindComponent<ServiceStationsComponent>(RootPage.ServiceStationsPage);
            BindComponent<CardsComponent>(RootPage.CardsPage);
            BindComponent<SettingsComponent>(RootPage.SettingsPage);
        }

        private void BindComponent<T>(VisualElement ownLayout) where T : TabbedComponent
        {
            var component = ComponentFactory.CreateComponent<T>();
            // The component reuses an existing tab page of RootPage as its layout, which is what
            // lets the handlers find it by page reference.
            component.OwnLayout = ownLayout;

            Components.Add(component);

            component.ConfigureLayout();
        }

        private static TabItemState[] CreateTabsStates()
        {
            if (Application.Current == null)
            {
                // Without a running application no tab states exist, so TabItems is empty.
                return Array.Empty<TabItemState>();
            }

            var disabledTextColor = ResourceExtensions.GetResource<Color>("darkBlueGrey21") ?? Colors.LightGray;

            // All three tabs start enabled, and each disabled icon equals its normal icon. The
            // array order (service stations, cards, settings) has to match RootPage.Children,
            // since every handler indexes TabItems by child position.
            var serviceStationsTabState = new TabItemState
            {
                AppTab = AppTabs.ServiceStations,
                Icon = "service_stations_tab.png",
                SelectedIcon = "service_stations_selected_tab.png",
                DisabledIcon = "service_stations_tab.png",
                IsDisabled = false,
                DisabledTextColor = disabledTextColor
            };

            var cardsTabState = new TabItemState
            {
                AppTab = AppTabs.Cards,
                Icon = "cards_tab.png",
                SelectedIcon = "cards_selected_tab.png",
                DisabledIcon = "cards_tab.png",
                IsDisabled = false,
                DisabledTextColor = disabledTextColor
            };

            var settingsTabState = new TabItemState
            {
                AppTab = AppTabs.Settings,
                Icon = "settings_tab.png",
                SelectedIcon = "settings_selected_tab.png",
                DisabledIcon = "settings_tab.png",
                IsDisabled = false,
                DisabledTextColor = disabledTextColor
            };

            return new[]
            {
                serviceStationsTabState,
                cardsTabState,
                settingsTabState
            };
        }

        #region Events handling

        private async void HandleCurrentPageChanged(object sender, EventArgs e)
        {
            if (RootPage == null)
            {
                return;
            }

            // Returns on a change back to the recorded page; the revert further down re-raises
            // this event and stops here.
            if (LastSelectedPage == RootPage.CurrentPage)
            {
                return;
            }

            if (IsSettingCurrentTabComponent)
            {
                HandlePagesIcon();
                RootPage.RaiseUpdateIcons();
            }
            else
            {
                var selected = RootPage.Children.IndexOf(RootPage.CurrentPage);
                // A tap on a disabled tab is undone at once, with no access check.
                if (TabItems[selected].IsDisabled)
                {
                    RootPage.CurrentPage = LastSelectedPage;
                    return;
                }

                var queuedPage = RootPage.CurrentPage;
                // The tap is undone before the asynchronous access check, so the previous page
                // stays visible unless approval leads to a mount.
                RootPage.CurrentPage = LastSelectedPage;

                var component = Components.FirstOrDefault(c => c.OwnLayout == queuedPage);
                if (component == null)
                {
                    return;
                }

                // If access is refused, the previously selected page stays current and nothing is
                // mounted.
                var status = await AccessControl.ComponentRequested(component);
                if (status)
                {
                    await Router.MountComponent(component, null);
                }
            }
	    }
	
	    private void HandlePagesIcon()
	    {
            if (RootPage == null)
            {
                return;
            }

            // Example: moving from the first tab to the third gives selectedTabIdx 2 and
            // lastSelectedTabIdx 0, so the third page gets "settings_selected_tab.png" and the
            // first goes back to "service_stations_tab.png".
            var selectedTabIdx = RootPage.Children.IndexOf(RootPage.CurrentPage);
            var lastSelectedTabIdx = RootPage.Children.IndexOf(LastSelectedPage);

	        RootPage.CurrentPage.IconImageSource = TabItems[selectedTabIdx].SelectedIcon;

	        // IndexOf returns -1 when LastSelectedPage is null or not a child, as on the first
	        // call, so no previous icon is reset then.
	        if (lastSelectedTabIdx >= 0 && LastSelectedPage != null)
	        {
	            LastSelectedPage.IconImageSource = TabItems[lastSelectedTabIdx].Icon;
	        }

            // Recording the current page here is what makes later HandleCurrentPageChanged calls
            // for this same page return early.
            LastSelectedPage = RootPage.CurrentPage;

	        Components.FirstOrDefault(c => c.OwnLayout == RootPage.CurrentPage);
	        RootPage.RaiseUpdateIcons();
	    }

        private bool HandleMakeSureCanShowComponent(int selectedIdx)
        {
            if (RootPage == null)
            {
                return false;
            }

            var queuedPage = RootPage.Children[selectedIdx];
            var component = Components.FirstOrDefault(c => c.OwnLayout == queuedPage);

            // False when no bound component uses the page at this index; otherwise AccessControl
            // decides.
            return component != null && AccessControl.CanShowComponent(component);
        }

        private async Task HandleTabRequested(int selectedIdx)
        {
            // Unlike HandleCurrentPageChanged, this path does not revert the current page; during
            // a programmatic switch it only refreshes the icons.
            if (IsSettingCurrentTabComponent)
            {
                HandlePagesIcon();
                RootPage?.RaiseUpdateIcons();
            }
            else if (!TabItems[selectedIdx].IsDisabled)
            {
                // For an enabled tab, the bound component is looked up and mounted only if
                // AccessControl approves.
                var queuedPage = RootPage?.Children[selectedIdx];
                var component = Components.FirstOrDefault(c => c.OwnLayout == queuedPage);
                if (component != null)
                {
                    var status = await AccessControl.ComponentRequested(component);
                    if (status)
                    {
                        await Router.MountComponent(component, null);
                    }
                }
            }
        }

        #endregion
	}
}
