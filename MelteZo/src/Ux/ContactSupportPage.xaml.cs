/*
 * Shows a support-contact page whose texts come from a localization catalog and forwards its back,
 * call and mail taps to callbacks supplied by the caller. Configure stores the callbacks and
 * Initialize stores the card handed to the mail callback. Both must run before a tap for it to
 * act, in either order. OnPushed and OnPopped do nothing.
 */
using MelteZo.Model.Core;
using MelteZo.Model;

namespace MelteZo.Ux;

public partial class ContactSupportPage : PushablePage, PopupContainer, LocalizableElement
{
    private Action _actOnBack;
    private Action<DisplayFuelCard> _actOnSendMail;
    private Action _actOnSupportCall;
    private DisplayFuelCard _card;

    /// <summary>
    /// Each setter skips equal values, so OnPropertyChanged fires only on an actual change.
    /// </summary>
    private Action ActOnBack
    {
        get => _actOnBack;
        set
        {
            if (Equals(_actOnBack, value)) return;
            _actOnBack = value;
            OnPropertyChanged();
        }
    }

    private Action<DisplayFuelCard> ActOnSendMail
    {
        get => _actOnSendMail;
        set
        {
            if (Equals(_actOnSendMail, value)) return;
            _actOnSendMail = value;
            OnPropertyChanged();
        }
    }

    private Action ActOnSupportCall
    {
        get => _actOnSupportCall;
        set
        {
            if (Equals(_actOnSupportCall, value)) return;
            _actOnSupportCall = value;
            OnPropertyChanged();
        }
    }

    private DisplayFuelCard Card
    {
        get => _card;
        set
        {
            if (Equals(_card, value)) return;
            _card = value;
            OnPropertyChanged();
        }
    }
    public AbsoluteLayout Container => PageContent;

    public ContactSupportPage()
    {
        InitializeComponent();
    }

    public void ApplyLocalization(NGettext.ICatalog catalog)
    {
        // Assegnazione delle stringhe localizzate
        Title.Text = catalog.GetString("Contatta l'assistenza");
        // The whole markup string is the catalog key, so translations must keep its tags.
        Body.HtmlText = catalog.GetString("Chiama il numero verde <b>800.555.0100</b> dal lunedì al venerdì nelle fasce orarie 9.00/12.30 e 14/17.30. Oppure scrivi una mail a <b>assistenza@carte-carburante.example</b>");
        // Upper-casing follows translation, so catalog entries stay in normal case.
        CallButton.Text = catalog.GetString("Chiama l'assistenza").ToUpper();
        MailButton.Text = catalog.GetString("Scrivi una mail").ToUpper();
        DiscardButtonLabel.HtmlText = catalog.GetString("<u>Annulla</u>");
    }

    public void Initialize(DisplayFuelCard cardInfo)
    {
        Card = cardInfo;
    }

    public void Configure(Action actOnBack, Action<DisplayFuelCard> actOnSendMail, Action actOnSupportCall)
    {
        ActOnBack = actOnBack;
        ActOnSendMail = actOnSendMail;
        ActOnSupportCall = actOnSupportCall;
    }

    public override void OnPushed() { }
    public override void OnPopped() { }

    /// <summary>
    /// An unset callback makes the tap do nothing.
    /// </summary>
    private void OnBackRequested(object sender, EventArgs e) => ActOnBack?.Invoke();
    private void PhoneCallHandler(object sender, EventArgs e) => ActOnSupportCall?.Invoke();

    private void SendMailHandler(object sender, EventArgs e)
    {
        // Without a non-null card from Initialize, the mail tap is ignored.
        if (Card != null) ActOnSendMail?.Invoke(Card);
    }
}
