/*
 * The panel's nested Context is a bindable view model whose setters raise PropertyChanged only
 * when the stored value really changes. ActionablePlaceholder is a fuel-type entry whose badge
 * follows a count of selected subcategories. The rest of the panel keeps the station list's latest
 * vertical scroll offset. On a double tap, it adds that offset to the tap point, finds the row
 * under it, and passes that row's station id to ActOnServiceStationTapped. Before the first scroll
 * event the offset is zero.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;

using MelteZo.Extension;
using MelteZo.Model.Core;

using Microsoft.Maui.Controls;

namespace MelteZo.Ux;

public partial class NearbyPagePanel : Frame, LocalizableElement
{
    internal class Context : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This has no setter of its own, so the IsServiceStationListVisible setter raises its
        /// change notification.
        /// </summary>
        public bool IsServiceStationsEmptyInfoVisible => !IsServiceStationListVisible;

        public ObservableCollection<AbstractEnergyType> EnergyTypes
        {
            get => energyTypes;
            set
            {
                // ObservableCollection does not override Equals, so this compares references:
                // assigning the same instance raises nothing, while a new instance with equal
                // contents does raise a change.
                if (Equals(energyTypes, value))
                {
                    return;
                }
                energyTypes = value;
                OnPropertyChanged(nameof(EnergyTypes));
            }
        }

        /// <summary>
        /// Starts as an empty collection rather than null, so bindings see no items until a
        /// collection is assigned.
        /// </summary>
        private ObservableCollection<AbstractEnergyType> energyTypes = new();

        public Command<AbstractEnergyType> TappedEnergyTypeCommand
        {
            get => tappedEnergyTypeCommand;
            set
            {
                if (Equals(tappedEnergyTypeCommand, value))
                {
                    return;
                }
                tappedEnergyTypeCommand = value;
                OnPropertyChanged(nameof(TappedEnergyTypeCommand));
            }
        }

        private Command<AbstractEnergyType> tappedEnergyTypeCommand;

        public ObservableCollection<GeotaggedEntity>? ServiceStations
        {
            get => _serviceStations;
            set
            {
                if (Equals(_serviceStations, value))
                {
                    return;
                }
                _serviceStations = value;
                OnPropertyChanged(nameof(ServiceStations));
            }
        }

        /// <summary>
        /// May be null; the visibility flags are set separately and do not follow this collection's
        /// count.
        /// </summary>
        private ObservableCollection<GeotaggedEntity>? _serviceStations;

        public bool IsServiceStationListVisible
        {
            get => _isNearbyServiceStationListVisible;
            set
            {
                if (_isNearbyServiceStationListVisible == value)
                {
                    return;
                }
                _isNearbyServiceStationListVisible = value;
                // Both names are raised on every real change, so the empty-info view and the list
                // always switch in opposite directions.
                OnPropertyChanged(nameof(IsServiceStationsEmptyInfoVisible));
                OnPropertyChanged(nameof(IsServiceStationListVisible));
            }
        }

        private bool _isNearbyServiceStationListVisible = false;

        public string ModeIconSource
        {
            get => _modeIconSource;
            set
            {
                // Ordinal comparison, so a path differing only in letter case counts as a change
                // and is re-raised.
                if (string.Equals(_modeIconSource, value, StringComparison.Ordinal))
                {
                    return;
                }
                _modeIconSource = value;
                OnPropertyChanged(nameof(ModeIconSource));
            }
        }

        public string ItineraryIconSource
        {
            get => _itineraryIconSource;
            set
            {
                if (string.Equals(_itineraryIconSource, value, StringComparison.Ordinal))
                {
                    return;
                }
                _itineraryIconSource = value;
                OnPropertyChanged(nameof(ItineraryIconSource));
            }
        }

        private string _modeIconSource;

        private string _itineraryIconSource;

        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers this does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    internal class ActionablePlaceholder : AbstractFuelType
    {
        public int NumberOfSelectedSubcategories
        {
            get => _numberOfSelectedSubcategories;

            set
            {
                if (_numberOfSelectedSubcategories == value)
                {
                    return;
                }
                _numberOfSelectedSubcategories = value;
                // BadgeText and IsBadgeVisible are computed from the count, so they must be raised
                // here. For example, going from 0 to 3 makes the badge visible with text "3".
                RaisePropertyChanged(nameof(IsBadgeVisible));
                RaisePropertyChanged(nameof(BadgeText));
                RaisePropertyChanged(nameof(NumberOfSelectedSubcategories));
            }
        }

        public string BadgeText => NumberOfSelectedSubcategories.ToString();

        public bool IsBadgeVisible => NumberOfSelectedSubcategories > 0;

        private int _numberOfSelectedSubcategories;

        public ActionablePlaceholder()
        {
            Id = "Actionable";
            InvariantName = "Actionable";
            Name = "Actionable";
            // The field already defaults to 0, so this assignment returns early and raises no
            // events.
            NumberOfSelectedSubcategories = 0;
        }
    }

    private double _serviceStationListScrollY;

    private void HandleServiceStationListScrolled(object sender, ScrolledEventArgs e)
    {
        // This stored offset is later added to the tap's Y to map it into the list's full content.
        _serviceStationListScrollY = e.ScrollY;
    }

    private async void GestureRecognizers_ServiceStationsListDoubleTapped(object sender, MR.Gestures.TapEventArgs e)
    {
        if (isPopupActive)
        {
            // While a popup is active, the tap is marked handled and ignored.
            e.Handled = true;
            return;
        }

        try
        {
            // Taps are acted on only in the Normal visual state.
            if (VisualState != NearbyPagePanelVisualState.Normal)
                return;

            // The tap is on the list's visible part; its rows are laid out from the list's top.
            double y = e.Center.Y + _serviceStationListScrollY;
            // TemplatedItems is read by reflection. If it is not found, container is null, no row
            // is matched, and the method returns at the binding-context check.
            var container = ServiceStationList
                .GetPropertyInfo("TemplatedItems")?.GetValue(ServiceStationList) as IEnumerable;
            VisualElement touchedVisualElement = null;
            if (container != null)
            {
                var enumerator = container.GetEnumerator();
                try
                {
                    // The first item is used only to look up the View property, which is then
                    // reused for every row.
                    enumerator.MoveNext();
                    var firstItem = enumerator.Current;
                    if (firstItem != null)
                    {
                        var viewProp = firstItem.GetPropertyInfo("View");
                        var count = 0;
                        // This loop enumerates the container afresh, so it starts from the first
                        // row again.
                        foreach (var stationPresentation in container)
                        {
                            if (viewProp?.GetValue(stationPresentation) is StackLayout listViewItem)
                            {
                                // Row bounds assume every row has the same height as the current
                                // one: row n covers [n*h, (n+1)*h). With 60-unit rows, a tap at
                                // y=130 falls in row 2 (120..180). Uneven row heights would map
                                // the tap to a different row.
                                var minY = listViewItem.Bounds.Height * count;
                                var maxY = minY + listViewItem.Bounds.Height;
                                if (y >= minY && y < maxY)
                                {
                                    touchedVisualElement = listViewItem;
                                    break;
                                }
                            }
                            // The index also advances for rows whose view is not a StackLayout, so
                            // those rows still take up a slot in the position math.
                            count++;
                        }
                    }
                }
                finally
                {
                    (enumerator as IDisposable)?.Dispose();
                }
            }

            // The method returns when no row matched or when the matched row is not bound to a
            // GeotaggedEntity.
            if (touchedVisualElement?.BindingContext is not GeotaggedEntity serviceStation)
                return;

            if (ActOnServiceStationTapped != null)
            {
                // The handler is awaited inside the try, so exceptions it throws are swallowed by
                // the empty catch.
                await ActOnServiceStationTapped(serviceStation.Id);
            }
        }
        catch
        {
        }
    }
}
