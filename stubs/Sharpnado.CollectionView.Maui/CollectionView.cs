// Stands in for Sharpnado.CollectionView.Maui.CollectionView: a vertical list that shows each
// ItemsSource entry through ItemTemplate (a ViewCell template shows its cell's View), each row
// ItemHeight high with the entry as its BindingContext, and follows changes of the collection.
// EnableDragAndDrop is kept; rows are not dragged here.
using System.Collections;
using System.Collections.Specialized;

namespace Sharpnado.CollectionView.Maui;

public class CollectionView : ContentView
{
    public static readonly BindableProperty ItemsSourceProperty =
        BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CollectionView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((CollectionView)bindable).OnItemsSourceChanged((IEnumerable)oldValue, (IEnumerable)newValue));

    public static readonly BindableProperty ItemTemplateProperty =
        BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CollectionView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((CollectionView)bindable).Rebuild());

    public static readonly BindableProperty ItemHeightProperty =
        BindableProperty.Create(nameof(ItemHeight), typeof(double), typeof(CollectionView), -1.0,
            propertyChanged: (bindable, oldValue, newValue) => ((CollectionView)bindable).Rebuild());

    public static readonly BindableProperty EnableDragAndDropProperty =
        BindableProperty.Create(nameof(EnableDragAndDrop), typeof(bool), typeof(CollectionView), false);

    /// <summary>
    /// Every row is built at once into a plain stack with no scrolling; Sharpnado's CollectionView
    /// is a native scrolling list that creates rows as they come into view.
    /// </summary>
    readonly VerticalStackLayout rows = new() { Spacing = 0 };

    public CollectionView()
    {
        Content = rows;
    }

    public IEnumerable ItemsSource
    {
        get => (IEnumerable)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public DataTemplate ItemTemplate
    {
        get => (DataTemplate)GetValue(ItemTemplateProperty);
        set => SetValue(ItemTemplateProperty, value);
    }

    public double ItemHeight
    {
        get => (double)GetValue(ItemHeightProperty);
        set => SetValue(ItemHeightProperty, value);
    }

    public bool EnableDragAndDrop
    {
        get => (bool)GetValue(EnableDragAndDropProperty);
        set => SetValue(EnableDragAndDropProperty, value);
    }

    void OnItemsSourceChanged(IEnumerable oldItems, IEnumerable newItems)
    {
        if (oldItems is INotifyCollectionChanged oldCollection)
        {
            oldCollection.CollectionChanged -= OnItemsChanged;
        }

        if (newItems is INotifyCollectionChanged newCollection)
        {
            newCollection.CollectionChanged += OnItemsChanged;
        }

        Rebuild();
    }

    /// <summary>
    /// Any change to the collection throws away and rebuilds every row here, so views and their
    /// state are not kept across changes, unlike Sharpnado's CollectionView.
    /// </summary>
    void OnItemsChanged(object? sender, NotifyCollectionChangedEventArgs e) => Rebuild();

    void Rebuild()
    {
        rows.Clear();
        if (ItemsSource is null)
        {
            return;
        }

        foreach (var item in ItemsSource)
        {
            if (CreateRow(item) is View row)
            {
                rows.Add(row);
            }
        }
    }

    View? CreateRow(object item)
    {
        var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
        var content = template?.CreateContent();
        if (content is ViewCell cell)
        {
            cell.BindingContext = item;
            content = cell.View;
        }

        if (content is not View row)
        {
            return null;
        }

        row.BindingContext = item;
        row.HeightRequest = ItemHeight;
        return row;
    }
}
