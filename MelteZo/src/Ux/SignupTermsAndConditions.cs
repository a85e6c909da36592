/*
 * Runs the terms-and-conditions wizard step, reading the agreements and candidate customer from
 * the bound wizard context. Update turns every agreement switch off and enables continue only when
 * no mandatory display agreement exists. After that, each toggle re-enables continue only once
 * every mandatory display agreement is on. Continue sorts display agreement ids into opted-in and
 * opted-out lists on the customer, then calls the configured callback with true; back calls it
 * with false. With no callback configured, back does nothing and continue only records the ids.
 */
#nullable disable
using System.Linq;
using Microsoft.Maui.Controls;

namespace MelteZo.Ux;

public partial class SignupTermsAndConditions : WizardStep, MelteZo.Model.Core.LocalizableElement
{
	/// <summary>
	/// Shared back/submit callback that receives this step and a flag, false for back and true for
	/// submit.
	/// </summary>
	System.Action<AbsoluteLayout, bool> actOnBackOrSubmit;

	public SignupTermsAndConditions ()
	{
		InitializeComponent ();
	}

	public void ApplyLocalization (NGettext.ICatalog catalog) {
		this.Header.Title = catalog.GetString ("Registrati");
		this.Title.Text = catalog.GetString ("Termini e condizioni");
		this.CtaText.Text = catalog.GetString ("Leggi e accetta i termini e condizioni del servizio per completare la creazione del tuo account");
		this.ContinueButton.Text = catalog.GetString ("Continua").ToUpper ();
	}

	public override void OnAppearing () {

	}

	public override void OnDisappearing () {
	}

	System.Action<AbsoluteLayout, bool> ActOnBackOrSubmit {
		get {
			return this.actOnBackOrSubmit;
		}
		set {
			// Setting the same delegate again raises no property-changed notification.
			if(Equals (this.actOnBackOrSubmit, value))
				return;
			this.actOnBackOrSubmit = value;
			OnPropertyChanged (nameof (ActOnBackOrSubmit));
		}
	}

	public void Configure (System.Action<AbsoluteLayout, bool> actOnSubmitOrBack) => this.ActOnBackOrSubmit = actOnSubmitOrBack;

	public void Initialize () {
		// If Update finds no context or agreements and returns early, the button stays disabled.
		ContinueButton.IsEnabled = false;
		Update ();
	}

	public void Update () {
		System.Collections.ObjectModel.ObservableCollection<MelteZo.Model.Core.AbstractAgreement> agreements = (this.BindingContext as WebSignupWizardPage.Context)?.Agreements;
		if(agreements is null)
			return;
		// This is evaluated before the reset below, but every switch ends off anyway, so continue
		// starts enabled only when there is no mandatory agreement.
		this.ContinueButton.IsEnabled = !agreements.Any (a => a is MelteZo.Model.DisplayAgreement d && d.IsManadatory);
		foreach(MelteZo.Model.Core.AbstractAgreement agreement in agreements)
			agreement.IsOn = false;
	}

	void HandleAgreementSwitchToggled (object sender, ToggledEventArgs e) {
		System.Collections.ObjectModel.ObservableCollection<MelteZo.Model.Core.AbstractAgreement> agreements = (this.BindingContext as WebSignupWizardPage.Context)?.Agreements;
		if(agreements is null)
			return;
		int count = agreements.Count (a => a is MelteZo.Model.DisplayAgreement d && d.IsManadatory);
		int enabledCount = agreements.Count (a => a is MelteZo.Model.DisplayAgreement d && d.IsManadatory && (d.IsOn ?? false));
		// For example, 3 mandatory agreements with 2 on gives 3 against 2, so continue stays
		// disabled; a null IsOn counts as off.
		this.ContinueButton.IsEnabled = (count == enabledCount);
	}

	void HandleBackTapped (object sender, System.EventArgs e) => ActOnBackOrSubmit?.Invoke (this, false);
	void HandleNextTapped (object sender, System.EventArgs e) {
		MelteZo.Model.CandidateCustomer candidateCustomer = (this.BindingContext as WebSignupWizardPage.Context)?.CandidateCustomer;
		System.Collections.ObjectModel.ObservableCollection<MelteZo.Model.Core.AbstractAgreement> agreements = (this.BindingContext as WebSignupWizardPage.Context)?.Agreements;
		if(candidateCustomer is null || agreements is null)
			return;
		System.Collections.Generic.List<int> optedInIds = new();
		System.Collections.Generic.List<int> optedOutIds = new();
		foreach(MelteZo.Model.Core.AbstractAgreement agreement in agreements) {
			// Separators carry no id and are skipped; a display agreement with null IsOn is opted
			// out.
			if(agreement is MelteZo.Model.DisplayAgreement displayAgreement) {
				if(displayAgreement.IsOn ?? false)
					optedInIds.Add (displayAgreement.Id);
				else
					optedOutIds.Add (displayAgreement.Id);
			}
		}
		// These assignments replace any id collections left from an earlier submit.
		candidateCustomer.OptedInAgreementIds = new (optedInIds);
		candidateCustomer.OptedOutAgreementIds = new (optedOutIds);
		// The callback runs after the ids are stored, so the receiver sees the customer's choices.
		ActOnBackOrSubmit?.Invoke (this, true);
	}
}
