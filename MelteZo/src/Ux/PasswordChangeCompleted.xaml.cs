/*
 * Last wizard step after a password change: it fills its texts from a gettext catalog and reports
 * a back tap or a sign-in tap to a callback set through Configure. If Configure has not run yet,
 * or was given null, both taps do nothing because the callback is invoked null-conditionally.
 */
using MelteZo.Model.Core;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using NGettext;

namespace MelteZo.Ux;

public partial class PasswordChangeCompleted : WizardStep, LocalizableElement
{
    private Action<AbsoluteLayout, bool> _actOnBackOrSubmit;

    public PasswordChangeCompleted()
    {
        InitializeComponent();
    }

    private Action<AbsoluteLayout, bool> ActOnBackOrSubmit
    {
        get => _actOnBackOrSubmit;
        set
        {
            // Property-changed is raised only when a different delegate is assigned, so passing
            // the same callback again stays silent.
            if (!Equals(_actOnBackOrSubmit, value))
            {
                _actOnBackOrSubmit = value;
                OnPropertyChanged();
            }
        }
    }

    public void ApplyLocalization(ICatalog catalog)
    {
        PageTitle.Text = catalog.GetString("Modifica password");
        Title.Text = catalog.GetString("Password modificata con successo");
        CtaText.Text = catalog.GetString("Utilizza la tua nuova password per accede all’app");
        // The label is upper-cased after translation, so the catalog is still looked up by the
        // mixed-case source string.
        SignInButton.Text = catalog.GetString("Accedi").ToUpper();
    }

    public void Configure(Action<AbsoluteLayout, bool> actOnSubmitOrBack)
    {
        ActOnBackOrSubmit = actOnSubmitOrBack;
    }

    public override void OnAppearing()
    {
    }

    public override void OnDisappearing()
    {
    }

    private void NavigationBackIconTapped(object sender, EventArgs e)
    {
        // The step passes itself as the layout, with false meaning back navigation.
        ActOnBackOrSubmit?.Invoke(this, false);
    }

    private void LoginButtonClicked(object sender, EventArgs e)
    {
        // True tells the callback the user chose to sign in rather than go back.
        ActOnBackOrSubmit?.Invoke(this, true);
    }
}
