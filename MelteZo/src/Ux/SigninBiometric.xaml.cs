/*
 * Shows a customer's initials, email and full name on a wizard step. Initialize stores the
 * customer and fills the three labels, while the localization, appearance and configure hooks do
 * nothing.
 */
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Store.Core;
using NGettext;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Flurl;
using MelteZo.Resources;
using MelteZo.Store;

namespace MelteZo.Ux;

public partial class SigninBiometric: WizardStep, LocalizableElement
{
	private DisplayCustomer _displayCustomer;
	/// <summary>
	/// Returns early when Equals matches the stored value, so OnPropertyChanged fires only on a
	/// real change.
	/// </summary>
	private DisplayCustomer DisplayCustomer { get => _displayCustomer; set { if (Equals(_displayCustomer, value)) { return; } _displayCustomer = value; OnPropertyChanged(); } }

	public SigninBiometric()
	{
        InitializeComponent();
    }

    public void ApplyLocalization(ICatalog catalog)
    {
    }

    public override void OnAppearing()
    {
    }

    public override void OnDisappearing()
    {
    }

    public void Configure()
    {
    }

	public void Initialize(DisplayCustomer displayCustomer) 
	{
		DisplayCustomer = displayCustomer;
		// A null customer is still stored, but the labels keep whatever text they showed before.
		if(displayCustomer == null){
			return;
		}

		UserInitials.Text = displayCustomer.Initials;
		UserEmail.Text = displayCustomer.Email;
		UserFullname.Text = displayCustomer.FullName;

	}
}
