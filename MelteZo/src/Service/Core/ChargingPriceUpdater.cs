/*
 * Loads charging prices for display service stations and writes them onto each station, together
 * with loading and error flags and the itinerary carousel label, price and unit.
 * UpdateChargingPrices starts a run: it stops any run in progress, stores the preferred charging
 * type, increments a run counter, creates a fresh cancellation source and walks the stations
 * through ParallelForEachAsync with UpdateChargingPrice as the per-station step. The run counter
 * stops an older run from clearing IsUpdating after a newer run has begun. StopUpdating cancels
 * and drops the shared token source, and every IsUpdating assignment raises UpdateStateChanged.
 */
using MelteZo.Core.Model;
using MelteZo.Extension;
using MelteZo.Model;
using MelteZo.Provider.Core;
using MelteZo.Xform;

namespace MelteZo.Service.Core;

public class ChargingPriceUpdater
{
    public ChargingPriceUpdater(ChargingPriceProvider chargingPriceProvider,
                                EvConfigurationProvider evConfigurationProvider,
                                CatalogProvider catalogProvider)
    {
        ChargingPriceProvider = chargingPriceProvider;
        EvConfigurationProvider = evConfigurationProvider;
        CatalogProvider = catalogProvider;
    }

    private ChargingPriceProvider ChargingPriceProvider { get; }
    private CatalogProvider CatalogProvider { get; }
    private EvConfigurationProvider EvConfigurationProvider { get; }
    /// <summary>
    /// Backing field for IsUpdating; set true at the start of a run and false only by the latest
    /// run when it finishes.
    /// </summary>
    private bool _isUpdating;
    /// <summary>
    /// Preferred charging type id of the current run ("standard", "fast" or "ultraFast" are
    /// recognised); null means the carousel fields are left untouched.
    /// </summary>
    private string _preferredChargingTypeId;
    /// <summary>
    /// Incremented once per run so a finishing run can tell whether a newer one has started since.
    /// </summary>
    private int _updateRun;

    /// <summary>
    /// Shared cancellation source: replaced at each run start, cancelled and nulled by
    /// StopUpdating.
    /// </summary>
    private CancellationTokenSource? Cts
    {
        get;
        set;
    }

    public event EventHandler UpdateStateChanged;

