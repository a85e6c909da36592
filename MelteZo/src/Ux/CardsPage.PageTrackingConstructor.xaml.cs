/*
 * Builds the cards page from its XAML, reports the current page through Syp whenever the page
 * raises Loaded, then wires the page's other event handlers.
 */
using CommunityToolkit.Maui;
using MelteZo.Cache;
using MelteZo.Environment;
using MelteZo.Log;
using MelteZo.Managers;
using MelteZo.Model.Config;
using MelteZo.Model.Core;
using MelteZo.Model.Logging;
using MelteZo.Resources;
using MelteZo.Ux.Pages.Cards_Components;
using MelteZo.Ux.Util;
using MelteZo.ViewModel.Auth;
using MelteZo.ViewModel.Core;
using MelteZo.ViewModel.Dashboard;
using MelteZo.ViewModel.Network;
using MelteZo.ViewModel.Session;
using MelteZo.Ws;
using VuexSharp.Vue;

namespace MelteZo.Ux;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CardsPage : ContentPage, LocalizableElement, PopupContainer
{
    public CardsPage()
    {
        InitializeComponent();

	    // Reporting waits for Loaded, so it runs each time the page is loaded rather than once at
	    // construction.
	    Loaded += async (s, e) =>
		{
			await Syp.SendCurrentPage();
		};

        AttachEvents();
	}
}
