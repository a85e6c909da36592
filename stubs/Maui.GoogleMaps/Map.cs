// Stands in for Maui.GoogleMaps.Map (package Maui.GoogleMaps): the map view with its live pin,
// circle and polyline collections and its selected pin. Camera moves (MoveToRegion, MoveCamera,
// InitialCameraUpdate) run through the map's dispatcher when it has one, as the native map reports
// them later: each sets VisibleRegion and Region, raises PropertyChanged("VisibleRegion"), then
// CameraIdled. SendPinClicked is what a tap on a pin does.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Dispatching;

namespace Maui.GoogleMaps;

public class Map : View
{
    const double EarthCircumferenceM = 40075016.686;
    const double MetersPerDegreeOfLatitude = 111320;
    const double DefaultRadiusM = 1000;
    const double DefaultWidthDp = 360;

    public static readonly BindableProperty SelectedPinProperty = BindableProperty.Create(
        nameof(SelectedPin),
        typeof(Pin),
        typeof(Map),
        null,
        BindingMode.TwoWay,
        propertyChanged: (bindable, oldValue, newValue) =>
            ((Map)bindable).SelectedPinChanged?.Invoke(bindable, new SelectedPinChangedEventArgs((Pin?)newValue)));

    CameraUpdate? initialCameraUpdate;

    public event EventHandler<PinClickedEventArgs>? PinClicked;

    public event EventHandler<SelectedPinChangedEventArgs>? SelectedPinChanged;

    public event EventHandler<CameraIdledEventArgs>? CameraIdled;

    public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();

    public IList<Circle> Circles { get; } = new ObservableCollection<Circle>();

    public IList<Polyline> Polylines { get; } = new ObservableCollection<Polyline>();

    /// <summary>
    /// Every change, to a pin or to null, raises SelectedPinChanged.
    /// </summary>
    public Pin? SelectedPin
    {
        get => (Pin?)GetValue(SelectedPinProperty);
        set => SetValue(SelectedPinProperty, value);
    }

    /// <summary>
    /// The camera moves there as soon as it is set.
    /// </summary>
    public CameraUpdate? InitialCameraUpdate
    {
        get => initialCameraUpdate;
        set
        {
            initialCameraUpdate = value;
            OnPropertyChanged();
            if (value is not null)
                MoveCamera(value);
        }
    }

    public MapStyle? MapStyle { get; set; }

    public UiSettings UiSettings { get; } = new UiSettings();

    /// <summary>
    /// Null until the camera has moved once.
    /// </summary>
    public MapSpan? VisibleRegion { get; private set; }

    public MapRegion? Region { get; private set; }

    public void MoveToRegion(MapSpan mapSpan, bool animate = true)
    {
        Move(() => mapSpan);
    }

    /// <summary>
    /// A new position keeps the current radius (1 km before the first move); new bounds are
    /// shown whole around their centre. The task ends once the camera has moved.
    /// </summary>
    public Task MoveCamera(CameraUpdate cameraUpdate)
    {
        return Move(() => cameraUpdate.Bounds is { } bounds
            ? MapSpan.FromCenterAndRadius(bounds.Center, Distance.FromMeters(DistanceM(bounds.Center, bounds.NorthEast)))
            : MapSpan.FromCenterAndRadius(cameraUpdate.Position!.Value, VisibleRegion?.Radius ?? Distance.FromMeters(DefaultRadiusM)));
    }

    /// <summary>
    /// Raises PinClicked; unless a handler marks it handled, the pin becomes the selected one.
    /// Returns whether it was handled.
    /// </summary>
    public bool SendPinClicked(Pin pin)
    {
        var args = new PinClickedEventArgs(pin);
        PinClicked?.Invoke(this, args);
        if (!args.Handled)
            SelectedPin = pin;
        return args.Handled;
    }

    Task Move(Func<MapSpan> target)
    {
        var moved = new TaskCompletionSource();
        Dispatch(() =>
        {
            SetVisibleRegion(target());
            moved.SetResult();
        });
        return moved.Task;
    }

    void Dispatch(Action action)
    {
        IDispatcher? dispatcher;
        try
        {
            dispatcher = Dispatcher;
        }
        catch (InvalidOperationException)
        {
            // Neither this thread nor the application has a dispatcher.
            dispatcher = null;
        }

        if (dispatcher is null || !dispatcher.Dispatch(action))
            action();
    }

    void SetVisibleRegion(MapSpan span)
    {
        var latitudeDegrees = span.Radius.Meters / MetersPerDegreeOfLatitude;
        var longitudeDegrees = latitudeDegrees / Math.Cos(span.Center.Latitude * Math.PI / 180);
        var south = span.Center.Latitude - latitudeDegrees;
        var north = span.Center.Latitude + latitudeDegrees;
        var west = span.Center.Longitude - longitudeDegrees;
        var east = span.Center.Longitude + longitudeDegrees;

        VisibleRegion = span;
        Region = new MapRegion(new Position(south, west), new Position(south, east), new Position(north, west), new Position(north, east));
        OnPropertyChanged(nameof(VisibleRegion));

        CameraIdled?.Invoke(this, new CameraIdledEventArgs(new CameraPosition(span.Center, ZoomOf(span))));
    }

    /// <summary>
    /// The zoom at which the region's diameter fills the map's width (360 dp before layout): at
    /// zoom z the world is 256 * 2^z dp wide.
    /// </summary>
    double ZoomOf(MapSpan span)
    {
        var widthDp = Width > 0 ? Width : DefaultWidthDp;
        var worldWidthM = EarthCircumferenceM * Math.Cos(span.Center.Latitude * Math.PI / 180);
        var zoom = Math.Log2(worldWidthM * widthDp / (256 * 2 * span.Radius.Meters));
        return Math.Clamp(zoom, 2, 21);
    }

    static double DistanceM(Position from, Position to)
    {
        return Location.CalculateDistance(from.Latitude, from.Longitude, to.Latitude, to.Longitude, DistanceUnits.Kilometers) * 1000;
    }
}
