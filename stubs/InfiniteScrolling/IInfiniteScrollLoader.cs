// Stands in for InfiniteScrolling.IInfiniteScrollLoader: what InfiniteScrollBehavior asks of a
// list's ItemsSource, whatever its item type.
namespace InfiniteScrolling;

interface IInfiniteScrollLoader
{
    bool CanLoadMore { get; }

    Task LoadMoreAsync();
}
