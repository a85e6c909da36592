/*
 * Fills four XAML-declared labels with catalog translations of Italian keys; ApplyLocalization
 * must run after the constructor, which creates the labels.
 */
using MelteZo.Model.Core;
using Microsoft.Maui.Controls;
using NGettext;

namespace MelteZo.Ux;

public partial class CardFrontView : Frame, LocalizableElement
{
	public CardFrontView()
	{
		InitializeComponent();
	}

	public void ApplyLocalization(ICatalog catalog)
	{
		this.LicensePlateTip.Text = catalog.GetString("Targa/Nome");
		this.ExpiryDateTip.Text = catalog.GetString("Scadenza");
		// The status texts are uppercased after lookup, so catalog entries stay in normal case.
		this.BlockedStatusTip.Text = catalog.GetString("Carta bloccata").ToUpper();
		this.PendingAuthorizationStatusTip.Text = catalog.GetString("In attesa di autorizzazione").ToUpper();
	}
}
