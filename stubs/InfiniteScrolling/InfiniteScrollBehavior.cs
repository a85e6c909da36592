// Stands in for InfiniteScrolling.InfiniteScrollBehavior: on a ListView, when the last item of
// its ItemsSource appears (ListView.ItemAppearing) and that source can load more, loads the next
// page, with IsLoadingMore true meanwhile. IsLoadingMore binds one way to the source, against
// the ListView's BindingContext.
using System.Collections;

namespace InfiniteScrolling;

public class InfiniteScrollBehavior : Behavior<ListView>
{
    public static readonly BindableProperty IsLoadingMoreProperty =
        BindableProperty.Create(nameof(IsLoadingMore), typeof(bool), typeof(InfiniteScrollBehavior), false, BindingMode.OneWayToSource);

    ListView? listView;

    public bool IsLoadingMore
    {
        get => (bool)GetValue(IsLoadingMoreProperty);
        private set => SetValue(IsLoadingMoreProperty, value);
    }

    protected override void OnAttachedTo(ListView bindable)
    {
        base.OnAttachedTo(bindable);
        listView = bindable;
        BindingContext = bindable.BindingContext;
        bindable.BindingContextChanged += OnListViewBindingContextChanged;
        bindable.ItemAppearing += OnItemAppearing;
    }

    protected override void OnDetachingFrom(ListView bindable)
    {
        bindable.BindingContextChanged -= OnListViewBindingContextChanged;
        bindable.ItemAppearing -= OnItemAppearing;
        BindingContext = null;
        listView = null;
        base.OnDetachingFrom(bindable);
    }

    void OnListViewBindingContextChanged(object? sender, EventArgs e) => BindingContext = listView?.BindingContext;

    async void OnItemAppearing(object? sender, ItemVisibilityEventArgs e)
    {
        if (IsLoadingMore
            || listView?.ItemsSource is not IList items
            || items.Count == 0
            || !Equals(e.Item, items[items.Count - 1])
            || items is not IInfiniteScrollLoader loader
            || !loader.CanLoadMore)
        {
            return;
        }

        IsLoadingMore = true;
        try
        {
            await loader.LoadMoreAsync();
        }
        finally
        {
            IsLoadingMore = false;
        }
    }
}
