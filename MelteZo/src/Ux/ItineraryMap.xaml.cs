/*
 * Draws an itinerary on a Google map and manages which service-station pin is selected. Callers
 * fill the map through the Draw and Set methods: itinerary points become SavedPin pins, a searched
 * place becomes one Generic pin, and service stations become Place pins tagged with their
 * DisplayServiceStation. Configure must run first, because it stores the selection callback and
 * subscribes the click and selection handlers. A click sets SelectedPin, and the selection handler
 * then swaps icons: the chosen station shows the selected icon and the other stations go
 * transparent, until no station is selected and their own icons return. Both handlers compare
 * against the stored last-selected pin, and the callback fires from the click handler on iOS and
 * from the selection handler on Android.
 */
using System.IO;
using System.Reflection;
using MelteZo.Extension;
using MelteZo.Model;
using MelteZo.Provider.Core;
using Maui.GoogleMaps;
using Microsoft.Maui.Devices;

namespace MelteZo.Ux;

public partial class ItineraryMap : Map
{
    /// <summary>
    /// Station pin that now shows the selected icon, set only by the selection handler for Place
    /// pins and cleared when another pin or no pin takes over; the iOS click path reads it to skip
    /// a repeat callback.
    /// </summary>
    private Pin _latestSelectedPin;

    private Action<DisplayServiceStation> _actOnServiceStationMarkerSelected;

    /// <summary>
    /// Receives the tapped station; the setter ignores an equal value and raises a property change
    /// only on a real change.
    /// </summary>
    private Action<DisplayServiceStation> ActOnServiceStationMarkerSelected
    {
        get => _actOnServiceStationMarkerSelected;
        set
        {
            if (Equals(_actOnServiceStationMarkerSelected, value))
            {
                return;
            }
            _actOnServiceStationMarkerSelected = value;
            OnPropertyChanged(nameof(ActOnServiceStationMarkerSelected));
        }
    }

    public ItineraryMap()
    {
        InitializeComponent();
        ApplyMapStyle();
    }

    /// <summary>
    /// Each call subscribes the handlers again, so calling it twice would run each handler twice
    /// per event.
    /// </summary>
    internal Task Configure(AppConfigurationProvider appConfigurationProvider, Action<DisplayServiceStation> actOnServiceStationMarkerSelected)
    {
        ActOnServiceStationMarkerSelected = actOnServiceStationMarkerSelected;

        BindMapEvents();

        return Task.CompletedTask;
    }

    internal void CenterMap(Position center, bool mustUseCurrentZoomLevel)
    {
        CameraUpdate cameraPosition;

        cameraPosition = CameraUpdateFactory.NewPosition(center);
        // MoveCamera jumps to the new position without animation.
        MoveCamera(cameraPosition);
    }

    internal void SetMapSpan(MapSpan mapSpan)
    {
        // The true argument animates the move to the region.
        MoveToRegion(mapSpan, true);
    }

    internal void EraseCircles()
    {
        Circles.Clear();
    }

    /// <summary>
    /// Circles accumulate until EraseCircles runs; the radius is given in km and converted, so 25
    /// becomes 25000 m.
    /// </summary>
    internal void DrawCircle(ItineraryLocation itineraryLocation, int serviceStationMaxDistanceKm)
    {
        Circle circle = new Circle
        {
            Center = new Position(itineraryLocation.GeographicLocation.Latitude, itineraryLocation.GeographicLocation.Longitude),
            Radius = new Distance(serviceStationMaxDistanceKm * 1000), // We must provide a value in meters
            FillColor = Color.FromRgba(0, 116, 217, 0.08), //  light blue
            StrokeColor = ResourceExtensions.GetResource<Color>("darkBlueGrey"),
            StrokeWidth = 1
        };

        Circles.Add(circle);
    }

    /// <summary>
    /// Places that fail the checks in SetItineraryPoint are skipped silently; its task is already
    /// complete, so it is not awaited.
    /// </summary>
    internal void DrawItineraryPoints(IEnumerable<DisplayItineraryPlace> itineraryPlaces)
    {
        if (itineraryPlaces is null)
        {
            return;
        }

        foreach (DisplayItineraryPlace place in itineraryPlaces)
        {
            SetItineraryPoint(place);
        }
    }

    /// <summary>
    /// Each call adds one more polyline without removing earlier ones; an empty sequence adds a
    /// polyline with no points.
    /// </summary>
    internal void DrawPolyline(IEnumerable<Location> coordinates)
    {
        if (coordinates is null)
        {
            return;
        }

        Polyline polyline = new Polyline
        {
            StrokeColor = ResourceExtensions.GetResource<Color>("darkBlueGrey"),
            StrokeWidth = 4
        };

        foreach (Location location in coordinates)
        {
            polyline.Positions.Add(new Position(location.Latitude, location.Longitude));
        }

        Polylines.Add(polyline);
    }

