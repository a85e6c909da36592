/*
 * Shows a tabbed root page that, on Android, puts the tab bar at the bottom and turns off swipe
 * paging and smooth scrolling between tabs. It exposes its three child pages and passes a
 * localization catalog on to each of them. It also holds two callbacks, set through
 * ConfigureForAndroid, and offers an UpdateIcons event that callers fire with RaiseUpdateIcons.
 */
#nullable enable
using NGettext;
using MelteZo.Ux;
using MelteZo.Model.Core;
using static Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.TabbedPage;

namespace MelteZo.Ux;

public partial class RootPage : TabbedPage, LocalizableElement
{
    public RootPage()
    {
        InitializeComponent();
        On<Microsoft.Maui.Controls.PlatformConfiguration.Android>().SetToolbarPlacement(Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.ToolbarPlacement.Bottom);
        // With swipe paging off, a sideways gesture does not switch tabs on Android.
        On<Microsoft.Maui.Controls.PlatformConfiguration.Android>().SetIsSwipePagingEnabled(false);
        On<Microsoft.Maui.Controls.PlatformConfiguration.Android>().SetIsSmoothScrollEnabled(false);
    }

    private Func<int, Task>? actOnTabRequested;
    public Func<int, Task>? ActOnTabRequested
    {
        get => actOnTabRequested;
        set
        {
            // Delegate equality compares target and method, so assigning the same delegate again
            // returns early and raises no PropertyChanged.
            if (Equals(actOnTabRequested, value))
            {
                return;
            }

            actOnTabRequested = value;
            OnPropertyChanged();
        }
    }
    private Func<int, bool>? makeSureCanShowComponent;
    public Func<int, bool>? MakeSureCanShowComponent
    {
        get => makeSureCanShowComponent;
        set
        {
            if (Equals(makeSureCanShowComponent, value))
            {
                return;
            }

            makeSureCanShowComponent = value;
            OnPropertyChanged();
        }
    }

    public ServiceStationsPage ServiceStationsPage => ServiceStations;
    public CardsPage CardsPage => Cards;
    public SettingsWizardPage SettingsPage => Settings;

    public void ApplyLocalization(ICatalog catalog)
    {
        // The null-conditional calls skip any child page reference that is null.
        ServiceStationsPage?.ApplyLocalization(catalog);
        CardsPage?.ApplyLocalization(catalog);
        SettingsPage?.ApplyLocalization(catalog);
    }

    public void Initialize() { }

    public event EventHandler? UpdateIcons;
    public void RaiseUpdateIcons()
    {
        UpdateIcons?.Invoke(this, EventArgs.Empty);
    }

    public void ConfigureForAndroid(
        Func<int, Task> actOnTabRequested,
        Func<int, bool> makeSureCanShowComponent
    )
    {
        // Assigns through the properties, so each raises PropertyChanged only if its value
        // changes.
        ActOnTabRequested = actOnTabRequested;
        MakeSureCanShowComponent = makeSureCanShowComponent;
    }
}
