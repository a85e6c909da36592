/*
 * Shows a fuel card's number, plate and expiry on a page with an unlock notice and a close button,
 * all labels translated through the catalog. Initialize fills the card fields, Configure stores
 * the callback that the back handler later runs, and the push and pop hooks do nothing.
 */
using MelteZo.Model;
using MelteZo.Model.Core;
using Microsoft.Maui.Controls.Xaml;
using NGettext;
using System.Diagnostics.CodeAnalysis;

namespace MelteZo.Ux;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class UnlockCardPage : PushablePage, LocalizableElement
{
    public UnlockCardPage()
    {
        InitializeComponent();
    }

    private Action? _actOnBack;

    private Action? ActOnBack
    {
        get => _actOnBack;
        set
        {
            // Re-assigning the same delegate skips both the store and the change notification.
            if (Equals(_actOnBack, value)) return;
            _actOnBack = value;
            OnPropertyChanged();
        }
    }

    public void ApplyLocalization(ICatalog catalog)
    {
        Title.Text = catalog.GetString("Sblocca carta");
        BusinessNameTitle.Text = catalog.GetString("Ragione sociale").ToUpper();
        LicensePlateTitle.Text = catalog.GetString("Targa/Nome");
        ExpirationTitle.Text = catalog.GetString("Scadenza");
        Body.Text = catalog.GetString("Contatta il tuo referente aziendale e chiedi di sbloccare la carta attraverso il portale di amministrazione");
        Button.Text = catalog.GetString("Chiudi").ToUpper();
    }

    public void Initialize(DisplayFuelCard? cardInfo)
    {
        // A null card leaves any previously shown values in place.
        if (cardInfo is null)
            return;

        CardNumber.Text = cardInfo.ObfuscatedCardNumber;
        LicensePlate.Text = cardInfo.LicensePlate;
        ExpirationDate.Text = cardInfo.FormattedExpiryDate;
    }

    public void Configure(Action actOnBack)
    {
        ActOnBack = actOnBack;
    }

    public override void OnPushed() { }

    public override void OnPopped() { }

    private void OnBackRequested(object sender, EventArgs e)
    {
        // Does nothing until Configure has supplied a callback.
        ActOnBack?.Invoke();
    }
}
