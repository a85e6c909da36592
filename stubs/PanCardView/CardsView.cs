// Stands in for PanCardView.CardsView: a Grid that shows the ItemsSource entry at SelectedIndex
// through ItemTemplate (its BindingContext is the item), keeps SelectedIndex and SelectedItem in
// step, and raises ItemDisappearing / ItemAppearing / ItemAppeared whenever the shown item
// changes, including the first one and changes of ItemsSource's contents. SwipeTo is the user's
// swipe: UserInteracted and ItemSwiped, then the new selection.
using System.Collections;
using System.Collections.Specialized;
using PanCardView.Controls;
using PanCardView.Delegates;
using PanCardView.EventArgs;
using PanCardView.Processors;

namespace PanCardView;

/// <summary>
/// Only the selected card's view is ever in the tree and pan gestures are not handled, so only
/// SwipeTo or a change of SelectedIndex moves to another card; PanCardView's CardsView keeps the
/// neighbouring cards ready and moves them with the user's finger.
/// </summary>
public class CardsView : Grid
{
    public static readonly BindableProperty ItemsSourceProperty =
        BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CardsView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((CardsView)bindable).OnItemsSourceChanged((IEnumerable)oldValue, (IEnumerable)newValue));

    public static readonly BindableProperty SelectedIndexProperty =
        BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(CardsView), 0, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((CardsView)bindable).Refresh());

    public static readonly BindableProperty SelectedItemProperty =
        BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(CardsView), null, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((CardsView)bindable).OnSelectedItemChanged(newValue));

    public static readonly BindableProperty ItemTemplateProperty =
        BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CardsView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((CardsView)bindable).OnItemTemplateChanged());

    public static readonly BindableProperty IsCyclicalProperty =
        BindableProperty.Create(nameof(IsCyclical), typeof(bool), typeof(CardsView), false);

    /// <summary>
    /// This stub keeps the value but never reads it, so a change of selection is never animated;
    /// PanCardView animates navigation that the code starts when this is true.
    /// </summary>
    public static readonly BindableProperty IsAutoNavigatingAnimationEnabledProperty =
        BindableProperty.Create(nameof(IsAutoNavigatingAnimationEnabled), typeof(bool), typeof(CardsView), true);

    /// <summary>
    /// The processor is stored but never called, so no card is positioned or animated here; in
    /// PanCardView the processor places and animates the cards while they are panned and when they
    /// settle.
    /// </summary>
    readonly IProcessor processor;
    object? shownItem;
    View? shownView;

    public CardsView(IProcessor processor)
    {
        this.processor = processor;
    }

    public event CardsViewItemAppearingHandler? ItemAppearing;

    public event CardsViewItemAppearedHandler? ItemAppeared;

    public event CardsViewItemDisappearingHandler? ItemDisappearing;

    public event CardsViewItemSwipedHandler? ItemSwiped;

    public event CardsViewUserInteractedHandler? UserInteracted;

    public IEnumerable ItemsSource
    {
        get => (IEnumerable)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public int SelectedIndex
    {
        get => (int)GetValue(SelectedIndexProperty);
        set => SetValue(SelectedIndexProperty, value);
    }

    public object SelectedItem
    {
        get => GetValue(SelectedItemProperty);
        set => SetValue(SelectedItemProperty, value);
    }

    public DataTemplate ItemTemplate
    {
        get => (DataTemplate)GetValue(ItemTemplateProperty);
        set => SetValue(ItemTemplateProperty, value);
    }

    public bool IsCyclical
    {
        get => (bool)GetValue(IsCyclicalProperty);
        set => SetValue(IsCyclicalProperty, value);
    }

    public bool IsAutoNavigatingAnimationEnabled
    {
        get => (bool)GetValue(IsAutoNavigatingAnimationEnabledProperty);
        set => SetValue(IsAutoNavigatingAnimationEnabledProperty, value);
    }

    /// <summary>
    /// Selects the card at <paramref name="index"/> as a user's swipe does: raises UserInteracted
    /// and ItemSwiped, then moves the selection. Out-of-range indexes wrap round when IsCyclical
    /// and stop at the first or last card otherwise.
    /// </summary>
    public void SwipeTo(int index)
    {
        var count = Items().Count;
        if (count == 0)
        {
            return;
        }

        index = IsCyclical ? ((index % count) + count) % count : Math.Clamp(index, 0, count - 1);

        UserInteracted?.Invoke(this, new UserInteractedEventArgs());
        if (index != SelectedIndex)
        {
            ItemSwiped?.Invoke(this, new ItemSwipedEventArgs());
        }

        SelectedIndex = index;
    }

    protected override void OnChildAdded(Element child)
    {
        base.OnChildAdded(child);
        if (child is IndicatorsControl indicators)
        {
            indicators.Show(Items().Count, SelectedIndex);
        }
    }

    IList Items() => ItemsSource switch
    {
        null => Array.Empty<object>(),
        IList list => list,
        var items => items.Cast<object>().ToList(),
    };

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

        Refresh();
    }

    void OnItemsChanged(object? sender, NotifyCollectionChangedEventArgs e) => Refresh();

    void OnSelectedItemChanged(object item)
    {
        var index = Items().IndexOf(item);
        if (index >= 0 && index != SelectedIndex)
        {
            SelectedIndex = index;
        }
    }

    void OnItemTemplateChanged()
    {
        if (shownItem is not null)
        {
            ShowView(CreateView(shownItem));
        }
    }

    /// <summary>Brings the shown card, SelectedItem and the indicators in line with ItemsSource
    /// and SelectedIndex.</summary>
    void Refresh()
    {
        var items = Items();
        var index = SelectedIndex;
        var item = index >= 0 && index < items.Count ? items[index] : null;

        if (!ReferenceEquals(item, shownItem))
        {
            if (shownItem is not null)
            {
                ItemDisappearing?.Invoke(this, new ItemDisappearingEventArgs());
            }

            if (item is not null)
            {
                ItemAppearing?.Invoke(this, new ItemAppearingEventArgs());
            }

            shownItem = item;
            ShowView(item is null ? null : CreateView(item));
            SelectedItem = item;

            if (item is not null)
            {
                ItemAppeared?.Invoke(this, new ItemAppearedEventArgs(index, item));
            }
        }

        foreach (var indicators in Children.OfType<IndicatorsControl>())
        {
            indicators.Show(items.Count, index);
        }
    }

    View? CreateView(object item)
    {
        var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
        var content = template?.CreateContent();
        var view = content as View ?? (content as ViewCell)?.View;
        if (view is not null)
        {
            view.BindingContext = item;
        }

        return view;
    }

    void ShowView(View? view)
    {
        if (shownView is not null)
        {
            Children.Remove(shownView);
        }

        shownView = view;
        if (view is not null)
        {
            Children.Insert(0, view);
        }
    }
}
