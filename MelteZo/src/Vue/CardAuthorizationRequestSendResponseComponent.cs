/*
 * Completes the task from Present with true when the done button is pressed and with false on
 * cancel or close, hiding the popup first. ApplyLocalization only stores the texts, and Present
 * reads them with null-forgiving operators. Localization must therefore be applied before the
 * popup is presented.
 */
using VueSharp;
using MelteZo.Ux;
using MelteZo.Provider.Core;
using NGettext;

namespace MelteZo.Vue
{
    /// <summary>
    /// Rende visibile il popup che conferma all’utente l’invio di una nuova richiesta di autorizzazione
    /// per la carta.
    /// </summary>
    public class CardAuthorizationRequestSendResponseComponent : Component
    {
        public CardAuthorizationRequestSendResponseComponent(CatalogProvider catalogProvider)
        {
            CatalogProvider = catalogProvider;
            CardAuthorizationRequestSendResponsePopup = new Popup2();
            // The cancel, done and close callbacks are wired; the last two slots are null.
            CardAuthorizationRequestSendResponsePopup.Configure(HandleCancelButtonClicked, HandleDoneButtonClicked, 
                HandleClosePopupClicked, null, null);
        }

        public VisualElement OwnLayout => CardAuthorizationRequestSendResponsePopup;

        public void ApplyLocalization(ICatalog catalog)
        {
            // The texts are only stored here; they reach the popup when Present initializes it.
            Title = catalog.GetString("Nuova richiesta inviata");
            Text = catalog.GetString("Hai inviato una nuova richiesta di autorizzazione per la carta, controlla la tua casella email");
            DoneButtonText = catalog.GetString("Ho capito").ToUpper();
        }

        public Task<bool> Present(AbsoluteLayout parent)
        {
            // A new source for each presentation; CloseAndReportResult completes whichever source
            // is current.
            TaskCompletionSource = new TaskCompletionSource<bool>();
            // The popup is rebuilt for the given parent on every Present, using the texts stored
            // by ApplyLocalization.
            CardAuthorizationRequestSendResponsePopup.Initialize(
                parent!, Title!, Text!, false, false, null, true, "confirm.png", 80.0,
                false, null, true, DoneButtonText!, true);
            CardAuthorizationRequestSendResponsePopup.Show();
            return TaskCompletionSource.Task;
        }

        private CatalogProvider CatalogProvider { get; }
        private Popup2 CardAuthorizationRequestSendResponsePopup { get; set; }
        private TaskCompletionSource<bool>? TaskCompletionSource { get; set; }
        private string? Title { get; set; }
        private string? Text { get; set; }
        private string? DoneButtonText { get; set; }

        private void CloseAndReportResult(bool result)
        {
            // The popup is hidden before the result is reported, so the caller resumes after it
            // has closed.
            CardAuthorizationRequestSendResponsePopup.Hide();
            TaskCompletionSource?.TrySetResult(result);
        }

        private void HandleDoneButtonClicked()
        {
            CloseAndReportResult(true);
        }

        private void HandleClosePopupClicked()
        {
            CloseAndReportResult(false);
        }

        private void HandleCancelButtonClicked()
        {
            CloseAndReportResult(false);
        }
    }
}