    /// <summary>
    /// Only Place pins are removed, so itinerary and place pins stay.
    /// </summary>
    internal void KillServiceStationPins()
    {
        KillPinsOfType(PinType.Place);
    }

    /// <summary>
    /// A null list leaves the current station pins in place, while an empty list clears them all;
    /// stations without coordinates are skipped.
    /// </summary>
    internal Task SetServiceStations(IEnumerable<DisplayServiceStation> serviceStations)
    {
        if (serviceStations is null)
        {
            return Task.CompletedTask;
        }

        KillServiceStationPins();

        foreach (DisplayServiceStation serviceStation in serviceStations)
        {
            Pin pin = CreateServiceStationPin(serviceStation);
            if (pin is not null)
            {
                Pins.Add(pin);
            }
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// The icon path is cut to its bare file name for the bundle lookup, so "img/start.png" becomes
    /// "start"; these pins are never removed here.
    /// </summary>
    internal Task SetItineraryPoint(DisplayItineraryPlace itineraryPlace)
    {
        if (itineraryPlace is null || !itineraryPlace.Latitude.HasValue || !itineraryPlace.Longitude.HasValue || string.IsNullOrEmpty(itineraryPlace.ItineraryIcon))
        {
            return Task.CompletedTask;
        }

        Position position = new Position(itineraryPlace.Latitude.Value, itineraryPlace.Longitude.Value);

        string iconName = string.Empty;
        iconName = Path.GetFileNameWithoutExtension(itineraryPlace.ItineraryIcon);

        Pin pin = new Pin
        {
            Type = PinType.SavedPin,
            Position = position,
            Label = string.Empty,
            Address = string.Empty,
            Icon = BitmapDescriptorFactory.FromBundle(iconName)
        };

        Pins.Add(pin);

        return Task.CompletedTask;
    }

    /// <summary>
    /// The old Generic pin is removed before the checks, so passing null or a place without
    /// coordinates just clears it.
    /// </summary>
    internal Task SetPlace(DisplayPlace place)
    {
        KillPinsOfType(PinType.Generic);

        if (place is null || !place.Latitude.HasValue || !place.Longitude.HasValue)
        {
            return Task.CompletedTask;
        }

        Position position = new Position(place.Latitude.Value, place.Longitude.Value);

        Pin pin = new Pin
        {
            Type = PinType.Generic,
            Position = position,
            Label = place.Name,
            Address = string.Empty,
            Icon = BitmapDescriptorFactory.FromBundle("pin_address_icon.png"),
            Tag = place
        };

        Pins.Add(pin);

        return Task.CompletedTask;
    }

    internal void DeselectPin()
    {
        SelectedPin = null;
    }

    internal void SelectPinFromServiceStation(String serviceStationId)
    {
        // Matches the first pin whose tagged station has this Id; if none matches, SelectedPin
        // becomes null and the selection is cleared.
        Pin selectedPin = Pins.FirstOrDefault(p => p.Tag is DisplayServiceStation serviceStation && serviceStation.Id == serviceStationId);
        SelectedPin = selectedPin;
    }

    private void HandleMapPinClicked(object sender, PinClickedEventArgs e)
    {
        // Marking the click handled keeps the map from running its own click behaviour, and the
        // selection is set explicitly below.
        e.Handled = true;
        Pin pin = e.Pin;

        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            if (pin is not null && pin.Type == PinType.Place)
            {
                if (pin.Tag is DisplayServiceStation serviceStation)
                {
                    // On iOS the callback fires only for a station pin that is not already the
                    // stored selection, so tapping the selected pin again does nothing more.
                    if (_latestSelectedPin is null || (_latestSelectedPin is not null && _latestSelectedPin != pin))
                    {
                        ActOnServiceStationMarkerSelected?.Invoke(serviceStation);
                    }
                }
            }
        }

        SelectedPin = pin;
    }


    private void HandleMapSelectedPinChanged(object sender, SelectedPinChangedEventArgs e)
    {
        Pin pin = e.SelectedPin;
        // Computed before the stored pin is cleared below, because the Android callback needs to
        // compare against the previous selection.
        bool pinChanged = pin != null && pin != _latestSelectedPin;
        DisplayServiceStation serviceStation;
        if (_latestSelectedPin != null && _latestSelectedPin != pin)
        {
            // When no station pin is selected now, the old pin gets back its own station icon; when
            // another station pin takes over, the old one is dimmed to the transparent icon like the other
            // station pins.
            string iconName = pin is null || pin.Type != PinType.Place ?
                _latestSelectedPin.Tag is DisplayServiceStation serviceStationTag ? !serviceStationTag.IsInEvContext ? "service_station_pin" : serviceStationTag.Status.HasValue ? $"charging_station_pin_{serviceStationTag.Status.Value}" : "charging_station_pin_2"
                : "service_station_pin"
                : "transparent_pin";

            // A non-EV station gets "service_station_pin", an EV station with Status 3 gets
            // "charging_station_pin_3", and one without a status gets "charging_station_pin_2".
            _latestSelectedPin.Icon = BitmapDescriptorFactory.FromBundle(iconName);

            // Back to the normal layer; a selected pin sits at 2.
            _latestSelectedPin.ZIndex = 1;
            _latestSelectedPin = null;

            // No station pin selected any more: every station pin dimmed by an earlier selection gets its normal
            // icon again.
            if (pin is null || pin.Type != PinType.Place)
            {
                string bundleName = "transparent_pin";
                // Select is used only for its side effect, and ToList forces the lazy query to
                // run; without it no icon would change.
                Pins.Where(p => p.Type == PinType.Place && p.Icon.BundleName == bundleName).Select(p =>
                {
                    if (p != pin)
                    {
                        p.Icon = BitmapDescriptorFactory.FromBundle(p.Tag is DisplayServiceStation serviceStation && serviceStation.IsInEvContext ? !serviceStation.Status.HasValue ? "charging_station_pin_2" : $"charging_station_pin_{serviceStation.Status.Value}" : "service_station_pin");
                    }
                    return p;
                }).ToList();
            }
        }

        // The new station pin is drawn above the others and stored, and every other station pin
        // not yet transparent is dimmed; selecting a non-station pin leaves the icons as restored
        // above.
        if (pin is not null && pin.Type == PinType.Place)
        {
            pin.Icon = BitmapDescriptorFactory.FromBundle("pin_selected");
            pin.ZIndex = 2;
            _latestSelectedPin = pin;
            Pins.Where(p => p.Type == PinType.Place && p.Icon.BundleName != "transparent_pin").Select(p =>
            {
                if (p != pin)
                {
                    p.Icon = BitmapDescriptorFactory.FromBundle("transparent_pin");
                }
                return p;
            }).ToList();
        }

        // On ANDROID platform the SelectedPinChanged event gets triggered always when we select the same pin twice, so we need to take care of this
        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            if (pinChanged)
            {
                serviceStation = pin?.Tag as DisplayServiceStation;
                if (serviceStation is not null && ActOnServiceStationMarkerSelected is not null)
                {
                    ActOnServiceStationMarkerSelected(serviceStation);
                }
            }
        }
    }

