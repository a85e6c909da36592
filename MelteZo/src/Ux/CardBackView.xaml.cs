/*
 * Shows the back of a card with a show-PIN control and an other-actions control. Configure stores
 * two callbacks, the tap handlers invoke them, and ApplyLocalization fills the visible texts from
 * a translation catalog.
 */
using MelteZo.Model.Core;
using NGettext;
using System;

namespace MelteZo.Ux;

public partial class CardBackView : Frame, LocalizableElement
{
	public CardBackView()
	{
		InitializeComponent();
	}

    private Action _actOnShowPin;
    private Action _actOnOpenOtherActions;

    private Action ActOnShowPin
    {
        get
        {
            return _actOnShowPin;
        }
        set
        {
            // Setting the same delegate again returns early, so no change notification is raised.
            if (object.Equals(_actOnShowPin, value))
            {
                return;
            }
            _actOnShowPin = value;
            OnPropertyChanged("ActOnShowPin");
        }
    }
    private Action ActOnOpenOtherActions
    {
        get
        {
            return _actOnOpenOtherActions;
        }
        set
        {
            if (object.Equals(_actOnOpenOtherActions, value))
            {
                return;
            }
            _actOnOpenOtherActions = value;
            OnPropertyChanged("ActOnOpenOtherActions");
        }
    }

    public void Configure(Action actOnShowPin, Action actOnOpenOtherActions)
    {
        ActOnShowPin = actOnShowPin;
        ActOnOpenOtherActions = actOnOpenOtherActions;
    }

    public void ApplyLocalization(ICatalog catalog)
    {
        OtherActionsCta.Text = catalog.GetString("Altre azioni");
        // The translated text is uppercased afterwards, so the catalog entry stays in normal case.
        ShowPinButtonText.Text = catalog.GetString("Mostra il pin").ToUpper();
        CardLabel.Text = catalog.GetString("Carta") + ":";
    }

    private void HandleShowPinTapped(object sender, EventArgs e)
    {
        // A tap before Configure, or after passing null, does nothing because of the
        // null-conditional call.
        ActOnShowPin?.Invoke();
    }

    private void HandleOtherActionsTapped(object sender, EventArgs e)
    {
        ActOnOpenOtherActions?.Invoke();
    }
}
