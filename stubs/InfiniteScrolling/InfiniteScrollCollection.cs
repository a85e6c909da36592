// Stands in for InfiniteScrolling.InfiniteScrollCollection<T>: an ObservableCollection that
// knows how to load its next page. CanLoadMore asks OnCanLoadMore; LoadMoreAsync awaits
// OnLoadMore and adds what it returns (null means nothing more).
using System.Collections.ObjectModel;

namespace InfiniteScrolling;

public class InfiniteScrollCollection<T> : ObservableCollection<T>, IInfiniteScrollLoader
{
    public Func<bool> OnCanLoadMore { get; set; }

    public Func<Task<IEnumerable<T>>> OnLoadMore { get; set; }

    public bool CanLoadMore => OnCanLoadMore?.Invoke() ?? true;

    public async Task LoadMoreAsync()
    {
        if (OnLoadMore is null)
        {
            return;
        }

        var items = await OnLoadMore();
        if (items is not null)
        {
            AddRange(items);
        }
    }

    public void AddRange(IEnumerable<T> items)
    {
        foreach (var item in items)
        {
            Add(item);
        }
    }
}