    /// <summary>
    /// Returns null when the station or its coordinates are missing, and the caller skips it;
    /// ZIndex 1 matches the value a deselected pin is reset to.
    /// </summary>
    private Pin CreateServiceStationPin(DisplayServiceStation serviceStation)
    {
        if (serviceStation == null || serviceStation.Latitude == null || serviceStation.Longitude == null)
        {
            return null;
        }

        Position position = new Position((double)serviceStation.Latitude, (double)serviceStation.Longitude);

        // Select icon based on station type
        string bundleName = "service_station_pin";
        if (serviceStation.IsInEvContext)
        {
            bundleName = !serviceStation.Status.HasValue ? "charging_station_pin_2" : $"charging_station_pin_{serviceStation.Status.Value}";
        }

        string iconName = string.Empty;
        iconName = bundleName;

        Pin pin = new Pin
        {
            Type = PinType.Place,
            Position = position,
            Label = string.Empty,
            Address = string.Empty,
            Icon = BitmapDescriptorFactory.FromBundle(iconName),
            Tag = serviceStation,
            ZIndex = 1
        };

        return pin;
    }

    private void KillPinsOfType(PinType pinType)
    {
        // Matches are copied to a list first, because removing from Pins while enumerating a live
        // query over it would change the collection during iteration.
        List<Pin> pinsToKill = Pins.Where(p => p.Type == pinType).ToList();
        foreach (Pin pin in pinsToKill)
        {
            Pins.Remove(pin);
        }
    }

    private void ApplyMapStyle()
    {
        // Load the Google map style json file from resources
        Stream mapDataStream = typeof(ItineraryPage)
            .GetTypeInfo()
            .Assembly.GetManifestResourceStream("MelteZo.Ux.Directions.Itinerary_Controls.GoogleMapStyle.json");

        if (mapDataStream is null)
        {
            return;
        }

        // The using block disposes the reader and, with it, the resource stream.
        using (StreamReader mapDataStreamReader = new StreamReader(mapDataStream))
        {
            string mapStyleJson = mapDataStreamReader.ReadToEnd();

            // Construct the MapStyle from JSON (https://mapstyle.withgoogle.com)
            MapStyle = Maui.GoogleMaps.MapStyle.FromJson(mapStyleJson);
        }
    }

    private void BindMapEvents()
    {
        PinClicked += HandleMapPinClicked;
        SelectedPinChanged += HandleMapSelectedPinChanged;
    }
}
