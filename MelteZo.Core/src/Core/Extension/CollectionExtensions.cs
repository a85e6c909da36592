/*
 * Splits a list into consecutive sublists of at most chunkSize items, keeping the original order.
 */
namespace MelteZo.Core.Extension;

// ReSharper disable once InconsistentNaming
public static class CollectionExtensions
{
    /// <summary>
    /// Grouping is by Index / chunkSize, so 5 items with chunkSize 2 give sizes 2, 2 and 1, and a
    /// chunkSize of 0 throws DivideByZeroException.
    /// </summary>
    public static List<List<T>> ChunkBy<T>(this List<T> source, int chunkSize) =>
        source
            .Select((x, i) => new { Index = i, Value = x })
            .GroupBy(x => x.Index / chunkSize)
            .Select(x => x.Select(v => v.Value).ToList())
            .ToList();
}
