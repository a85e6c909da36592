/*
 * Builds a list template that shows a transaction placeholder in every cell.
 */
using MelteZo.Model.Core;
using Microsoft.Maui.Controls;

namespace MelteZo.Ux;

public partial class CardsPage : ContentPage, LocalizableElement, PopupContainer
{
	private static DataTemplate CreateTransactionPlaceholderTemplate()
	{
		// The lambda runs once per cell, so each cell gets its own placeholder view.
		return new DataTemplate(() => new ViewCell
		{
			View = new TransactionPlaceholder()
		});
	}
}
