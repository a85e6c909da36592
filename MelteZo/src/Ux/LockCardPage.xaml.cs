/*
 * Displays a fuel card's number, license plate and expiry, and asks the user to have the card
 * blocked. Labels come from an NGettext catalog keyed by Italian text. Card fields come from
 * Initialize. The back action runs whatever callback Configure last stored.
 */
using NGettext;
using MelteZo.Model;
using MelteZo.Model.Core;

namespace MelteZo.Ux;

public partial class LockCardPage : PushablePage, LocalizableElement
{
    Action _actOnBack;

    Action ActOnBack
    {
        get => _actOnBack;
        set
        {
            // Reassigning the same delegate skips the change notification.
            if (Equals(_actOnBack, value))
            {
                return;
            }
            _actOnBack = value;
            OnPropertyChanged();
        }
    }

    public LockCardPage()
	{
		InitializeComponent();
    }
    
    public void ApplyLocalization(ICatalog catalog)
    {
        // The catalog keys are the Italian source strings. The business name and button labels are
        // upper-cased after translation.
        Title.Text = catalog.GetString("Blocca carta");
        BusinessNameTitle.Text = catalog.GetString("Ragione sociale").ToUpper();
        LicensePlateTitle.Text = catalog.GetString("Targa/Nome");
        ExpirationTitle.Text = catalog.GetString("Scadenza");
        Body.Text = catalog.GetString(
            "Contatta il tuo referente aziendale e chiedi di bloccare la carta attraverso il portale di amministrazione"
        );
        Button.Text = catalog.GetString("Chiudi").ToUpper();
    }
    
    public void Initialize(DisplayFuelCard? cardInfo)
    {
        // A null card leaves any previously shown values in place.
        if (cardInfo == null)
        {
            return;
        }
        
        CardNumber.Text = cardInfo.ObfuscatedCardNumber;
        LicensePlate.Text = cardInfo.LicensePlate;
        ExpirationDate.Text = cardInfo.FormattedExpiryDate;
    }
    
    public void Configure(Action actOnBack)
    {
        ActOnBack = actOnBack;
    }

    public override void OnPushed()
    {
    }

    public override void OnPopped()
    {
    }

    /// <summary>
    /// Does nothing until Configure has supplied a callback.
    /// </summary>
    void OnBackRequested(object? sender, EventArgs e)
    {
        ActOnBack?.Invoke();
    }
}
