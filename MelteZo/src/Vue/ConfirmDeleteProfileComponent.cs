/*
 * Shows a delete-profile confirmation popup and reports the user's choice as an awaitable bool.
 * ApplyLocalization fills the four texts the popup displays, so it has to run before Present or
 * the popup is initialized with null strings. The constructor binds the close, confirm and cancel
 * callbacks once. Each Present creates a fresh completion source, and every callback hides the
 * popup and then resolves it.
 */
using MelteZo.Model.Core;
using MelteZo.Provider.Core;
using MelteZo.Ux;
using Microsoft.Maui.Controls;
using NGettext;
using System.Threading.Tasks;
using VueSharp;

namespace MelteZo.Vue
{
    public class ConfirmDeleteProfileComponent : Component
    {
        private CatalogProvider CatalogProvider { get; }
        private Popup2 ConfirmDeleteProfilePopup { get; set; }
        private TaskCompletionSource<bool> TaskCompletionSource { get; set; }

        private string Title { get; set; }
        private string Text { get; set; }
        private string DoneButtonText { get; set; }
        private string CancelButtonText { get; set; }

        public ConfirmDeleteProfileComponent(CatalogProvider catalogProvider)
        {
            CatalogProvider = catalogProvider;

            ConfirmDeleteProfilePopup = new Popup2();
            ConfirmDeleteProfilePopup.Configure(HandleCloseDeleteProfilePopupClicked, HandleDoDeleteProfileButtonClicked, HandleCancelDeleteProfileButtonClicked);
        }

        public VisualElement OwnLayout => ConfirmDeleteProfilePopup;

        public void ApplyLocalization(ICatalog catalog)
        {
            Title = catalog.GetString("Sei sicuro di voler cancellare il tuo profilo?");
            Text = catalog.GetString("Questa azione ti consente di cancellare i soli dati di registrazione e accesso all’app MelteZo.\nProseguendo, il tuo accesso si interromperà immediatamente. Se vorrai accedere nuovamente a questa app con la stessa e-mail, sarà necessaria una nuova registrazione.");
            // The confirm label is upper-cased after translation, using the current culture's
            // casing rules.
            DoneButtonText = catalog.GetString("Continua").ToUpper();
            CancelButtonText = catalog.GetString("Torna indietro");
        }

        public Task<bool> Present(AbsoluteLayout parent)
        {
            TaskCompletionSource = new TaskCompletionSource<bool>();
            ConfirmDeleteProfilePopup.Initialize(parent, Title, Text, false, false, null, true, "critical_error.png", 80, true, CancelButtonText, true, DoneButtonText);
            ConfirmDeleteProfilePopup.Show();

            return TaskCompletionSource.Task;
        }

        /// <summary>
        /// The popup is hidden before the result is set, so it is already gone when awaiting code
        /// resumes; TrySetResult makes any tap after the first one harmless.
        /// </summary>
        private void CloseAndReportResult(bool result)
        {
            ConfirmDeleteProfilePopup.Hide();
            TaskCompletionSource?.TrySetResult(result);
        }

        /// <summary>
        /// Closing the popup counts the same as cancelling: both report false, and only the confirm
        /// button reports true.
        /// </summary>
        private void HandleCloseDeleteProfilePopupClicked() => CloseAndReportResult(false);
        private void HandleDoDeleteProfileButtonClicked() => CloseAndReportResult(true);
        private void HandleCancelDeleteProfileButtonClicked() => CloseAndReportResult(false);
    }
}
