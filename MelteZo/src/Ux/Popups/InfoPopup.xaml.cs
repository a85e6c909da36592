/*
 * Popup that lists two localized additional services with icons, plus localized labels, and binds
 * its XAML to itself so the view reads AdditionalServices.
 */
using CommunityToolkit.Maui.Views;
using MelteZo.ViewModel;
using System.Collections.ObjectModel;
using NGettext;
namespace MelteZo.Ux.Popups;

public partial class InfoPopup : CommunityToolkit.Maui.Views.Popup
{

    private ObservableCollection<DisplayAdditionalService> _additionalServices;
    public ObservableCollection<DisplayAdditionalService> AdditionalServices
    {
        get => _additionalServices;
        set
        {
            // Assigning the same collection instance again returns early, so no change
            // notification is raised.
            if (Equals(_additionalServices, value))
            {
                return;
            }
            _additionalServices = value;
            OnPropertyChanged();
        }
    }

    public InfoPopup(ICatalog catalog)
    {
        InitializeComponent();

        // The hyphen gets a line break after it, so "AUTO-LAVAGGIO" shows as "AUTO-" over
        // "LAVAGGIO"; a translation without a hyphen stays on one line.
        AdditionalServices = new ObservableCollection<DisplayAdditionalService>
            {
                new DisplayAdditionalService {Name = catalog.GetString("Auto-lavaggio").ToUpper().Replace("-","-\n"), Icon = "icon_autolavaggio.png" },
                new DisplayAdditionalService { Name = catalog.GetString("Carburante HVO").ToUpper(), Icon = "icon_hvo.png" }
            };

        ApplyLocalization(catalog);

        BindingContext = this;
    }

    /// <summary>
    /// This writes to named XAML elements, so InitializeComponent must have run first.
    /// </summary>
    public void ApplyLocalization(ICatalog catalog)
    {
        OtherServicesLabel.Text = catalog.GetString("Altri servizi");
        OkLabelTooltip.Text = catalog.GetString("OK, HO CAPITO").ToUpper();
    }

    private void OnCloseButtonClicked(object sender, EventArgs e)
    {
        Close();
    }
}
