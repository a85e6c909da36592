/*
 * A Google Maps view that shows service-station pins and a single address pin, and reports
 * selection, deselection and panning through callbacks. Configure must run first: it hooks
 * SelectedPinChanged and stores the callbacks. Whenever SelectedPin changes, whether by a tap,
 * SelectPin(string) or DeselectPin(string, ...), ActOnSelectedPinChanged records the pin's Tag and
 * calls SelectPin or DeselectPin. Those methods swap icons on the main thread and then await the
 * matching callback. Pins are found by comparing their Tag with station ids.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using MelteZo.Model;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Maui.GoogleMaps;
using System.Runtime.CompilerServices;

namespace MelteZo.Ux;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class NearbyPageMap : Map
{
    public static readonly BindableProperty PinSizeMultiplierProperty = BindableProperty.Create(
        propertyName: nameof(PinSizeMultiplier),
        returnType: typeof(double),
        declaringType: typeof(NearbyPageMap),
        defaultValue: 1.0,
        defaultBindingMode: BindingMode.OneWay);

    public double PinSizeMultiplier
    {
        get => (double)GetValue(PinSizeMultiplierProperty);
        set
        {
            // The equality check skips a redundant SetValue and the extra OnPropertyChanged call,
            // which also passes through the override below.
            if (PinSizeMultiplier == value)
                return;
            SetValue(PinSizeMultiplierProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Changes reach the platform view through the propertyChanged callback, so bindings that
    /// bypass the setter still take effect.
    /// </summary>
    public static readonly BindableProperty IsUserLocationEnabledProperty = BindableProperty.Create(
        propertyName: nameof(IsUserLocationEnabled),
        returnType: typeof(bool),
        declaringType: typeof(NearbyPageMap),
        defaultValue: false,
        defaultBindingMode: BindingMode.OneWay,
        propertyChanged: OnIsUserLocationEnabledPropertyChanged);

    static void OnIsUserLocationEnabledPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Only a map with an attached handler is asked to re-map the value. Before that, the value
        // is just stored.
        if (bindable is NearbyPageMap { Handler: not null } map)
            map.Handler.UpdateValue(nameof(IsUserLocationEnabled));
    }
    
    public bool IsUserLocationEnabled
    {
        get => (bool)GetValue(IsUserLocationEnabledProperty);
        set
        {
            if (IsUserLocationEnabled == value)
                return;
            SetValue(IsUserLocationEnabledProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The Tag of the pin last reported as selected. The deselect branch needs it, because the
    /// change event then carries a null pin.
    /// </summary>
    string? _currentSelectedPinId;

    string? CurrentSelectedPinId
    {
        get => _currentSelectedPinId;
        set
        {
            // Uses an ordinal comparison. Two nulls count as equal, so clearing an already empty
            // id does nothing.
            if (string.Equals(_currentSelectedPinId, value, StringComparison.Ordinal))
                return;

            _currentSelectedPinId = value;
            OnPropertyChanged();
        }
    }
    
    /// <summary>
    /// These stay null until Configure runs, and SelectPin and DeselectPin skip null callbacks.
    /// </summary>
    Func<string, Task>? _actOnPinSelected;
    Func<string, NearbyPageControls, Task>? _actOnPinDeselected;
    Func<Task>? _actOnMapPanned;
    
    Func<string, Task> ActOnPinSelected
    {
        get => _actOnPinSelected;
        set
        {
            if (Equals(_actOnPinSelected, value))
                return;

            _actOnPinSelected = value;
            OnPropertyChanged();
        }
    }

    Func<string, NearbyPageControls, Task> ActOnPinDeselected
    {
        get => _actOnPinDeselected;
        set
        {
            if (Equals(_actOnPinDeselected, value))
                return;

            _actOnPinDeselected = value;
            OnPropertyChanged();
        }
    }
    
    Func<Task> ActOnMapPanned
    {
        get => _actOnMapPanned;
        set
        {
            if (Equals(_actOnMapPanned, value))
                return;

            _actOnMapPanned = value;
            OnPropertyChanged();
        }
    }
    
    /// <summary>
    /// Records which control requested the latest programmatic deselect. It is passed to the
    /// deselect callback and then reset to None.
    /// </summary>
    NearbyPageControls _lastDeselectActionOwner;

    NearbyPageControls LastDeselectActionOwner
    {
        get => _lastDeselectActionOwner;
        set
        {
            if (_lastDeselectActionOwner == value)
                return;

            _lastDeselectActionOwner = value;
            OnPropertyChanged();
        }
    }

    public NearbyPageMap()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Must run before any selection is expected. The SelectedPinChanged subscription is what
    /// routes selection into SelectPin and DeselectPin.
    /// </summary>
    internal void Configure(
        Func<string, Task> actOnPinSelected,
        Func<string, NearbyPageControls, Task> actOnPinDeselected,
        Func<Task> actOnMapPanned)
    {
        SelectedPinChanged += ActOnSelectedPinChanged;
        ActOnPinSelected = actOnPinSelected;
        ActOnPinDeselected = actOnPinDeselected;
        ActOnMapPanned = actOnMapPanned;
    }

    internal void Initialize(MapSpan mapSpan)
    {
        SetMapSpan(mapSpan);
    }

    internal void SetMapSpan(MapSpan mapSpan)
    {
        // The move is animated.
        MoveToRegion(mapSpan, true);
    }

    internal void KillServiceStationPins()
    {
        // Station pins use PinType.Place and the address pin uses PinType.Generic, so each kind
        // can be cleared without touching the other.
        KillPinsOfType(PinType.Place);
    }
    
    /// <summary>
    /// Replaces every station pin, and null just clears them. Stations without both coordinates get
    /// no pin. The work is synchronous and returns a completed task.
    /// </summary>
    internal Task SetServiceStations(IEnumerable<DisplayServiceStation>? serviceStations)
    {
        KillServiceStationPins();
        
        if (serviceStations is null)
            return Task.CompletedTask;

        foreach (var serviceStation in serviceStations)
        {
            var pin = CreateServiceStationPin(serviceStation);
            if (pin is not null)
                Pins.Add(pin);
        }

        return Task.CompletedTask;
    }

    internal void AddServiceStation(DisplayServiceStation serviceStation)
    {
        // A station whose id already matches a pin's Tag is skipped, so repeated adds do not
        // duplicate pins.
        if (Pins.Any(p => (string?)p.Tag == serviceStation.Id))
            return;

        var pin = CreateServiceStationPin(serviceStation);
        if (pin is not null)
            Pins.Add(pin);
    }

    internal Task SetPlace(DisplayPlace? place)
    {
        // Keeps at most one address pin by removing earlier Generic pins first. A null place, or
        // one missing either coordinate, leaves no address pin.
        KillPinsOfType(PinType.Generic);

        if (place is null || !(place.Latitude.HasValue && place.Longitude.HasValue))
            return Task.CompletedTask;

        var position = new Position(place.Latitude!.Value, place.Longitude!.Value);
        // The address pin uses the same icon whether it is selected or not.
        var pin = new ServiceStationPin(PinType.Generic, position, place.Name, string.Empty, place.Id, "pin_address_icon.png", "pin_address_icon.png");
        Pins.Add(pin);

        return Task.CompletedTask;
    }

    internal void SelectPin(string pinId)
    {
        // An unknown id, or a pin that is not a ServiceStationPin, is ignored.
        var pin = Pins.FirstOrDefault(x => (string?)x.Tag == pinId);
        
        if (pin is not ServiceStationPin serviceStationPin)
            return;
        
        // Setting SelectedPin raises SelectedPinChanged, which leads through
        // ActOnSelectedPinChanged to SelectPin(ServiceStationPin).
        MainThread.BeginInvokeOnMainThread(() => { SelectedPin = serviceStationPin; });
    }

    internal void SetIsShowingUser(bool isShowingUser)
    {
        IsUserLocationEnabled = isShowingUser;
    }

    /// <summary>
    /// Only station pins react. Selecting the Generic address pin changes no icons and calls no
    /// callback.
    /// </summary>
    public async Task SelectPin(ServiceStationPin pin)
    {
        if (pin.Type == PinType.Place)
        {
            // The icon swap is queued on the main thread, so the callback awaited below may start
            // before the icons change.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Other stations switch to a transparent icon and the chosen pin takes its
                // selected icon, so only the selection stands out.
                var otherStationPins = Pins.Where(p => p.Type == PinType.Place).Except(new[] { pin });

                foreach (var otherStationPin in otherStationPins)
                {
                    if (otherStationPin is ServiceStationPin serviceStationPin)
                        serviceStationPin.SetIcon("transparent_pin.png");
                }

                pin.SetIcon(pin.SelectedIcon);
            });

            if (ActOnPinSelected is not null)
                await ActOnPinSelected(pin.ServiceStationId);
        }
    }

    /// <summary>
    /// Records the requesting control and clears SelectedPin. The resulting event takes the
    /// deselect branch, which passes this owner to the callback.
    /// </summary>
    public void DeselectPin(string pinId, NearbyPageControls actionOwner)
    {
        LastDeselectActionOwner = actionOwner;
        SelectedPin = null;
    }
    
    public async Task DeselectPin(ServiceStationPin pin)
    {
        if (pin.Type == PinType.Place)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Every station pin, including ones made transparent during selection, gets its
                // unselected icon back.
                pin.SetIcon(pin.UnselectedIcon);

                var serviceStationPins = Pins
                    .Where(p => p.Type == PinType.Place)
                    .Except(new[] { pin });

                foreach (var serviceStationPin in serviceStationPins)
                    if (serviceStationPin is ServiceStationPin ssp)
                        ssp.SetIcon(ssp.UnselectedIcon);
            });

            if (ActOnPinDeselected is not null)
                await ActOnPinDeselected(pin.ServiceStationId, LastDeselectActionOwner);
            // The reset means a later user-driven deselect reports None instead of the previous
            // owner.
            LastDeselectActionOwner = NearbyPageControls.None;
        }
    }

    /// <summary>
    /// Rebuilds a station's pin from fresh data, so the icon follows the new Status. Nothing
    /// happens if no pin has the station's id or the new data lacks a coordinate.
    /// </summary>
    public void ReplacePin(DisplayServiceStation serviceStation)
    {
        var oldPin = Pins.FirstOrDefault(x => (string?)x.Tag == serviceStation.Id);
        var newPin = CreateServiceStationPin(serviceStation);

        if (oldPin is null || newPin is null)
            return;

        Pins.Remove(oldPin);
        Pins.Add(newPin);
    }

    /// <summary>
    /// Runs for every property change. A VisibleRegion change awaits the pan callback before the
    /// base notification, and because the method is async void, callers do not wait for it.
    /// </summary>
    protected override async void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        if (propertyName == nameof(VisibleRegion) && ActOnMapPanned is not null)
            await ActOnMapPanned();

        base.OnPropertyChanged(propertyName);
    }

    ServiceStationPin? CreateServiceStationPin(DisplayServiceStation? serviceStation)
    {
        // Stations missing either coordinate get no pin, and every caller skips a null result.
        if (serviceStation is not { Latitude: not null, Longitude: not null })
            return null;

        var position = new Position(
            serviceStation.Latitude!.Value, 
            serviceStation.Longitude!.Value);

        // Non-EV stations use fixed icons. EV stations embed Status in the name: Status 3 gives
        // charging_station_pin_3.png, and a null Status falls back to the _2 variant.
        var icon = "service_station_pin.png";

        if (serviceStation.IsInEvContext)
            icon = serviceStation.Status == null 
                ? "charging_station_pin_2.png" 
                : $"charging_station_pin_{serviceStation.Status}.png";

        var selectedIcon = "pin_selected.png";

        if (serviceStation.IsInEvContext)
            selectedIcon = serviceStation.Status == null 
                ? "selected_charging_station_pin_2.png" 
                : $"selected_charging_station_pin_{serviceStation.Status}.png";

        return new ServiceStationPin(
            PinType.Place,
            position,
            string.Empty,
            string.Empty,
            serviceStation.Id,
            icon,
            selectedIcon);
    }

    void KillPinsOfType(PinType pinType)
    {
        // ToList snapshots the matches so Pins can be modified while the loop runs.
        foreach (var pin in Pins.Where(p => p.Type == pinType).ToList())
            Pins.Remove(pin);
    }

    void ActOnSelectedPinChanged(object? sender, SelectedPinChangedEventArgs e)
    {
        // A non-null pin means a selection. A null pin means the previously recorded pin must be
        // deselected.
        if (e.SelectedPin is { } selectedPin)
        {
            if (selectedPin is not ServiceStationPin serviceStationPin)
                return;

            CurrentSelectedPinId = (string?)e.SelectedPin.Tag;
            // The returned task is not awaited, so the callback may finish after this handler
            // returns.
            SelectPin(serviceStationPin);
        }
        else if (CurrentSelectedPinId is { } currentSelectedPinId)
        {
            // The event carries no pin here, so the stored id is used instead. If that pin was
            // removed in the meantime, only the id is cleared.
            if (Pins.FirstOrDefault(x => (string?)x.Tag == currentSelectedPinId) is ServiceStationPin currentlySelectedServiceStationPin)
                DeselectPin(currentlySelectedServiceStationPin);

            CurrentSelectedPinId = null;
        }
    }
}
