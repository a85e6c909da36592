/*
 * Builds one UnlockCardPage when constructed and keeps it for every presentation, wiring the
 * page's back action to this component. Each Present makes a fresh completion source and fills the
 * page from the state. Prepare and Release only pass the push and pop on to the page.
 */
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Provider.Core;
using MelteZo.Ux;
using NGettext;
using VueSharp;

namespace MelteZo.Vue
{
    /// <summary>
    /// Pushable page that tells how to have a blocked card unlocked; its task completes only with
    /// false, from the back handler.
    /// </summary>
    public class UnlockCardComponent : PushableComponent<bool>, LocalizableElement
    {
        public UnlockCardComponent(CatalogProvider catalogProvider)
        {
            CatalogProvider = catalogProvider;

            UnlockCardPage = new UnlockCardPage();
            // HandleBack reads CompletionSource when back is pressed, so wiring it here before any
            // Present is fine.
            UnlockCardPage.Configure(HandleBack);
        }

        public VisualElement OwnLayout => UnlockCardPage;

        public Task<bool> Present(object state)
        {
            // Each call replaces the source, so only the latest Present's task gets the result;
            // earlier tasks stay pending.
            CompletionSource = new TaskCompletionSource<bool>();

            PresentInternal(state);

            return CompletionSource.Task;
        }

        public Task Prepare()
        {
            UnlockCardPage.OnPushed();
            return Task.CompletedTask;
        }

        public Task Release()
        {
            UnlockCardPage.OnPopped();
            return Task.CompletedTask;
        }

        public void ApplyLocalization(ICatalog catalog)
        {
            UnlockCardPage.ApplyLocalization(catalog);
        }

        private Task PresentInternal(object state)
        {
            // Any state that is not a DisplayFuelCard reaches Initialize as null.
            var displayFuelCard = state as DisplayFuelCard;

            UnlockCardPage.Initialize(displayFuelCard);

            return Task.CompletedTask;
        }

        private void HandleBack()
        {
            // The null check covers back before any Present, and TrySetResult lets a second press
            // pass without throwing.
            CompletionSource?.TrySetResult(false);
        }

        private CatalogProvider CatalogProvider { get; }
        private UnlockCardPage UnlockCardPage { get; set; }
        private TaskCompletionSource<bool> CompletionSource { get; set; }
    }
}
