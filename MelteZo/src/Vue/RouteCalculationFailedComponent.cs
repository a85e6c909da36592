/*
 * Shows a route-calculation error popup and returns a task that completes when the user dismisses
 * it. Present starts Initialize without awaiting it, so the task is returned before the catalog is
 * loaded and the popup is shown. The done and close buttons both hide the popup and resolve the
 * task with true, so the result only signals dismissal.
 */
using MelteZo.Provider;
using MelteZo.Provider.Core;
using MelteZo.Ux;
using VueSharp;

namespace MelteZo.Vue
{
	public class RouteCalculationFailedComponent : MountableComponent
    {
        public RouteCalculationFailedComponent(CatalogProvider catalogProvider)
        {
            CatalogProvider = catalogProvider;
            RouteCalculationFailedPopup = new Popup();
            // No cancel handler is given; the done and close handlers are passed second and third.
            RouteCalculationFailedPopup.Configure(null, HandleDoneButtonClicked,HandleClosePopupClicked, null);
        }

        public Task<bool> Present(AbsoluteLayout parent)
        {
            // A new source is made per call and replaces any earlier one that has not completed.
            TaskCompletionSource = new TaskCompletionSource<bool>();

            Initialize(parent);

            return TaskCompletionSource.Task;
        }

        /// <summary>
        /// Runs detached from the task that Present returns; the popup text is read from the local
        /// catalog each time the popup is presented.
        /// </summary>
        private async void Initialize(AbsoluteLayout parent)
        {
            var catalog = await CatalogProvider.GetLocalCatalog();
            var title = catalog.GetString("Calcola Percorso");
            var text = catalog.GetString("Si è verificato un errore durante il calcolo del percorso. Riprova più tardi.");
            var doneButtonText = catalog.GetString("Ok").ToUpper();

            RouteCalculationFailedPopup.Initialize(parent, title, text, false, false, null, true, "critical_error.png",
                80, false, null, true, doneButtonText, false);

            RouteCalculationFailedPopup.Show();
        }

        private Popup RouteCalculationFailedPopup { get; }
        private TaskCompletionSource<bool> TaskCompletionSource { get; set; }
        private CatalogProvider CatalogProvider { get; }
        #region Component interface implementation

        public VisualElement OwnLayout => RouteCalculationFailedPopup;

        public Task OnDestroyed()
        {
            return Task.CompletedTask;
        }

        public Task OnMounted(object state)
        {
            return Task.CompletedTask;
        }

        public Task OnMounting()
        {
            return Task.CompletedTask;
        }

        #endregion

        private void HandleDoneButtonClicked()
        {
            RouteCalculationFailedPopup.Hide();
            // TrySetResult ignores a second completion, so pressing both buttons does not throw.
            TaskCompletionSource?.TrySetResult(true);
        }

        private void HandleClosePopupClicked()
        {
            RouteCalculationFailedPopup.Hide();
            TaskCompletionSource?.TrySetResult(true);
        }
    }
}
