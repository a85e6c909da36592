/*
 * Page for adding a stage that wraps an embedded stage-search control. Configure stores the
 * back-icon callback and passes providers and callbacks to the search, and Initialize then sets
 * the search's mode. On appearing, the search entry gets focus. When the page is popped, the
 * search context ends with an empty string. Localization sets the title and passes the catalog on
 * to the search.
 */
using NGettext;
using MelteZo.Model.Core;
using MelteZo.Provider.Core;
using MelteZo.Model;

namespace MelteZo.Ux
{
	public partial class AddNewDirectionStagePage : PushablePage, LocalizableElement
	{
		Func<Task> actOnBackIconTapped;

		Func<Task>
			ActOnBackIconTapped
		{
			get => actOnBackIconTapped;
			set
			{
				// Setting the same delegate again skips both the assignment and the
				// property-changed notification.
				if (object.Equals(actOnBackIconTapped, value))
					return;

				actOnBackIconTapped = value;
				OnPropertyChanged(nameof(ActOnBackIconTapped));
			}
		}

		public AddNewDirectionStagePage()
		{
			InitializeComponent();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			DirectionStageSearch.FocusEntry();
		}

        public void Configure
		(
			CatalogProvider catalogProvider,
			AppConfigurationProvider configurationProvider,
			AnalyticsProvider analyticsProvider,

			Func<GeotaggedEntity, Task>
				actOnAddressSearchResultTapped,

			Func<Task>
				actOnUseMyPositionTapped,

			Func<string, Task<IEnumerable<Place>>>
				actOnGetPlaces,

			Func<Task>
				actOnBackIconTapped
		)
		{
            ActOnBackIconTapped = actOnBackIconTapped;

            DirectionStageSearch.Configure(catalogProvider, configurationProvider, analyticsProvider, actOnAddressSearchResultTapped, actOnUseMyPositionTapped, actOnGetPlaces);
        }

        public void Initialize(bool isStartingPositionForItinerary, bool isGeolocationGranted)
		{
			DirectionStageSearch.Initialize(isStartingPositionForItinerary, isGeolocationGranted);
		}

		public override void OnPopped()
		{
			// The null-conditional skips ending the search if the control is not yet set.
			DirectionStageSearch?.EndSearchContext(string.Empty);
		}

		public override void OnPushed()
		{

		}

		public void ApplyLocalization(ICatalog catalog)
		{
			PageTitle.Text = catalog.GetString("Aggiungi tappa");
            DirectionStageSearch.ApplyLocalization(catalog);
		}

		async void HandleNavigationBackIconTapped(object sender, EventArgs e)
		{
			// With no callback configured, tapping back does nothing.
			if (ActOnBackIconTapped != null)
				await ActOnBackIconTapped();
		}
	}
}
