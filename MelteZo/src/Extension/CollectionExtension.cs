using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace MelteZo.Extension
{
    public static class CollectionExtension
    {
        /// <summary>
        /// list must be sorted ascending by selector under Comparer&lt;U&gt;.Default. Returns the
        /// match index, or the complement of the insertion point. For example, keys [2,4,6]
        /// searching 5 give ~2 = -3, and an empty list gives -1. With duplicates, any matching
        /// index may be returned.
        /// </summary>
        public static int BinarySearch<T, U>(this IList<T> list, U target, Func<T, U> selector)
        {
            var lower = 0;
            var upper = list.Count - 1;
            var comparer = Comparer<U>.Default;

            while (lower <= upper)
            {
                // Taking half the distance from lower avoids the int overflow that lower + upper
                // could hit.
                var middle = lower + ((upper - lower) >> 1);

                var reference = selector(list[middle]);

                var result = comparer.Compare(reference, target);

                switch (result)
                {
                    case < 0:
                        lower = middle + 1;
                        continue;
                    case 0:
                        return middle;
                    default:
                        upper = middle - 1;
                        continue;
                }
            }
            return ~lower;
        }

        /// <summary>
        /// Swaps in place and returns the same list for chaining. An out-of-range index throws from
        /// the indexer.
        /// </summary>
        public static IList<T> Swap<T>(this IList<T> list, int indexA, int indexB)
        {
            var tmp = list[indexA];
            list[indexA] = list[indexB];
            list[indexB] = tmp;
            return list;
        }

        /// <summary>
        /// Runs body for every item, at most maxDegreeOfParallelism at a time; cancellation stops
        /// items not yet started and ends the run with OperationCanceledException.
        /// </summary>
        public static Task ParallelForEachAsync<T>(this IEnumerable<T> source, int maxDegreeOfParallelism,
            CancellationToken cancellationToken, Func<T, CancellationToken, Task> body)
        {
            var options = new ParallelOptions
            {
                MaxDegreeOfParallelism = maxDegreeOfParallelism,
                CancellationToken = cancellationToken
            };

            return Parallel.ForEachAsync(source, options, async (item, token) => await body(item, token));
        }
    }
}
