/*
 * Builds the list template that wraps each pending authorization in a ViewCell holding its own
 * view.
 */
using MelteZo.Model.Core;
using Microsoft.Maui.Controls;

namespace MelteZo.Ux;

public partial class CardsPage : ContentPage, LocalizableElement, PopupContainer
{
	private static DataTemplate CreatePendingAuthorizationItemTemplate()
	{
		// The lambda runs whenever the template creates content, so rows never share one view
		// instance.
		return new DataTemplate(() => new ViewCell
		{
			View = new PendingAuthorizationTemplate()
		});
	}
}
