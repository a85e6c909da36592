/*
 * Lets the user choose an itinerary place, either by searching addresses or by taking the device
 * position. The chosen place is delivered as a DisplayItineraryPlace through the task returned by
 * Present, or null if the user goes back. The page is created lazily and configured once with four
 * handlers. Prepare seeds the search anchor with the configured fallback map center. Present
 * checks the location permission to tell the page whether the position option is usable, and
 * Release drops the page. A position lookup falls back step by step: a fresh fix, then the
 * device's last known location, then the stored utilizer location, then the fallback center.
 */
using VueSharp;
using MelteZo.Ux;
using MelteZo.Provider.Core;
using MelteZo.Xform;
using MelteZo.Model;
using MelteZo.Service.Core;
using MelteZo.Store;
using Microsoft.Maui.Devices.Sensors;
using MelteZo.Model.Core;
using NGettext;


namespace MelteZo.Vue
{
    /// <summary>
    /// E’ la pagina su cui puoi specificare un punto di partenza o di arrivo di un itinerario:
    /// la pagina ha due modalità operative distinte, determinate da
    /// un parametro che viene passato nel momento in cui la si presenta. Se il parametro presentato è `true`, la
    /// pagina si comporta come schermata di configurazione del punto di partenza.
    /// </summary>
    public class AddNewDirectionStageComponent : PushableComponent<DisplayItineraryPlace>, LocalizableElement
    {
        private CatalogProvider CatalogProvider { get; }
        private AppConfigurationProvider AppConfigurationProvider { get; }
        private AnalyticsProvider AnalyticsProvider { get; }
        private PlacesProvider PlacesProvider { get; }
        private MelteZoStore Store { get; }
        private GeolocationAgent GeolocationAgent { get; }
        /// <summary>
        /// Holds a flag that is true only for a fresh fix, plus three locations, including
        /// MapAnchorLocation and AddressSearchAnchorLocation. Prepare sets it and
        /// HandleUseMyPositionTapped replaces it; HandleGetPlaces reads it with the null-forgiving
        /// operator, so it needs Prepare to have run first.
        /// </summary>
        private UtilizerLocations? UtilizerLocations { get; set; }
        private AddNewDirectionStagePage? AddNewDirectionStagePage { get; set; }
        private bool WasLayoutConfigured { get; set; }
        /// <summary>
        /// The result type is nullable because going back completes the task with null instead of a
        /// place.
        /// </summary>
        private TaskCompletionSource<DisplayItineraryPlace?>? CompletionSource { get; set; }

        public AddNewDirectionStageComponent(
            MelteZoStore store,
            CatalogProvider catalogProvider,
            AppConfigurationProvider appConfigurationProvider,
            AnalyticsProvider analyticsProvider,
            PlacesProvider placesProvider,
            GeolocationAgent geolocationAgent)
        {
            CatalogProvider = catalogProvider;
            AppConfigurationProvider = appConfigurationProvider;
            AnalyticsProvider = analyticsProvider;
            PlacesProvider = placesProvider;
            Store = store;
            GeolocationAgent = geolocationAgent;
        }

        public void ApplyLocalization(ICatalog catalog)
        {
            EnsureLayout();
            // EnsureLayout runs first so that localization also works before Prepare has created
            // the page.
            AddNewDirectionStagePage!.ApplyLocalization(catalog);
        }

        public Microsoft.Maui.Controls.VisualElement OwnLayout => AddNewDirectionStagePage!;

        public async Task Prepare()
        {
            await EnsureConfiguredLayout();
            // Searches start around the fallback center rather than the device position until the
            // user asks for their own position.
            UtilizerLocations = await GetBootstrapUtilizerLocation(false);
            AddNewDirectionStagePage!.OnPushed();
        }

        public Task<DisplayItineraryPlace?> Present(object? state)
        {
            CompletionSource = new TaskCompletionSource<DisplayItineraryPlace?>();
            // Not awaited: the permission check and page initialization finish after the task has
            // already been returned.
            PresentInternal(state);
            return CompletionSource.Task;
        }

        public async Task Release()
        {
            await EnsureConfiguredLayout();
            AddNewDirectionStagePage!.OnPopped();
            DisposeLayout();
        }

        private void EnsureLayout()
        {
            if (AddNewDirectionStagePage == null)
            {
                AddNewDirectionStagePage = new AddNewDirectionStagePage();
            }
        }

        private Task EnsureConfiguredLayout()
        {
            if (!WasLayoutConfigured)
            {
                WasLayoutConfigured = true;
                EnsureLayout();
                AddNewDirectionStagePage!.Configure(
                    CatalogProvider,
                    AppConfigurationProvider,
                    AnalyticsProvider,
                    HandleFoundPlaceTapped,
                    HandleUseMyPositionTapped,
                    HandleGetPlaces,
                    HandleBackIconTapped);
            }
            return Task.CompletedTask;
        }

        private void DisposeLayout()
        {
            AddNewDirectionStagePage = null;
            WasLayoutConfigured = false;
        }

