/*
 * Runs a page where the user builds a route of stages and picks filters, then returns the finished
 * itinerary through a task. Prepare configures the page once, with radius, fuel, charging and
 * connector options and the page callbacks, and shows two empty placeholder stages. Present
 * creates a fresh completion source and fills in the stages and the last filter set; it returns
 * before that filling finishes. The page callbacks (show itinerary, reorder, add, cancel) and the
 * per-stage commands read the page's stages, renumber them through ComputeNewStages and push them
 * back. The show-itinerary and cancel callbacks complete the task. Release drops the page and the
 * configured flag, so the next Prepare builds a new page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelteZo.Extension;
using MelteZo.Provider.Core;
using MelteZo.Service.Core;
using MelteZo.Store;
using MelteZo.Ux;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using NGettext;
using VueSharp;
using Microsoft.Maui;
using MelteZo.Model;
using MelteZo.Model.Core;

namespace MelteZo.Vue;

/// <summary>Component to handling directions input</summary>
public class DirectionComponent : PushableComponent<ItineraryInput>, Component, Model.Core.LocalizableElement
{
    #region Fields

    /// <summary>
    /// True while a clicked stage is being replaced through the pushed stage picker.
    /// CanEnterInStageChangeContext reads it as the CanExecute of each stage's click command.
    /// </summary>
    private bool _directionStagesChangeContextEntered;

    #endregion

    #region Properties

    private Router Router { get; }

    private SearchRadiusesProvider SearchRadiusesProvider { get; }

    private EmbeddedFuelTypeProvider EmbeddedFuelTypeProvider { get; }

    private EmbeddedChargingTypeProvider EmbeddedChargingTypeProvider { get; }

    private EmbeddedConnectorTypeProvider EmbeddedConnectorTypeProvider { get; }

    private AppConfigurationProvider AppConfigurationProvider { get; }

    private GeolocationAgent GeolocationAgent { get; }

    private MelteZoStore Store { get; }

    private CatalogProvider CatalogProvider { get; }

    private DirectionProvider DirectionProvider { get; }

    private UtilizerProvider UtilizerProvider { get; }

    private Navigator Navigator { get; }

    private SafeAreaInsetsInfo SafeAreaInsetsInfo { get; }

    private StatusBarInfo StatusBarInfo { get; }

    private RouteServiceStationProvider RouteServiceStationProvider { get; }

    /// <summary>
    /// Guards EnsureConfiguredLayout so the page is configured at most once until DisposeLayout
    /// clears it.
    /// </summary>
    private bool WasLayoutConfigured { get; set; }

    /// <summary>
    /// Replaced on each Present. The show-itinerary and cancel handlers complete it with
    /// TrySetResult, so only the first of them sets the result.
    /// </summary>
    private TaskCompletionSource<ItineraryInput> CompletionSource { get; set; }

    /// <summary>
    /// Copied from the ItineraryInfo passed to Present and handed to the page's Initialize.
    /// </summary>
    private bool IsShowingEv { get; set; }

    /// <summary>Directions page</summary>
    protected DirectionPage DirectionPage { get; set; }

    #endregion

    #region Constructors

    /// <summary>Create a new component using dependency injection services</summary>
    public DirectionComponent(
        MelteZoStore store,
        Router router,
        SearchRadiusesProvider searchRadiusesProvider,
        EmbeddedFuelTypeProvider embeddedFuelTypeProvider,
        AppConfigurationProvider appConfigurationProvider,
        EmbeddedChargingTypeProvider embeddedChargingTypeProvider,
        EmbeddedConnectorTypeProvider embeddedConnectorTypeProvider,
        GeolocationAgent geolocationAgent,
        CatalogProvider catalogProvider,
        DirectionProvider directionProvider,
        UtilizerProvider utilizerProvider,
        Navigator navigator,
        RouteServiceStationProvider routeServiceStationProvider,
        SafeAreaInsetsInfo safeAreaInsetsInfo,
        StatusBarInfo statusBarInfo)
    {
        // The constructor only stores services; the page itself is created lazily by EnsureLayout.
        Store = store;
        Router = router;
        EmbeddedFuelTypeProvider = embeddedFuelTypeProvider;
        EmbeddedChargingTypeProvider = embeddedChargingTypeProvider;
        EmbeddedConnectorTypeProvider = embeddedConnectorTypeProvider;
        SearchRadiusesProvider = searchRadiusesProvider;
        AppConfigurationProvider = appConfigurationProvider;
        GeolocationAgent = geolocationAgent;
        CatalogProvider = catalogProvider;
        DirectionProvider = directionProvider;
        UtilizerProvider = utilizerProvider;
        Navigator = navigator;
        SafeAreaInsetsInfo = safeAreaInsetsInfo;
        StatusBarInfo = statusBarInfo;
        RouteServiceStationProvider = routeServiceStationProvider;
    }

    #endregion
    
    #region Additional members

    /// <inheritdoc />
    public VisualElement OwnLayout => DirectionPage;

    /// <inheritdoc />
    public async Task Prepare()
    {
        // Must run first because it creates DirectionPage; without it the null-conditional calls
        // below would do nothing.
        await EnsureConfiguredLayout();

        // Origin and destination placeholders. They keep index -1 from GenerateEmptyStage because
        // they do not pass through ComputeNewStages.
        var initialStages = new List<DisplayItineraryPlace>
        {
            GenerateEmptyStage(),
            GenerateEmptyStage()
        };
        
        DirectionPage?.InitializePlaceholder(initialStages);
        DirectionPage?.OnPushed();
    }
    
    /// <inheritdoc />
    public Task<ItineraryInput> Present(object state)
    {
        // A new source per presentation, so a result set for an earlier presentation cannot
        // complete this one.
        CompletionSource = new TaskCompletionSource<ItineraryInput>();
        
        // Not awaited: the task is returned at once and completes only when the user shows an
        // itinerary or cancels. If state is not an ItineraryInfo, nothing is initialized.
        PresentInternal(state);

        return CompletionSource.Task;
    }

    /// <inheritdoc />
    public async Task Release()
    {
        // Configures the page first if Prepare never ran, so OnPopped still reaches a page before
        // it is discarded.
        await EnsureConfiguredLayout();
        
        DirectionPage?.OnPopped();

        // Clearing both the page and the flag makes the next Prepare build and configure a new
        // page.
        DisposeLayout();
    }
    
    /// <inheritdoc />
    public void ApplyLocalization(ICatalog catalog)
    {
        // Creates the page, without configuring it, so localization can be applied even before
        // Prepare.
        EnsureLayout();
        DirectionPage?.ApplyLocalization(catalog);
    }

    /// <summary>Prepare the internal layout of this instance</summary>
    protected virtual void EnsureLayout()
    {
        // Virtual so a subclass can supply its own page; ??= keeps an existing one.
        DirectionPage ??= new DirectionPage();
    }

    /// <summary>
    /// Always yields exactly two stages: an origin, then a destination. For example, with
    /// permission granted and a place with coordinates, the result is [current position, place].
    /// With permission denied and a null place, it is two empty stages.
    /// </summary>
    private async Task<IEnumerable<DisplayItineraryPlace>> EnsureFieldForStages(DisplayItineraryPlace itineraryPlace)
    {
        var initialStages = new List<DisplayItineraryPlace>();

        try
        {
            // Any exception from the status, catalog or location lookups falls into the catch and
            // yields an empty origin instead.
            var geolocationStatus = await GeolocationAgent.GetGeolocationStatus();
            
            if (geolocationStatus.LocationWhenInUsePermissionStatus == ServicePermissionStatus.Granted)
            {
                var catalog = await CatalogProvider.GetLocalCatalog();
                var actualUtilizerLocations = await GetActualUtilizerLocations();
                
                // The coordinates come from the fallback chain in GetActualUtilizerLocations:
                // fresh fix, last known, stored profile location, configured map center. Latitude
                // and Longitude are null only if MapAnchorLocation is null, yet IsEmpty stays
                // false.
                initialStages.Add(new DisplayItineraryPlace
                {
                    IndexInItinerary = 0,
                    ItineraryDenomination = catalog.GetString("La tua posizione"),
                    IsCurrentUtilizerPosition = true,
                    Latitude = actualUtilizerLocations.MapAnchorLocation?.Latitude,
                    Longitude = actualUtilizerLocations.MapAnchorLocation?.Longitude,
                    IsEmpty = false
                });
            }
            else
            {
                var defaultInputStage = GenerateEmptyStage();
                defaultInputStage.IndexInItinerary = 0;
                
                initialStages.Add(defaultInputStage);
            }
        }
        catch (Exception)
        {
            var defaultInputStage = GenerateEmptyStage();
            defaultInputStage.IndexInItinerary = 0;
                
            initialStages.Add(defaultInputStage);
        }
        
        // Both coordinates are required; a place missing either one gives an empty destination.
        // The index 0 written here is replaced by ComputeNewStages.
        if (itineraryPlace != null && itineraryPlace.Latitude.HasValue && itineraryPlace.Longitude.HasValue)
        {
            initialStages.Add(new DisplayItineraryPlace
            {
                IndexInItinerary = 0,
                Id = itineraryPlace.Id,
                ItineraryDenomination = $"{itineraryPlace.Address}, {itineraryPlace.Municipality}",
                Latitude = itineraryPlace.Latitude,
                Longitude = itineraryPlace.Longitude,
                IsEmpty = false
            });
        }
        else
        {
            var defaultConcreteInputStage = GenerateEmptyStage();
            defaultConcreteInputStage.IndexInItinerary = 1;
            
            initialStages.Add(defaultConcreteInputStage);
        }

        if (initialStages.Count < 2)
        {
            var missingStage = GenerateEmptyStage();
            missingStage.IndexInItinerary = initialStages.Count;

            initialStages.Add(missingStage);
        }
        
        // Renumbers the stages to 0..n-1 and attaches their commands, so the indexes assigned
        // above are only provisional.
        return ComputeNewStages(initialStages);
    }

    private async Task PresentInternal(object state)
    {
        // Any other state type leaves the page untouched.
        if (state is not ItineraryInfo parameters)
            return;

        IsShowingEv = parameters.IsShowingEv;
        
        // Activated before the stages are resolved, and on every presentation.
        RouteServiceStationProvider.Activate();

        // The location lookup can wait up to the configured GPS timeout before the page is
        // initialized.
        var initialStages = await EnsureFieldForStages(parameters.ItineraryPlace);
        // The filters of the last route shown come back; before any, the initial ones.
        var previousItineraryConfiguration = Store.State?.DirectionState?.DirectionConfiguration
            ?? await DirectionProvider.GetInitialFilterConfiguration(parameters.IsShowingEv);
        
        // Relies on Prepare having created and configured the page; if DirectionPage is null
        // nothing is shown.
        DirectionPage?.Initialize(initialStages, previousItineraryConfiguration, IsShowingEv);
    }

    /// <summary>
    /// Example with three stages: index 0 with coordinates gets user_position.png (even for a
    /// chosen place that is not the current position), index 1 gets waypoint_1.png and index 2 gets
    /// generic_position.png. An origin without coordinates gets generic_position.png.
    /// </summary>
    private string GetItineraryIcon(int indexInItinerary, bool hasLatLng, int numOfItineraryItems)
    {
        string itineraryIconPath;
        
        if (indexInItinerary == 0)
        {
            itineraryIconPath = hasLatLng ? "user_position.png" : "generic_position.png";
        }
        else if (indexInItinerary == numOfItineraryItems - 1)
        {
            itineraryIconPath = "generic_position.png";
        }
        else
        {
            itineraryIconPath = $"waypoint_{indexInItinerary}.png";
        }
        
        return itineraryIconPath;
    }

    /// <summary>
    /// Mutates the given stage objects in place and returns them as a list. With two stages, only
    /// the first is switchable; its top dots are hidden and its bottom dots shown, and the second
    /// is the reverse. With three or more stages, none is switchable.
    /// </summary>
    private IEnumerable<DisplayItineraryPlace> ComputeNewStages(IEnumerable<DisplayItineraryPlace> newStagesSet)
    {
        var flatNewStagesSet = newStagesSet.ToList();
        
        foreach (var (value, i) in flatNewStagesSet.Select((value, i) => (value, i)))
        {
            value.IndexInItinerary = i;
            value.IsSwitchable = flatNewStagesSet.Count == 2 && i == 0;
            value.ItineraryIcon = 
                GetItineraryIcon(value.IndexInItinerary, value is { Latitude: not null, Longitude: not null}, flatNewStagesSet.Count);
            value.TopDottedIsVisible = value.IndexInItinerary > 0;
            value.BottomDottedIsVisible = value.IndexInItinerary < flatNewStagesSet.Count - 1;
            
            // New command instances on every recompute, each bound to this component's handlers.
            value.RemoveStageCommand = 
                new Command<DisplayItineraryPlace>(HandleRemoveItineraryStage);
            
            value.SwitchStageCommand = 
                new Command(HandleSwitchStageCommand);
            
            // Clicks are gated through CanExecute by CanEnterInStageChangeContext, which refuses
            // while another stage is being replaced.
            value.StageClickedCommand = 
                new Command<DisplayItineraryPlace>(async (place) => await HandleStageClicked(place), CanEnterInStageChangeContext);
        }

        return flatNewStagesSet;
    }
    
    /// <summary>
    /// Waits up to GpsTimeoutS seconds for a fix. A null fix falls back to
    /// GetTransientUtilizerLocations; a real fix is marked with a leading true and used for all
    /// three locations.
    /// </summary>
    private async Task<UtilizerLocations> GetActualUtilizerLocations()
    {
        var appConfiguration = await AppConfigurationProvider.GetAppConfiguration();
        var actualLocation = await Geolocation.GetLocationAsync(
            new GeolocationRequest
            {
                DesiredAccuracy = GeolocationAccuracy.Default,
                Timeout = TimeSpan.FromSeconds(appConfiguration.GpsTimeoutS)
            });

        if (actualLocation == null)
        {
            return await GetTransientUtilizerLocations();
        }
        
        return new UtilizerLocations(true, actualLocation, actualLocation, actualLocation);
    }
    
    /// <summary>
    /// Tries the platform's last known location, then the location stored on the current profile,
    /// then the configured map center. Each of these is marked with false.
    /// </summary>
    private async Task<UtilizerLocations> GetTransientUtilizerLocations()
    {
        Location transientLocation = await Geolocation.GetLastKnownLocationAsync();
    
        if (transientLocation != null)
        {
            return new UtilizerLocations(false, transientLocation, transientLocation, transientLocation);
        }
        
        var storedUtilizerLocation = Store.State?.ProfileState?.CurrentUtilizer.LastKnownLocation;

        if (storedUtilizerLocation == null)
        {
            return await GetBootstrapUtilizerLocation(false);
        }
        
        return new UtilizerLocations(false, storedUtilizerLocation, storedUtilizerLocation, storedUtilizerLocation);
    }

    /// <summary>
    /// forceNullAddressSearch nulls only the second location. This file always passes false, so all
    /// three locations are the configured center.
    /// </summary>
    private async Task<UtilizerLocations> GetBootstrapUtilizerLocation(bool forceNullAddressSearch)
    {
        var appConfiguration = await AppConfigurationProvider.GetAppConfiguration();
        var defaultLocation = new Location(appConfiguration.FallbackMapCenterLatitude, appConfiguration.FallbackMapCenterLongitude);

        return new UtilizerLocations(false, defaultLocation, forceNullAddressSearch ? null : defaultLocation, defaultLocation);
    }

    /// <summary>
    /// Index -1 means not yet numbered. IsEmpty and null coordinates mark a stage the user still
    /// has to fill.
    /// </summary>
    private DisplayItineraryPlace GenerateEmptyStage()
    {
        return new DisplayItineraryPlace
        {
            IndexInItinerary = -1,
            ItineraryDenomination = string.Empty,
            Latitude = null,
            Longitude = null,
            IsEmpty = true
        };
    }

    /// <summary>
    /// Turns the page's stages and the chosen filters into an itinerary, asks Navigator for
    /// directions and completes the presentation with the result. The three ItineraryInput shapes
    /// are: success (itinerary, false, false), cancel (null, true, false) and failure (null, false,
    /// true).
    /// </summary>
    private async Task HandleShowItineraryButtonClicked(DirectionFilterConfiguration filterConfiguration)
    {
        try
        {
            var currentUtilizer = Store.State?.ProfileState?.CurrentUtilizer;
            var stages = DirectionPage?.GetStages()?.ToList();

            if (stages == null)
                return;

            var places = stages
                .Select(stage => 
                    new Place(stage.Id, stage.ItineraryDenomination, stage.Description, stage.Latitude, stage.Longitude, stage.Distance))
                .ToList();
            
            await SearchRadiusesProvider.GetDirectionRadiuses("km");
            await EmbeddedFuelTypeProvider.GetFuelTypes();

            // First throws when there are no stages; the catch below turns that into the failure
            // result.
            var firstStage = stages.First();
            // Tells the itinerary whether the route starts at the device position, taken from the
            // flag set by EnsureFieldForStages.
            var takeFromCurrentPosition = firstStage.IsCurrentUtilizerPosition;

            var optimalRadius = filterConfiguration.Range;
            var mustTakeOnlyHighwayStations = filterConfiguration.MustTakeOnlyHighwayStations;
            var fuelTypeId = filterConfiguration.FuelTypeId;
            var chargingTypeId = filterConfiguration.ChargingTypeId;
            var connectorTypeId = filterConfiguration.ConnectorTypeId;

            // The radius is resolved from its id; its Value becomes the itinerary's search radius.
            var foundRadius = await SearchRadiusesProvider.GetDirectionRadius(filterConfiguration.RadiusId);
            
            // The fuel preference is written to both UtilizerProvider and the store, only when it
            // differs from the saved one.
            if (currentUtilizer?.DirectionFuelTypeOrderId != fuelTypeId)
            {
                var newUtilizer =
                    currentUtilizer?.WithDirectionFilterRelatedPreferences(fuelTypeId);
                
                if (newUtilizer != null)
                {
                    UtilizerProvider.SetUtilizer(newUtilizer);
                    Store.Commit("SetCurrentUtilizer", newUtilizer);
                }
            }
            
            // Storing the configuration is what lets PresentInternal restore these filters on the
            // next presentation.
            await Store.Dispatch("UpdateDirectionConfiguration", filterConfiguration);
            
            var itinerary = new Itinerary(takeFromCurrentPosition, places, foundRadius.Value, mustTakeOnlyHighwayStations, optimalRadius, fuelTypeId, chargingTypeId, connectorTypeId, null, filterConfiguration.IsShowingEv);
            var directions = await Navigator.GetDirections(itinerary);
            
            itinerary = itinerary.WithDirections(directions);

            var itineraryInput = new ItineraryInput(itinerary, false, false);

            // TrySetResult ignores the call if cancel already completed the task.
            _ = CompletionSource?.TrySetResult(itineraryInput);
        }
        catch (Exception)
        {
            // Any failure in building stages, looking up the radius, updating preferences or
            // getting directions ends here.
            var itineraryInput = new ItineraryInput(null, false, true);
            _ = CompletionSource?.TrySetResult(itineraryInput);
        }
    }
    
    /// <summary>
    /// Called by the page after a reorder. It renumbers the stages and recomputes their flags and
    /// icons, but unlike the other handlers it does not call Update.
    /// </summary>
    private Task HandleOrderChanged()
    {
        var stages = DirectionPage?.GetStages()?.ToList();
        
        if (stages == null)
            return Task.CompletedTask;
        
        var newStages = ComputeNewStages(stages).ToList();

        for (int i = 0; i < newStages.Count; i++)
        {
            stages[i] = newStages[i];
        }
        
        return Task.CompletedTask;
    }
    
    /// <summary>
    /// isStartingPosition is true only when the page exists and has no stages. A null result from
    /// the picker means it was dismissed and nothing changes.
    /// </summary>
    private async Task HandleAddNewStage()
    {
        var currentStages = DirectionPage?.GetStages()?.ToList();
        bool isStartingPosition = currentStages?.Count == 0;

        var newStage = await Router.PushComponent<AddNewDirectionStageComponent, DisplayItineraryPlace>(isStartingPosition);
        
        if (newStage != null)
        {
            IEnumerable<DisplayItineraryPlace> updatedStages = new List<DisplayItineraryPlace>();

            if (currentStages != null)
            {
                (updatedStages as List<DisplayItineraryPlace>)?.AddRange(currentStages);
            }
            
            (updatedStages as List<DisplayItineraryPlace>)
                ?.Add(newStage);
            
            // The new stage is appended last, so renumbering turns the former last stage into a
            // numbered waypoint.
            updatedStages = ComputeNewStages(updatedStages);
            
            DirectionPage?.Update(updatedStages);
        }
    }

    /// <summary>
    /// Completes the presentation as cancelled, with no itinerary.
    /// </summary>
    private Task HandleCancelItineraryDefinitionContext()
    {
        var itineraryInput = new ItineraryInput(null, true, false);
        
        _ = CompletionSource?.TrySetResult(itineraryInput);
        
        return Task.CompletedTask;
    }
    
    /// <summary>
    /// Removes the first matching stage. If none matches, the list is still renumbered and pushed
    /// back unchanged.
    /// </summary>
    private void HandleRemoveItineraryStage(DisplayItineraryPlace stageToRemove)
    {
        var stages = DirectionPage?.GetStages()?.ToList();
        
        if (stages == null)
            return;
        
        _ = stages.Remove(stageToRemove);

        var newStages = ComputeNewStages(stages);

        DirectionPage?.Update(newStages);
    }
    
    /// <summary>
    /// The parameter is ignored; only the component-wide flag decides.
    /// </summary>
    private bool CanEnterInStageChangeContext(DisplayItineraryPlace stageClicked)
    {
        return !_directionStagesChangeContextEntered;
    }
    
    /// <summary>
    /// The flag stays set for the whole picker round trip, so other stage clicks are refused
    /// meanwhile. For example, clicking index 1 of three opens the picker in non-starting mode, and
    /// its result replaces slot 1, which then gets waypoint_1.png.
    /// </summary>
    private async Task HandleStageClicked(DisplayItineraryPlace stageClicked)
    {
        _directionStagesChangeContextEntered = true;
        
        var desiredIndex = stageClicked.IndexInItinerary;
        var isStartingPosition = desiredIndex == 0;
        
        var newStage = await Router.PushComponent<AddNewDirectionStageComponent, DisplayItineraryPlace>(isStartingPosition);

        if (newStage != null)
        {
            newStage.IndexInItinerary = desiredIndex;
            
            var stages = DirectionPage?.GetStages()?.ToList();
            
            if (stages != null)
            {
                // The index is the one captured when the click began, before the picker was shown.
                stages[desiredIndex] = newStage;
                
                var newStages = ComputeNewStages(stages);
                
                DirectionPage?.Update(newStages);
            }
        }

        _directionStagesChangeContextEntered = false;
    }
    
    /// <summary>
    /// Works only with exactly two stages. After swapping origin and destination, renumbering moves
    /// the switch button and the origin icon to the new first stage.
    /// </summary>
    private void HandleSwitchStageCommand()
    {
        var stages = DirectionPage?.GetStages()?.ToList();
        
        if (stages == null)
            return;
        
        if (stages.Count != 2)
            return;

        var flatStages = stages.Swap(0, 1);
        var newStages = ComputeNewStages(flatStages);

        DirectionPage?.Update(newStages);
    }

    private void DisposeLayout()
    {
        DirectionPage = null;
        WasLayoutConfigured = false;
    }
    
    /// <summary>
    /// The flag is set before any await, so a second call made while options are still loading
    /// returns at once.
    /// </summary>
    private async Task EnsureConfiguredLayout()
    {
        if (!WasLayoutConfigured)
        {
            WasLayoutConfigured = true;
            
            EnsureLayout();
            
            var searchRadiuses = 
                await SearchRadiusesProvider.GetDirectionRadiuses("km");

            var fuelTypes = await EmbeddedFuelTypeProvider.GetFuelTypes();
            var chargingTypes = await EmbeddedChargingTypeProvider.GetChargingTypes();
            var connectorTypes = await EmbeddedConnectorTypeProvider.GetConnectorTypes();
            
            // Entries whose Id is "*" are left out of the options offered on the page.
            fuelTypes = fuelTypes.Where(i => i.Id != "*").ToList();
            chargingTypes = chargingTypes.Where(i => i.Id != "*").ToList();
            connectorTypes = connectorTypes.Where(i => i.Id != "*").ToList();

            var availableFuelTypes =
                fuelTypes.Select(fuelType => 
                    AbstractFilterType.FromDisplayFuelType(fuelType)).ToList();
            
            var availableRadiuses =
                searchRadiuses.Select(radius => 
                    AbstractFilterType.FromDirectionRadius(radius)).ToList();

            var availableChargingTypes = 
                chargingTypes.Select(chargingType => 
                    AbstractFilterType.FromDisplayChargingType(chargingType)).ToList();
            
            var availableConnectorTypes = 
                connectorTypes.Select(connectorType => 
                    AbstractFilterType.FromDisplayConnectorType(connectorType)).ToList();

            // The only place the page callbacks are wired to this component's handlers.
            DirectionPage?.Configure(SafeAreaInsetsInfo, StatusBarInfo, availableRadiuses, availableFuelTypes,
                availableChargingTypes, availableConnectorTypes,
                HandleShowItineraryButtonClicked, HandleOrderChanged,
                HandleAddNewStage, HandleCancelItineraryDefinitionContext);
        }
    }
    
    #endregion
}
