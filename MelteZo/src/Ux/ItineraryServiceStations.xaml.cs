using System;
using System.Collections.Generic;
using System.Linq;
using MelteZo.Model;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace MelteZo.Ux;

public partial class ItineraryServiceStations : CollectionView
{
    private bool _didScroll;
    private bool _mustUpdateAfterScroll;
    private IEnumerable<DisplayServiceStation> _latestQueuedServiceStationsUpdate;
    private Action<DisplayServiceStation> _actOnServiceStationSelected;
    private Action<int, int> _actOnServiceStationCarouselScrolled;
    private DateTime? _scrollTime;
    private Action<DisplayServiceStation> ActOnServiceStationSelected
    {
        get => _actOnServiceStationSelected;
        set
        {
            // Skips the change notification when the same delegate is assigned again.
            if (Equals(_actOnServiceStationSelected, value)) return;
            _actOnServiceStationSelected = value;
            OnPropertyChanged();
        }
    }
    
    private Action<int, int> ActOnServiceStationCarouselScrolled
    {
        get => _actOnServiceStationCarouselScrolled;
        set
        {
            if (Equals(_actOnServiceStationCarouselScrolled, value)) return;
            _actOnServiceStationCarouselScrolled = value;
            OnPropertyChanged();
        }
    }
    
    public ItineraryServiceStations()
    {
        InitializeComponent();
    }

    internal void Configure(Action<DisplayServiceStation> actOnServiceStationSelected,
        Action<int, int> actOnServiceStationCarouselScrolled)
    {
        ActOnServiceStationSelected = actOnServiceStationSelected;
        ActOnServiceStationCarouselScrolled = actOnServiceStationCarouselScrolled;
    }

    internal void Initialize()
    {
    }

    /// <summary>
    /// Silently does nothing when the id is not found or the source cannot be cast. The -1 group
    /// index targets an ungrouped list.
    /// </summary>
    internal void ScrollToServiceStation(string serviceStationId, bool animate = true)
    {
        try
        {
            var items = ItemsSource.Cast<DisplayItineraryCarouselItem<DisplayServiceStation>>().ToList();
            var index = items.FindIndex(0, carouselItem => carouselItem.Item.Id == serviceStationId);

            if (index != -1) ScrollTo(index, -1, ScrollToPosition.Start, animate);
        }
        catch
        {
            // This can happen on re-render when the items have actually resolved, but not as asked for, despite being able to check we cannot do this
        }
    }

    /// <summary>
    /// Holds back the update while _didScroll is set and keeps only the latest one, so an earlier
    /// queued list is overwritten rather than merged. A null list clears the carousel once it is
    /// applied directly.
    /// </summary>
    internal void Update(IEnumerable<DisplayServiceStation> serviceStations)
    {
        if (_didScroll)
        {
            // If we DO have service stations to update with, then we need to hang onto them, and come back around 
            _mustUpdateAfterScroll = true;
            _latestQueuedServiceStationsUpdate = serviceStations;
        }
        else
        {
            if (serviceStations != null)
            {
                // Because we have not yet started a scroll up, we want to update the data source
                var serviceStationsList = serviceStations.ToList();
                // Wraps each station with first and last flags. For three stations, index 0 is
                // first, index 2 is last, and a single station is both.
                var serviceStationsCarouselItems =
                    serviceStationsList.Select((s, i) => new DisplayItineraryCarouselItem<DisplayServiceStation>(s,
                        i == 0, i == serviceStationsList.Count - 1));

                ItemsSource = serviceStationsCarouselItems;
            }
            else
            {
                // Because we have not yet started a scroll up, we want to update the data source - but clear the contents
                ItemsSource = new List<DisplayItineraryCarouselItem<DisplayServiceStation>>();
            }
        }
    }

    private void TryAndUpdate()
    {
        // A queued null is never applied here, so a pending clear requested during a scroll is
        // dropped.
        if (_mustUpdateAfterScroll && !_didScroll && _latestQueuedServiceStationsUpdate != null)
        {
            // Posted to the main thread because ItemsSource may only be changed on the UI thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                Update(_latestQueuedServiceStationsUpdate);
            });
        }
    }

    private void HandleServiceStationCarouselItemTapped(object sender, EventArgs e)
    {
        if (ActOnServiceStationSelected == null) return;
        if (sender is not BindableObject bindableSender) return;
        // The tapped frame inherits the carousel item as its BindingContext, so the host receives
        // the station itself and not its wrapper.
        if (bindableSender.BindingContext is DisplayItineraryCarouselItem<DisplayServiceStation> itineraryCarouselItem)
        {
            ActOnServiceStationSelected(itineraryCarouselItem.Item);
        }
    }

    private void HandleCollectionViewScrolled(object sender, ItemsViewScrolledEventArgs itemsViewScrolledEventArgs)
    {
        // Passes the visible index range so the host can follow the snapped card.
        ActOnServiceStationCarouselScrolled?.Invoke(itemsViewScrolledEventArgs.FirstVisibleItemIndex, itemsViewScrolledEventArgs.LastVisibleItemIndex);
    }
}
