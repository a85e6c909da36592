/*
 * Shows a location-access disclosure popup and turns the user's answer into an awaitable boolean.
 * The constructor wires the popup's cancel and done buttons to handlers that hide it and complete
 * the pending task with false or true. ApplyLocalization must run before Present, because Present
 * passes the stored title, text and button labels to the popup, and until then they are null.
 */
using MelteZo.Model.Core;
using MelteZo.Provider.Core;
using MelteZo.Ux;
using Microsoft.Maui.Controls.Shapes;
using NGettext;
using VueSharp;

namespace MelteZo.Vue
{
	public class LocationDisclosureComponent : Component
    {
        public LocationDisclosureComponent(CatalogProvider catalogProvider)
        {
            CatalogProvider = catalogProvider;

            LocationDisclosurePopup = new Popup2();

            var viualConfiguration = new Popup2.VisualConfiguration()
            {
                DoneButtonPadding = new Thickness(15, 19),
                ButtonsMargin = new Thickness(30, 0),
                DescriptionLineHeight = 1.2
            };

            // Cancel is passed first and done second; the two null slots leave those callbacks
            // unset.
            LocationDisclosurePopup.Configure(HandleCancelButtonClicked, HandleDoneButtonClicked, null, null, viualConfiguration);
        }

        public VisualElement OwnLayout => LocationDisclosurePopup;

        public void ApplyLocalization(ICatalog catalog)
        {
            Title = catalog.GetString("Accesso alla tua posizione");
            Text = catalog.GetString("L'app MelteZo utilizza i dati relativi alla tua posizione per mostrare le stazioni di servizio NORVAREN vicine a te.");
            DoneButtonText = catalog.GetString("Attiva localizzazione").ToUpper();
            CancelButtonText = catalog.GetString("No grazie");
        }

        public Task<bool> Present(AbsoluteLayout parent)
        {
            // A fresh source is made on each call, so each presentation gets its own task, and an
            // earlier task still pending is no longer completed by the buttons.
            TaskCompletionSource = new TaskCompletionSource<bool>();

            var imageSize = 80.0;
            // The icon is hidden on iOS and shown on every other platform.
            var iconVisibility = DeviceInfo.Platform != DevicePlatform.iOS;
            
            LocationDisclosurePopup?.Initialize(parent, Title, Text, false, false, null,
                true, "location_icon", imageSize, iconVisibility, CancelButtonText, true, DoneButtonText, false);
            
            LocationDisclosurePopup.Show();
            return TaskCompletionSource.Task;
        }

        private CatalogProvider CatalogProvider { get; }
        private Popup2 LocationDisclosurePopup { get; set; }
        private TaskCompletionSource<bool> TaskCompletionSource { get; set; }

        private string Title { get; set; }
        private string Text { get; set; }
        private string DoneButtonText { get; set; }
        private string CancelButtonText { get; set; }


        private void CloseAndReportResult(bool result)
        {
            LocationDisclosurePopup?.Hide();
            // TrySetResult rather than SetResult, so a second button press on an already completed
            // task does nothing instead of throwing.
            TaskCompletionSource?.TrySetResult(result);
        }

        private void HandleDoneButtonClicked()
        {
            CloseAndReportResult(true);
        }

        private void HandleCancelButtonClicked()
        {
            CloseAndReportResult(false);
        }
    }
}