        private async Task PresentInternal(object? state)
        {
            // Only a boxed true selects starting-point mode; null, false or any non-bool state
            // yields false.
            var isStartingPositionForItinerary = state is bool b && b;
            var status = await GeolocationAgent.GetGeolocationStatus();
            // Only a Granted status counts as available; any other status tells the page that
            // geolocation is unavailable.
            var geolocationIsAvailabile = status.LocationWhenInUsePermissionStatus == ServicePermissionStatus.Granted;
            AddNewDirectionStagePage!.Initialize(isStartingPositionForItinerary, geolocationIsAvailabile);
        }

        private async Task<UtilizerLocations> GetActualUtilizerLocations()
        {
            var conf = await AppConfigurationProvider.GetAppConfiguration();
            // The timeout is read from configuration in seconds; for example, a GpsTimeoutS of 10
            // gives a request that waits up to 10 seconds.
            var geolocationRequest = new GeolocationRequest(GeolocationAccuracy.Default, TimeSpan.FromSeconds(conf.GpsTimeoutS));
            var actualLocation = await Geolocation.GetLocationAsync(geolocationRequest);
            // A null fix falls back to the transient chain instead of failing.
            if (actualLocation == null)
            {
                return await GetTransientUtilizerLocations();
            }
            // The true flag marks a fresh fix, and the same location is used for all three
            // anchors.
            var locations = new UtilizerLocations(true, actualLocation, actualLocation, actualLocation);
            return locations;
        }

        private async Task<UtilizerLocations> GetTransientUtilizerLocations()
        {
            var transientLocation = await Geolocation.GetLastKnownLocationAsync();
            // If the device has no last known location, the location stored on the current
            // utilizer in the store is used instead.
            transientLocation ??= Store.State.ProfileState.CurrentUtilizer.LastKnownLocation;
            if (transientLocation == null)
            {
                // With no location from either source, the configured fallback center is used.
                return await GetBootstrapUtilizerLocation(false);
            }
            var transientLocations = new UtilizerLocations(false, transientLocation, transientLocation, transientLocation);
            return transientLocations;
        }

        /// <summary>
        /// Se non si può determinare il punto sulla mappa si usano AppConfiguration.FallbackMapCenterLatitude e AppConfiguration.FallbackMapCenterLongitude.
        /// </summary>
        private async Task<UtilizerLocations> GetBootstrapUtilizerLocation(bool forceNullAddressSearch)
        {
            var conf = await AppConfigurationProvider.GetAppConfiguration();
            var fallbackLocation = new Location(conf.FallbackMapCenterLatitude, conf.FallbackMapCenterLongitude);
            // When forceNullAddressSearch is true, the address search anchor is left null; every
            // call shown passes false.
            var locations = new UtilizerLocations(
                false, 
                fallbackLocation, 
                forceNullAddressSearch ? null : fallbackLocation,
                fallbackLocation);
            return locations;
        }

        private Task HandleBackIconTapped()
        {
            // A null result tells the presenter that the user went back without choosing a place.
            CompletionSource!.TrySetResult(null);
            return Task.CompletedTask;
        }

        private async Task HandleUseMyPositionTapped()
        {
            // This may wait up to the configured GPS timeout, and whichever anchor it falls back
            // to also becomes the anchor for later address searches.
            UtilizerLocations = await GetActualUtilizerLocations();
            var catalog = await CatalogProvider.GetLocalCatalog();
            var displayItineraryPlace = new DisplayItineraryPlace
            {
                Latitude = UtilizerLocations.Value.MapAnchorLocation.Latitude,
                Longitude = UtilizerLocations.Value.MapAnchorLocation.Longitude,
                IndexInItinerary = -1,
                IsCurrentUtilizerPosition = true,
                ItineraryDenomination = catalog.GetString("La tua posizione"),
                IsEmpty = false
            };
            CompletionSource!.TrySetResult(displayItineraryPlace);
        }

        private async Task<IEnumerable<Place>> HandleGetPlaces(string query)
        {
            // Searches are positioned around the current address search anchor, which is the
            // fallback center until the user's own position has been requested.
            return await PlacesProvider.GetPlaces(
                query, 
                UtilizerLocations!.Value.AddressSearchAnchorLocation.Latitude, 
                UtilizerLocations!.Value.AddressSearchAnchorLocation.Longitude);
        }

        private async Task HandleFoundPlaceTapped(GeotaggedEntity foundPlace)
        {
            // Only DisplayPlace results are handled; any other entity, or an Id with no detailed
            // place, leaves the task pending and the page open.
            if (foundPlace is DisplayPlace displayPlace)
            {
                Place? place = await PlacesProvider.GetDetailedPlace(displayPlace.Id);
                if (place != null)
                {
                    var catalog = await CatalogProvider.GetLocalCatalog();
                    var displayItineraryPlace = place.Value.ToDisplayItineraryPlace(catalog);
                    // Replaces the denomination with the address and municipality; for example,
                    // address "A 1" in municipality "B" gives "A 1, B".
                    displayItineraryPlace.ItineraryDenomination = $"{displayItineraryPlace.Address}, {displayItineraryPlace.Municipality}";
                    displayItineraryPlace.IsCurrentUtilizerPosition = false;
                    displayItineraryPlace.IsEmpty = false;
                    CompletionSource!.TrySetResult(displayItineraryPlace);
                }
            }
        }
    }
}
