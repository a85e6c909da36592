using MelteZo.Env;
using MelteZo.HelpIndication;
using MelteZo.Model.Core;
using MelteZo.NativeDevice;
using MelteZo.Utils;
using MelteZo.ViewModels;
using MelteZo.Analytics;
using Microsoft.Maui.Controls;
using MelteZo.Swicthers.Mcdonalds;
using MauiAnimations.Core;
using Autofac;
using MelteZo.Mobile.Core.Publications;
using MelteZo.Reactiveness.EventNotify;
using MelteZo.Model.Publications;
using MelteZo.Push;
using Maui.Skeleton;
using MauiAnimations.Abstractions;
using MelteZo.Model.Core.Wallets;
using MelteZo.ViewModels.Enrollment;
using MelteZo.Store.Tabs;
using MelteZo.Model.Core.Mobile;
using MelteZo.Ux.Core.Navigation;
using MelteZo.Action;
using MelteZo.Actions.Cards;
using MelteZo.Utils.Images;
using System.Runtime.CompilerServices;
using MelteZo.Model;
using MelteZo.Ux.Modals;
using MelteZo.ViewModels.Events;
using MelteZo.ApiClient.Models;

namespace MelteZo.Ux;

public partial class CardsPage : ContentPage, LocalizableElement, PopupContainer
{
    /// <summary>
    /// Static, so all pages share one template, but the factory runs for every cell the list
    /// creates, so each cell gets its own TransactionItem and no view is shared between rows.
    /// </summary>
    private static readonly DataTemplate TransactionItemTemplate = new DataTemplate(() => new ViewCell
    {
        View = new TransactionItem()
    });

    public CardsPage()
	{
		// Builds the XAML-declared elements; code that uses named elements must run after this.
		InitializeComponent();
    }
}
