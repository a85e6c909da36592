/*
 * Wraps an inner RequestButton as a new-authorization-request button: Configure stores the click
 * callback and passes it to the inner button, and ApplyLocalization sets its translated label.
 */
using NGettext;
using MelteZo.Model.Core;

namespace MelteZo.Ux;

public partial class NewAuthorizationRequestButton : AbsoluteLayout, LocalizableElement
{
    public NewAuthorizationRequestButton()
	{
		InitializeComponent();
	}

    private Func<Task> _actOnRequestButtonClicked;
    private Func<Task> ActOnRequestButtonClicked {
        get => _actOnRequestButtonClicked;
        set
        {
            // Skips the assignment and the change notification when the same delegate is assigned
            // again.
            if (object.Equals(_actOnRequestButtonClicked, value))
                return;

            _actOnRequestButtonClicked = value;
            OnPropertyChanged();
        }
    }

	public void Configure(System.Func<System.Threading.Tasks.Task> actOnRequestButtonClicked)
	{
        ActOnRequestButtonClicked = actOnRequestButtonClicked;
        // The callback goes straight to the inner button, not through the property.
        RequestButton.Configure(null, null, null, null, actOnRequestButtonClicked, false);
    }

    public void ApplyLocalization(ICatalog catalog)
    {
        // The translated text is upper-cased with the current culture's casing rules.
        RequestButton.ButtonText = catalog.GetString("Nuova richiesta di autorizzazione").ToUpper();
    }
}
