/*
 * Wraps one carousel element with flags for whether it is first or last, so a view can bind to the
 * element and to a horizontal margin based on that position.
 */
using System.ComponentModel;
using Microsoft.Maui;
using PropertyChanged;

namespace MelteZo.Ux;

internal class DisplayItineraryCarouselItem<T> : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    public T Item { get; }
    public bool IsFirstItem { get; }
    public bool IsLastItem { get; }
    /// <summary>
    /// A lone item gets 50 on the left and right; a first item gets 30 on the left only; a last
    /// item gets 16 left and 30 right; middle items get 16 left. The ends of the row are padded
    /// wider than the gaps between items.
    /// </summary>
    public Thickness Margin
    {
        get
        {
            if (IsFirstItem && IsLastItem)
            {
                return new Thickness(50, 0);
            }

            if (IsFirstItem)
                return new Thickness(30, 0, 0, 0);

            if (IsLastItem)
                return new Thickness(16, 0, 30, 0);

            return new Thickness(16, 0, 0, 0);
        }
    }

    public DisplayItineraryCarouselItem(T item, bool isFirstItem, bool isLastItem)
    {
        Item = item;
        IsFirstItem = isFirstItem;
        IsLastItem = isLastItem;
    }

    protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
    {
        PropertyChanged?.Invoke(this, eventArgs);
    }
}
