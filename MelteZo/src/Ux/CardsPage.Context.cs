using InfiniteScrolling;
using PropertyChanged;

namespace MelteZo.Ux;

public partial class CardsPage
{
    /// <summary>
    /// The page's binding context: CurrentState picks the StateContainer view ("Success" or
    /// "Empty"), TransactionItems feeds the transactions list and loads its next pages, IsWorking
    /// is true while a page loads (the list's footer shows a spinner meanwhile).
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class Context
    {
        public string CurrentState { get; set; } = "Success";

        /// <summary>
        /// Starts empty, never null.
        /// </summary>
        public InfiniteScrollCollection<TransactionElement> TransactionItems { get; } = new();

        public bool IsWorking { get; set; }
    }
}
