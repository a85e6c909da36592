/*
 * A framed hint panel that shows localized text and a close control. Tapping close invokes the
 * callback supplied through Configure with the argument true; without a configured callback the
 * tap does nothing.
 */
namespace MelteZo.Ux;

public partial class NearbyPageInfo: Frame, Model.Core.LocalizableElement
{
    #region Private Variables

    private Func<bool, Task> closeInfoAction;

    #endregion

    public NearbyPageInfo()
    {
        InitializeComponent();
    }

    #region Internal Instance Variables
    
    internal Func<bool, Task> ActOnCloseInfo {
        get => closeInfoAction;
        set {
            // Reassigning the same delegate skips the change notification.
            if (Equals(closeInfoAction, value)) return;
            closeInfoAction = value;
            OnPropertyChanged();
        }
    }

    #endregion

    #region Public Instance Methods
    
    /// <inheritdoc/>
    public void ApplyLocalization(NGettext.ICatalog catalog)
    {
        // The Italian sentence is the lookup key, and the catalog returns its translation for the
        // active language.
        Text.Text = catalog.GetString("Naviga sulla mappa ed esplora le stazioni di servizio");
    }

    #endregion
    
    #region Event Handlers
    
    private async void HandleCloseTapped(object sender, EventArgs e)
    {
        // Checking for null lets the panel be tapped safely before Configure has been called.
        if (ActOnCloseInfo != null) await ActOnCloseInfo(true);
    }

    #endregion

    #region Internal Instance Methods

    internal void Configure(Func<bool , Task> actOnCloseInfo)
    {
        ActOnCloseInfo = actOnCloseInfo;
    }

    internal Task Initialize()
    {
        return Task.CompletedTask;
    }

    #endregion
}
