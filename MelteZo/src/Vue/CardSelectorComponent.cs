/*
 * Presents a card picker over a given layout and turns the user's response into an awaitable
 * SelectorResult. The constructor wires three Selector callbacks once. Each Present call replaces
 * the shared completion source, and whichever callback fires first resolves it, because later
 * TrySetResult calls are ignored. Without an earlier Configure call, Catalog is null, so the title
 * and button text passed to the selector are null.
 */
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Store;
using MelteZo.Ux;
using MelteZo.Xform;
using Microsoft.Maui.Controls;
using NGettext;
using System.Linq;
using System.Threading.Tasks;
using VueSharp;

namespace MelteZo.Vue
{
    public class CardSelectorComponent : MountableComponent, Component
    {
        private MelteZoStore MelteZoStore { get; }
        private ICatalog Catalog { get; set; }
        private Selector CardSelector { get; set; }
        private TaskCompletionSource<SelectorResult> TaskCompletionSource { get; set; }
        private AbsoluteLayout _parent;

        public CardSelectorComponent(MelteZoStore melteZoStore)
        {
            this.MelteZoStore = melteZoStore;

            CardSelector = new Selector();
            CardSelector.Configure(HandleItemSelected, HandleBottomCtaTapped, HandleBackdropTapped);
        }

        public void Configure(ICatalog catalog)
        {
            Catalog = catalog;
        }

        /// <summary>
        ///  Mount the component to parent for selecting a item
        /// </summary>
        /// <param name="parent"></param>
        /// <returns>Selection result</returns>
        public Task<SelectorResult> Present(AbsoluteLayout parent)
        {
            TaskCompletionSource = new TaskCompletionSource<SelectorResult>();

            // Only a current utilizer that is a Customer gets the picker; any other utilizer, or a
            // missing state along the chain, resolves the task at once with null instead of a
            // SelectorResult.
            if (MelteZoStore.State?.ProfileState?.CurrentUtilizer is Customer customer)
            {
                _parent = parent;

                var title = Catalog?.GetString("Seleziona carta carburante");
                // OrderByDescending on the bool IsSelected puts the current card first and keeps
                // the other cards in their original order, since LINQ ordering is stable; a
                // missing card list is passed on as null.
                var cards = MelteZoStore.State.CardState?.Cards?.ToSelectorItems(customer.CurrentCardId, Catalog).OrderByDescending(o => o.IsSelected).ToList();
                var textCta = Catalog?.GetString("Aggiungi carta carburante");
                CardSelector.Initialize(_parent, title, cards, true, textCta, "plus_icon.png", true);
                CardSelector.Show();
            }
            else
            {
                TaskCompletionSource.TrySetResult(null);
            }

            return TaskCompletionSource.Task;
        }

        public VisualElement OwnLayout => CardSelector;

        public Task OnDestroyed() => Task.CompletedTask;
        public Task OnMounted(object state) => Task.CompletedTask;
        public Task OnMounting() => Task.CompletedTask;

        /// <summary>
        /// Picking an item yields that item with the CTA flag false.
        /// </summary>
        private void HandleItemSelected(SelectorItem selectedItem) => TaskCompletionSource?.TrySetResult(new SelectorResult(selectedItem, false));

        /// <summary>
        /// The bottom button yields no item with the flag true, which tells it apart from the
        /// backdrop case below.
        /// </summary>
        private void HandleBottomCtaTapped() => TaskCompletionSource?.TrySetResult(new SelectorResult(null, true));

        /// <summary>
        /// Tapping the backdrop yields no item and a false flag.
        /// </summary>
        private void HandleBackdropTapped() => TaskCompletionSource?.TrySetResult(new SelectorResult(null, false));
    }
}
