/*
 * Wraps LockCardPage as a pushable component whose presentation yields a boolean. Present hands
 * the state to the page and returns a task that, in the code here, completes only through the
 * page's back callback, with false. Prepare and Release forward the push and pop notifications to
 * the page.
 */
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Provider;
using MelteZo.Provider.Core;
using MelteZo.Ux;
using NGettext;
using VueSharp;

namespace MelteZo.Vue
{
	public class LockCardComponent : PushableComponent<bool>, LocalizableElement
    {
        public LockCardComponent(CatalogProvider catalogProvider)
        {
            CatalogProvider = catalogProvider;

            LockCardPage = new LockCardPage();
            LockCardPage.Configure(HandleBack);
        }

        public VisualElement OwnLayout => LockCardPage;

        public Task<bool> Present(object state)
        {
            // A new source is made per presentation and replaces any earlier one.
            CompletionSource = new TaskCompletionSource<bool>();

            PresentInternal(state);

            return CompletionSource.Task;
        }

        public Task Prepare()
        {
            LockCardPage.OnPushed();
            return Task.CompletedTask;
        }

        public Task Release()
        {
            LockCardPage.OnPopped();
            return Task.CompletedTask;
        }

        public void ApplyLocalization(ICatalog catalog)
        {
            LockCardPage.ApplyLocalization(catalog);
        }

        private Task PresentInternal(object state)
        {
            // The as cast yields null for any state that is not a DisplayFuelCard, and that null
            // is passed on to the page.
            var displayFuelCard = state as DisplayFuelCard;

            LockCardPage.Initialize(displayFuelCard);

            return Task.CompletedTask;
        }

        private void HandleBack()
        {
            CompletionSource?.TrySetResult(false);
        }

        private CatalogProvider CatalogProvider { get; }
        private LockCardPage LockCardPage { get; set; }
        private TaskCompletionSource<bool> CompletionSource { get; set; }
    }
}
