using MelteZo.Misc;
using MelteZo.Model;
using MelteZo.Settings;
using MelteZo.Ui.Controls;
using MelteZo.Ui.Resources.Fonts;
using MelteZo.Model.Core;
using MelteZo.Domain.Model;
using MelteZo.Ui.Resources.Icons.Temp;
using MelteZo.Store.Core;
using NGettext;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Flurl;
using MelteZo.Ui.Localization;
using MelteZo.Misc.Alerts;
using MelteZo.Ux.Shared;
using MelteZo.Helpers;
using MelteZo.Logging;
using MelteZo.Resources;
using MelteZo.Store;
using VeltalixCl.MelteZo.Store.Store.Dsl;
using VeltalixCl.MelteZo.Store.Store.Modules;
using MelteZo.Store.State;
using MelteZo.Store.Module;
using static MelteZo.Util.Constants;
using MelteZo.Misc.Features;
using MelteZo.Util.Adapters;

namespace MelteZo.Ux;

public partial class SigninBiometric: WizardStep, LocalizableElement
{
	private DisplayCustomer cwt;
	/// <summary>
	/// Equal values are ignored, so setting the same customer again raises no change notification.
	/// </summary>
	private DisplayCustomer DisplayCustomer { get => cwt; set { if (Equals(cwt, value)) { return; } cwt = value; OnPropertyChanged(); } }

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
		// Assigned before the null check, so passing null still clears the property.
		DisplayCustomer = displayCustomer;
		// With null, the labels keep their current text: the placeholders or the previous
		// customer's details.
		if(displayCustomer == null){
			return;
		}

		UserInitials.Text = displayCustomer.Initials;
		UserEmail.Text = displayCustomer.Email;
		UserFullname.Text = displayCustomer.FullName;

	}
}
