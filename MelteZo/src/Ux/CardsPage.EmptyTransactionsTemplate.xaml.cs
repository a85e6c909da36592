namespace MelteZo.Ux;

using MelteZo.Model.Core;
using Newtonsoft.Json.Linq;

public partial class CardsPage : ContentPage, LocalizableElement, PopupContainer
{
	#region Data templates

	/// <summary>
	/// Use a data template to prevent the empty transactions placeholder from being shared for all rows
	/// </summary>
	object CreateEmptyTransactionsCell()
	{
		// Builds a new cell and placeholder on every call, because one view instance can have only
		// one parent cell.
		var vc = new ViewCell
		{
			View = new EmptyTransactions()
		};

		return vc;
	}

	#endregion


}
