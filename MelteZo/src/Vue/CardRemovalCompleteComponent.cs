/*
 * Shows a popup after a card has been removed; the popup reports no result, since both its done
 * and close buttons only hide it. Present fetches the local catalog, builds the localized texts,
 * initializes the popup for the given parent and then shows it. The mounting hooks return
 * completed tasks.
 */
using VueSharp;
using MelteZo.Ux;
using MelteZo.Provider.Core;
using NGettext;

namespace MelteZo.Vue
{
    /// <summary>
    /// Rende visible un popup in cui si comunica che la rimozione della carta è avvenuta con successo.
    /// </summary>
    public class CardRemovalCompleteComponent : MountableComponent
    {
        /// <summary>
        /// Stores the parent that the popup was last initialized against, set on each Present.
        /// </summary>
        private AbsoluteLayout? _parent;

        public CardRemovalCompleteComponent(Router router, CatalogProvider catalogProvider)
        {
            Router = router;
            CatalogProvider = catalogProvider;
            CardRemovalCompletePopup = new Popup();
            // Only the done and close callbacks are wired, and both only hide the popup.
            CardRemovalCompletePopup.Configure(null, HandleDoneButtonClicked, HandleClosePopupClicked, null);
        }

        public async Task Present(AbsoluteLayout parent)
        {
            // The catalog is awaited first so that every text is localized before the popup is
            // initialized and shown.
            var catalog = await CatalogProvider.GetLocalCatalog();
            _parent = parent;
            var title = catalog.GetString("Rimozione carta completata");
            var text = catalog.GetString("La carta è stata rimossa con successo, attendere che la pagina aggiorni le informazioni.");
            var doneButtonText = catalog.GetString("Continua").ToUpper();
            // The texts are rebuilt and the popup is re-initialized on each Present, so repeated
            // presentations pick up the current catalog.
            CardRemovalCompletePopup.Initialize(_parent, title, text, false, false, null, true, "confirm.png", 80.0, 
                false, null, true, doneButtonText, true);
            CardRemovalCompletePopup.Show();
        }


        private Router Router { get; }
        private CatalogProvider CatalogProvider { get; }
        private Popup CardRemovalCompletePopup { get; set; }

        public VisualElement OwnLayout => CardRemovalCompletePopup;

        public Task OnDestroyed()
        {
            return Task.CompletedTask;
        }

        public Task OnMounted(object? state)
        {
            return Task.CompletedTask;
        }

        public Task OnMounting()
        {
            return Task.CompletedTask;
        }

        private void HandleDoneButtonClicked()
        {
            // Hiding is the only action; nothing is reported back, because Present returns once
            // the popup is shown.
            CardRemovalCompletePopup.Hide();
        }

        private void HandleClosePopupClicked()
        {
            CardRemovalCompletePopup.Hide();
        }
    }
}
