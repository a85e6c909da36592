/*
 * Final wizard step after an email change: it shows translated texts and sends both the sign-in
 * tap and the back tap to one callback set through Configure, passing itself and true for sign-in
 * or false for back.
 */
using MelteZo.Model.Core;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Layouts;
using NGettext;

namespace MelteZo.Ux;

public partial class ChangeEmailCompleted : WizardStep, LocalizableElement
{
    private Action<AbsoluteLayout, bool> actOnBackOrSubmit;

    private Action<AbsoluteLayout, bool> ActOnBackOrSubmit
    {
        get => actOnBackOrSubmit;
        set
        {
            // Setting the same delegate again returns early, so no change notification is raised.
            if (Equals(actOnBackOrSubmit, value))
            {
                return;
            }
            actOnBackOrSubmit = value;
            OnPropertyChanged(nameof(ActOnBackOrSubmit));
        }
    }

    public ChangeEmailCompleted()
    {
        InitializeComponent();
    }

    public void ApplyLocalization(ICatalog catalog)
    {
        PageTitle.Text = catalog.GetString("Modifica email"); 
        Title.Text = catalog.GetString("Email modificata con successo");
        CtaText.Text = catalog.GetString("Utilizza il nuovo indirizzo email per accedere all'app");
        // The text is uppercased after the lookup, so the catalog is searched with the key as
        // written.
        SignInButton.Text = catalog.GetString("Accedi").ToUpper();
    }

    public override void OnAppearing() { }
    public override void OnDisappearing() { }

    public void Configure(Action<AbsoluteLayout, bool> actOnSubmitOrBack)
    {
        ActOnBackOrSubmit = actOnSubmitOrBack;
    }

    private void LoginButtonClicked(object sender, EventArgs e)
    {
        // Until Configure is called, the callback is null and tapping does nothing.
        ActOnBackOrSubmit?.Invoke(this, true);
    }
    
    private void NavigationBackIconTapped(object sender, EventArgs e)
    {
        ActOnBackOrSubmit?.Invoke(this, false);
    } 
}
