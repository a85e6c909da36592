/*
 * Success step of a wizard that shows localized confirmation text and a sign-in button. Configure
 * stores a callback, and tapping back invokes it with this step and true. Appearing and
 * disappearing do nothing.
 */
using System.Runtime.CompilerServices;
using MelteZo.Model.Core;
using NGettext;

namespace MelteZo.Ux;

public partial class SignupSuccess : WizardStep, LocalizableElement
{
    Action<AbsoluteLayout, bool> ActOnBackOrSubmit {
        get => ActOnBackOrSubmitPrivate;
        set
        {
            // Assigning the same callback again returns early, so no property-change notification
            // is raised.
            if (Equals(this.ActOnBackOrSubmitPrivate, value))
                return;
            this.ActOnBackOrSubmitPrivate = value;
            OnPropertyChanged();
        }
    }

    Action<AbsoluteLayout, bool> ActOnBackOrSubmitPrivate;
    
    public SignupSuccess()
    {
        InitializeComponent();
    }

    public void ApplyLocalization(ICatalog catalog)
    {
        Title.Text = catalog.GetString("Account creato con successo");
        CtaText.Text = catalog.GetString("Utilizza le tue credenziali per accedere all’app");
        
        SignInButton.Text = catalog.GetString("Accedi").ToUpper();
    }

    public void Configure(Action<AbsoluteLayout, bool> actOnSubmitOrBack)
    {
        ActOnBackOrSubmit = actOnSubmitOrBack;
    }

    void HandleBackTapped(object sender, EventArgs e)
    {
        // The null-conditional call makes a tap before Configure do nothing.
        ActOnBackOrSubmit?.Invoke(this, true);
    }

    public override void OnAppearing()
    {
        
    }

    public override void OnDisappearing()
    {
        
    }
}
