using MelteZo.Model;
using MelteZo.Model.Core;
using Microsoft.Maui.Controls;
using NGettext;

namespace MelteZo.Ux;

/// <summary>
/// Header of the itinerary page: a close icon, the route from its first to its last stage with
/// the number of service stations found (and the range, when one was given), and a filters icon
/// carrying the number of active filters.
/// </summary>
public partial class ItineraryHeader : ContentView, LocalizableElement
{
    private Action? _actOnCloseTapped;
    private Func<Task>? _actOnFiltersTapped;
    private ICatalog? _catalog;
    private int _serviceStationsCount;
    private double? _range;

    public ItineraryHeader()
    {
        InitializeComponent();
    }

    public void Configure(Action actOnCloseTapped, Func<Task> actOnFiltersTapped)
    {
        _actOnCloseTapped = actOnCloseTapped;
        _actOnFiltersTapped = actOnFiltersTapped;
    }

    public void Initialize()
    {
        Route.Text = string.Empty;
        Summary.Text = string.Empty;
        Update(0);
    }

    /// <summary>
    /// The route reads e.g. "La tua posizione - Via Roma 1, Milano".
    /// </summary>
    public void Update(DisplayDirectionsItinerary displayDirectionsItinerary, IEnumerable<DisplayServiceStation> serviceStations)
    {
        var places = displayDirectionsItinerary?.Itinerary?.Places;

        Route.Text = places is { Count: > 0 }
            ? $"{places.First().ItineraryDenomination} - {places.Last().ItineraryDenomination}"
            : string.Empty;

        _serviceStationsCount = serviceStations?.Count() ?? 0;
        _range = displayDirectionsItinerary?.Range;

        UpdateSummary();
    }

    /// <summary>
    /// The badge shows only for one or more filters.
    /// </summary>
    public void Update(int filtersBadgeNumber)
    {
        Badge.Text = filtersBadgeNumber.ToString();
        BadgeContainer.IsVisible = filtersBadgeNumber > 0;
    }

    public void ApplyLocalization(ICatalog catalog)
    {
        _catalog = catalog;

        UpdateSummary();
    }

    /// <summary>
    /// E.g. "12 stazioni di servizio · Autonomia 250 km". Before ApplyLocalization only the count
    /// is shown.
    /// </summary>
    private void UpdateSummary()
    {
        if (_catalog == null)
        {
            Summary.Text = _serviceStationsCount.ToString();
            return;
        }

        var serviceStations = _catalog.GetPluralString("{0} stazione di servizio", "{0} stazioni di servizio",
            _serviceStationsCount, _serviceStationsCount);

        Summary.Text = _range != null
            ? $"{serviceStations} · {_catalog.GetString("Autonomia {0} km", _range.Value)}"
            : serviceStations;
    }

    private void HandleCloseTapped(object sender, TappedEventArgs e)
    {
        _actOnCloseTapped?.Invoke();
    }

    private async void HandleFiltersTapped(object sender, TappedEventArgs e)
    {
        if (_actOnFiltersTapped != null)
        {
            await _actOnFiltersTapped();
        }
    }
}