    /// <summary>
    /// The setter raises UpdateStateChanged on every assignment, including when the value does not
    /// change.
    /// </summary>
    public bool IsUpdating
    {
        get { return _isUpdating; }
        set
        {
            _isUpdating = value;
            UpdateStateChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Per-station step: validates the station, skips it if prices are already present, otherwise
    /// requests prices and converts them with the local catalog.
    /// </summary>
    private async Task UpdateChargingPrice(DisplayServiceStation serviceStation, CancellationToken cancellationToken)
    {
        // Only a single charging station is priced; a list with 0 or 2 entries marks the station
        // as errored, while a null list passes this check and skips the request below.
        if (serviceStation.ChargingStations != null &&
            serviceStation.ChargingStations.Count != 1)
        {
            serviceStation.HadErrorInLoadingChargingPrices = true;
            serviceStation.IsLoadingChargingPrices = false;
            return;
        }

        if (serviceStation.ChargingPrices != null)
        {
            // Any one of the three prices counts as already loaded; the loading flag is left as it
            // is in that case.
            if (serviceStation.ChargingPrices.StandardChargingPrice != null ||
                serviceStation.ChargingPrices.FastChargingPrice != null ||
                serviceStation.ChargingPrices.UltraFastChargingPrice != null)
            {
                // Already have a price
                return;
            }
        }

        var catalog = await CatalogProvider.GetLocalCatalog();
        
        if (_preferredChargingTypeId != null)
        {
            // While the request runs, the carousel shows the loading text and placeholder price so
            // stale values are not displayed.
            serviceStation.ItineraryCarouselFuelType = serviceStation.LoadingLocalizedDescription ?? string.Empty;
            serviceStation.ItineraryCarouselListPrice = serviceStation.LocalizedPricePlaceholder;
            serviceStation.ItineraryCarouselPriceUnit = string.Empty;
        }
        
        if (serviceStation.ChargingStations != null)
        {
            // Single cannot throw here, because the count was checked to be exactly one above.
            var chargingStation = serviceStation.ChargingStations.Single();
            
            // The request uses the shared source's token rather than the cancellationToken
            // parameter; if StopUpdating has nulled the source, a new one is created here.
            if (Cts == null)
            {
                Cts = new CancellationTokenSource();
            }
            var priceResult = await ChargingPriceProvider.GetChargingPrices(chargingStation, Cts.Token);

            if (priceResult.Item1 == CallResult.Success)
            {
                var chargingPrices = priceResult.Item2;
                var chargingPricesList = chargingPrices?.ToList();

                // A null price list or null ConnectorTypes leaves ChargingPrices and
                // IsLoadingChargingPrices unchanged.
                if (chargingPricesList != null && serviceStation.ConnectorTypes != null)
                {
                    // Each pass assigns the same converted prices, so two connector types give the
                    // same result as one; an empty list assigns nothing.
                    foreach (var _ in serviceStation.ConnectorTypes)
                    {
                        var displayChargingPrices = chargingPricesList.ToDisplayChargingPrices(catalog);
                        Console.WriteLine("GOT PRICE FOR STATION " + serviceStation.Id);
                        serviceStation.ChargingPrices = displayChargingPrices;
                        serviceStation.IsLoadingChargingPrices = false;
                    }
                }
                
    
                
                if (_preferredChargingTypeId != null)
                {
                    // Maps the preferred id to an uppercased catalog label and the station's
                    // matching list price and unit; any other id keeps the loading placeholders
                    // set earlier.
                    switch (_preferredChargingTypeId)
                    {
                        case "standard":
                            serviceStation.ItineraryCarouselFuelType =
                                catalog.GetString("Standard").ToUpper();
                            serviceStation.ItineraryCarouselListPrice = serviceStation.ListStandardChargingPrice;
                            serviceStation.ItineraryCarouselPriceUnit = serviceStation.ListStandardChargingPriceUnit;
                            break;
                        case "fast":
                            serviceStation.ItineraryCarouselFuelType =
                                catalog.GetString("Rapida").ToUpper();
                            serviceStation.ItineraryCarouselListPrice = serviceStation.ListFastChargingPrice;
                            serviceStation.ItineraryCarouselPriceUnit = serviceStation.ListFastChargingPriceUnit;
                            break;
                        case "ultraFast":
                            serviceStation.ItineraryCarouselFuelType =
                                catalog.GetString("Ultra rapida").ToUpper();
                            serviceStation.ItineraryCarouselListPrice = serviceStation.ListUltraFastChargingPrice;
                            serviceStation.ItineraryCarouselPriceUnit =
                                serviceStation.ListUltraFastChargingPriceUnit;
                            break;
                    }
                }
            }
            else
            {
                // A non-success call result ends loading with the error flag set.
                serviceStation.HadErrorInLoadingChargingPrices = true;
                serviceStation.IsLoadingChargingPrices = false;
            }
        }
    }

    /// <summary>
    /// Returns false if walking the stations threw; otherwise true.
    /// </summary>
    public async Task<bool>
        UpdateChargingPrices(IEnumerable<DisplayServiceStation> serviceStations, string preferredChargingTypeId)
    {
        var isCompletedSuccessfully = true;
        if (IsUpdating)
        {
            // Cancels the previous run's token so that run stops fetching before this one takes
            // over.
            StopUpdating();
        }

        _preferredChargingTypeId = preferredChargingTypeId;
        // Example: a run takes number 1, a second run starts and takes 2; when the first finishes,
        // 1 does not equal 2, so IsUpdating stays true for the second run.
        var run = ++_updateRun;
        IsUpdating = true;
        Cts = new CancellationTokenSource();
        var cancellationToken = Cts.Token;
        try
        {
            // Each station is passed to UpdateChargingPrice together with this run's token.
            await serviceStations.ParallelForEachAsync(1, cancellationToken, UpdateChargingPrice);
        }
        catch (Exception)
        {
            isCompletedSuccessfully = false;
        }

        if (run == _updateRun)
        {
            IsUpdating = false;
        }
        return isCompletedSuccessfully;
    }

    /// <summary>
    /// Does nothing when no run is active; IsUpdating itself is cleared only when the running
    /// UpdateChargingPrices finishes.
    /// </summary>
    public void StopUpdating()
    {
        if (!IsUpdating)
        {
            return;
        }

        Cts?.Cancel();
        Cts?.Dispose();
        Cts = null;
    }
}
