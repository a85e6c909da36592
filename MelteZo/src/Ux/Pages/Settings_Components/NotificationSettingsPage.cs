/*
 * Shows a wizard-step page where notification preferences for fuel, electric charging and Italian
 * geographic areas are chosen. ApplyLocalization fills the labels and the save button text from a
 * translation catalog. Configure stores the messenger and the back callback and hooks the save
 * button to HandleSaveButtonTapped. Initialize makes the given preferences object the binding
 * context, so the page's bindings read from it. Tapping the back icon hands this page to the
 * stored callback.
 */
using MelteZo.Model.Core;
using MelteZo.Service.Core;
using MelteZo.ViewModel;
using NGettext;
using System.Runtime.CompilerServices;

namespace MelteZo.Ux.Pages.Settings_Components
{
    public partial class NotificationSettingsPage : WizardStep, LocalizableElement
    {
        private DisplayNotificationPreferences _notificationPreferences;
        private Messenger _messenger;

        public void ApplyLocalization(ICatalog catalog)
        {
            // The Italian source texts are the catalog lookup keys, and a key with no translation
            // is returned unchanged.
            PageTitle.Text = catalog.GetString("Imposta notifiche");
            DescrText.Text = catalog.GetString("Seleziona i prodotti e le aree geografiche italiane per cui vuoi ricevere notifiche e aggiornamenti direttamente in app.");
            ProductsLabel.Text = catalog.GetString("Prodotti");
            FuelLabel.Text = catalog.GetString("Carburante");
            ChargingLabel.Text = catalog.GetString("Ricariche elettriche");
            GeographicLabel.Text = catalog.GetString("Aree geografiche");
            NorthLabel.Text = catalog.GetString("Nord");
            CenterLabel.Text = catalog.GetString("Centro");
            SouthLabel.Text = catalog.GetString("Sud e isole");
            // Uppercasing runs after translation, so the translated word is what appears in
            // capitals.
            SaveButton.ButtonText = catalog.GetString("Salva").ToUpper();
        }

        private DisplayNotificationPreferences notificationPreferences
        {
            set
            {
                // An equal value returns early, so no change notification is raised when nothing
                // changed.
                if (Equals(_notificationPreferences, value))
                    return;
                _notificationPreferences = value;
                OnPropertyChanged(nameof(notificationPreferences));
            }
            get => _notificationPreferences;
        }
        private System.Action<AbsoluteLayout, bool> ActOnBack { set; get; }
        private System.Func<Task> ActOnSaveChanges { set; get; }
        private Messenger Messenger
        {
            set
            {
                if (Equals(_messenger, value))
                    return;
                _messenger = value;
                OnPropertyChanged(nameof(Messenger));
            }
            get => _messenger;
        }

        public NotificationSettingsPage()
        {
            InitializeComponent();
        }

        public override void OnAppearing()
        {
        }

        public override void OnDisappearing()
        {
        }

        public void Configure(KeyboardListener keyboardListener, StatusBarInfo statusBarInfo, SafeAreaInsetsInfo safeAreaInsetsInfo, Messenger messenger,
            System.Action<AbsoluteLayout, bool> actOnBack)
        {
            Messenger = messenger;
            ActOnBack = actOnBack;
            // Taps on the save button run HandleSaveButtonTapped.
            SaveButton.Configure(keyboardListener, safeAreaInsetsInfo, statusBarInfo, null, HandleSaveButtonTapped, true);
        }

        public void Initialize(DisplayNotificationPreferences notificationsPreferences)
        {
            // The page's bindings resolve against this object directly and not through the
            // notificationPreferences property.
            this.BindingContext = notificationsPreferences;
        }

        private async Task HandleSaveButtonTapped()
        {
        }

        private void NavigationBackIconTapped(object sender, EventArgs e)
        {
            // The callback gets this page and false. If Configure never set a callback, the tap
            // does nothing.
            ActOnBack?.Invoke(this, false);
        }
    }
}
