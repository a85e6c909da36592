namespace MelteZo.Ux;

using MelteZo.Business.Notifications.Models;
using MelteZo.Business.Store.Modules.Cards;
using MelteZo.Business.UserNotice.Service;
using MelteZo.Model.Core;
using MelteZo.Model.Services;
using MelteZo.Rest.Cards;
using MelteZo.Service.Services;
using MelteZo.Ux.Cards;
using MelteZo.Ux.Modals;
using Newtonsoft.Json.Linq;

public partial class CardsPage : ContentPage, LocalizableElement, PopupContainer
{
	#region Data templates

	/// <summary>
	/// Use a data template to prevent the empty transactions placeholder from being shared for all rows
	/// </summary>
	object LoadDataTemplate()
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
