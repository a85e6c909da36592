/*
 * Presents a popup saying the security code has expired and reports whether the user asked for a
 * new one. ApplyLocalization must run before Present, since Present hands the popup the localized
 * title, text and button labels stored in properties. All three popup callbacks, bound once in the
 * constructor, go through CloseAndReportResult, which hides the popup and completes the task
 * created by the latest Present.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using MelteZo.Model;
using MelteZo.Provider.Core;
using MelteZo.Ux;
using MelteZo.Vue;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using NGettext;
using VueSharp;

namespace MelteZo.Vue
{
    public class ExpiredSecurityCodeComponent : Component
    {
        private CatalogProvider CatalogProvider { get; }

        private Popup SecurityCodeExpiredPopup { get; set; }

        private TaskCompletionSource<bool> TaskCompletionSource { get; set; }

        private string Title { get; set; }

        private string Text { get; set; }

        private string ResendCodeButtonText { get; set; }

        private string CancelButtonText { get; set; }

        public ExpiredSecurityCodeComponent(CatalogProvider catalogProvider)
        {
            CatalogProvider = catalogProvider;
            SecurityCodeExpiredPopup = new Popup();
            // Handlers are passed in the order cancel, done, close, and only done maps to a true
            // result.
            SecurityCodeExpiredPopup.Configure(HandleCancelButtonClicked, HandleDoneButtonClicked, HandleClosePopupClicked, null);
        }

        public VisualElement OwnLayout => SecurityCodeExpiredPopup;

        public void ApplyLocalization(ICatalog catalog)
        {
            Title = catalog.GetString("Codice di sicurezza scaduto");
            Text = catalog.GetString("Sembra che sia passato troppo tempo da quando hai ricevuto il tuo codice di sicurezza, richiedi un nuovo codice");
            // Button labels are uppercased using the current culture's rules.
            ResendCodeButtonText = catalog.GetString("Richiedi codice").ToUpper();
            CancelButtonText = catalog.GetString("Annulla").ToUpper();
        }

        public Task<bool> Present(AbsoluteLayout parent)
        {
            TaskCompletionSource = new TaskCompletionSource<bool>();
            SecurityCodeExpiredPopup.Initialize(parent, Title, Text, false, false, null, true, "lock_icon.png", 80, true, CancelButtonText, true, ResendCodeButtonText, true);
            SecurityCodeExpiredPopup.Show();
            return TaskCompletionSource.Task;
        }

        private void CloseAndReportResult(bool result)
        {
            SecurityCodeExpiredPopup.Hide();
            // The result is true only for the resend button, and cancelling or closing both give
            // false. Clicks after the task has completed are ignored by TrySetResult.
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
