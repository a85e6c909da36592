/*
 * Shows a notice that a card is awaiting authorization, with body text that depends on whether a
 * new request was sent. ApplyLocalization fills the two candidate texts, and Initialize then picks
 * one.
 */
using MelteZo.Model.Core;
using NGettext;
using PropertyChanged;

namespace MelteZo.Ux;

[AddINotifyPropertyChangedInterface]
public class PendingAuthorizationCardElement : TransactionElement, LocalizableElement
{
	/// <summary>
	/// Both candidates stay null until ApplyLocalization runs.
	/// </summary>
	private string? _newRequestSent;
	private string? _newRequestUnsent;

	public string? Title { get; private set; }

	public string? Text { get; private set; }

	public PendingAuthorizationCardElement()
	{
		Title = "*Carta in attesa di autorizzazione";
		Text = "*Potrai utilizzare la carta non appena verrà abilitata. Se lo desideri puoi inviare una nuova richiesta di autorizzazione";
	}

	/// <summary>
	/// Must follow ApplyLocalization: if called earlier, it sets Text to null and replaces the
	/// constructor placeholder. Title is left untouched.
	/// </summary>
	public void Initialize(bool newRequestSended) => Text = newRequestSended ? _newRequestSent : _newRequestUnsent;

	public void ApplyLocalization(ICatalog catalog)
	{
		_newRequestUnsent = catalog.GetString("Potrai utilizzare la carta non appena verrà abilitata.");
		_newRequestSent = catalog.GetString("Potrai utilizzare la carta non appena verrà abilitata. Se lo desideri puoi inviare una nuova richiesta di autorizzazione.");
		Title = catalog.GetString("Carta in attesa di autorizzazione");
	}
}
