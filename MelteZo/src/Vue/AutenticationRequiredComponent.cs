/*
 * Shows a popup telling the user that a tab needs them to sign in, and resolves the task from
 * Present with true if they choose to sign in or false if they close it. Present stores the parent
 * and the tab name, localizes and initializes the popup, then shows it. The mounting hooks return
 * completed tasks.
 */
using VueSharp;
using MelteZo.Ux;
using MelteZo.Provider.Core;
using NGettext;

namespace MelteZo.Vue
{
    public class AutenticationRequiredComponent : MountableComponent
    {
        /// <summary>
        /// Set by Present and read by ApplyLocalization through null-forgiving operators, so
        /// ApplyLocalization works only after Present has stored them.
        /// </summary>
        private AbsoluteLayout? _parent;
        private string? _requestedTab;

        public AutenticationRequiredComponent(Router router, CatalogProvider catalogProvider)
        {
            Router = router;
            CatalogProvider = catalogProvider;
            AuthenticationRequiredPopup = new Popup();
            // Only the done and close callbacks are wired; the first and fourth slots are left
            // null.
            AuthenticationRequiredPopup.Configure(
                null, 
                HandleDoneButtonClicked, 
                HandleClosePopupClicked, 
                null);
        }

        public void ApplyLocalization(ICatalog catalog)
        {
            var title = catalog.GetString("Accesso necessario");
            // {0} is replaced by the requested tab name, which the message's markup shows in bold.
            var text = catalog.GetString("Per visualizzare la sezione <b>{0}</b> devi prima effettuare l’accesso", _requestedTab!);
            var doneButtonText = catalog.GetString("Accedi").ToUpper();
            // The popup is initialized here with the localized texts, so each localization call
            // re-initializes it against the stored parent.
            AuthenticationRequiredPopup.Initialize(_parent!, title, text, false, false, null, true, "lock_icon.png", 80.0, 
                false, null, true, doneButtonText, true);
        }

        public async Task<bool> Present(AbsoluteLayout parent, string requestedTab)
        {
            var taskCompletionSource = new TaskCompletionSource<bool>();
            // A new source for each presentation; LoginOrCancel completes whichever source is
            // current.
            TaskCompletionSource = taskCompletionSource;
            _parent = parent;
            _requestedTab = requestedTab;
            // The catalog is awaited so the texts are applied before Show.
            ApplyLocalization(await CatalogProvider.GetLocalCatalog());
            AuthenticationRequiredPopup.Show();
            return await taskCompletionSource.Task;
        }

        private Router Router { get; }
        private CatalogProvider CatalogProvider { get; }
        private Popup AuthenticationRequiredPopup { get; set; }
        private TaskCompletionSource<bool>? TaskCompletionSource { get; set; }

        public VisualElement OwnLayout => AuthenticationRequiredPopup;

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

        private void LoginOrCancel(bool shouldLogin)
        {
            // The popup is hidden before the result is delivered, so the awaiting caller resumes
            // with the popup already gone.
            AuthenticationRequiredPopup.Hide();
            TaskCompletionSource?.TrySetResult(shouldLogin);
        }

        private void HandleDoneButtonClicked()
        {
            LoginOrCancel(true);
        }

        private void HandleClosePopupClicked()
        {
            LoginOrCancel(false);
        }
    }
}
