/*
 * Shows modal popups and a snackbar on the popup container of the router's foremost component.
 * Each Present method casts Router.ForemostComponent.OwnLayout to PopupContainer, checks its
 * dependencies, optionally localizes a component created by the factory with the local catalog,
 * and awaits that component's Present on the container, returning its result or a default when
 * anything is missing. The snackbar path keeps one SnackbarInfo that records the snackbar and the
 * container it was added to, so KillSnackbar removes it from that same container even if the
 * foremost component has changed since. A tap recognizer added to the container dismisses the
 * snackbar.
 */
using MelteZo.Extension;
using MelteZo.Service.Core;
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Provider.Core;
using MelteZo.Service.Core;
using MelteZo.Ux;
using MelteZo.Vue;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using NGettext;
using VueSharp;

namespace MelteZo.Service;

public class MessengerPopup : Messenger
{
    private Router Router { get; }
    private ComponentFactory ComponentFactory { get; }
    private CatalogProvider CatalogProvider { get; }
    private StatusBarInfo StatusBarInfo { get; }
    /// <summary>
    /// Null while no snackbar is shown; set by PresentSnackbarInternal and cleared by KillSnackbar.
    /// </summary>
    private SnackbarInfo CurrentSnackbarInfo { get; set; }

    public MessengerPopup(CatalogProvider catalogProvider,
                          Router router,
                          ComponentFactory componentFactory,
                          StatusBarInfo statusBarInfo)
    {
        CatalogProvider = catalogProvider;
        Router = router;
        ComponentFactory = componentFactory;
        StatusBarInfo = statusBarInfo;
    }

    /// <summary>
    /// Returns false when there is no popup container, catalog provider or component factory;
    /// otherwise returns the popup's own answer.
    /// </summary>
    public async Task<bool> PresentAuthenticationRequiredPopup(MountableComponent requestedComponent)
    {
        var result = false;

        // Get the popup container
        var popupContainer = Router?.ForemostComponent?.OwnLayout as PopupContainer;
        // Check

        if (popupContainer == null
            || CatalogProvider == null
            || ComponentFactory == null)
        {
            return result;
        }
            // The requested component picks the section label: "Carte" for CardsComponent,
            // "Profilo" for anything else, looked up in the local catalog.
            var sectionName = (await CatalogProvider.GetLocalCatalog()).GetString(requestedComponent is CardsComponent ? "Carte" : "Profilo");
            var autenticationRequiredComponent = ComponentFactory.CreateComponent<AutenticationRequiredComponent>();
            result = await autenticationRequiredComponent.Present(popupContainer.Container, sectionName);

        return result;
    }

    /// <summary>
    /// Requires the container's inner Container as well; returns false if any dependency is
    /// missing.
    /// </summary>
    public async Task<bool> PresentExpiredSecurityCodePopup()
    {
        var result = false;

        // Get the popup container
        var popupContainer = Router?.ForemostComponent?.OwnLayout as PopupContainer;
        // Check

        if (popupContainer?.Container != null
            && CatalogProvider != null
            && ComponentFactory != null)
        {
            // Get the local catalog
            var localCatalog = await CatalogProvider.GetLocalCatalog();
            // Create the component
            var expiredSecurityCodeComponent = ComponentFactory.CreateComponent<ExpiredSecurityCodeComponent>();
            // Localization is applied before presenting so the popup opens with translated text.
            expiredSecurityCodeComponent.ApplyLocalization(localCatalog);
            // Present the component
            result = await expiredSecurityCodeComponent.Present(popupContainer.Container);
        }

        return result;
    }

    /// <summary>
    /// Checks the popup container but not its inner Container before presenting.
    /// </summary>
    public async Task<bool> PresentNewCardAuthorizationRequestSendedPopup()
    {
        var result = false;

        // Get the popup container
        var popupContainer = Router?.ForemostComponent?.OwnLayout as PopupContainer;
        // Check
        if (popupContainer != null
            && CatalogProvider != null
            && ComponentFactory != null)
        {
            // Get the local catalog
            var localCatalog = await CatalogProvider.GetLocalCatalog();
            // Create the component
            var cardAuthorizationRequestSendResponseComponent =
                ComponentFactory.CreateComponent<CardAuthorizationRequestSendResponseComponent>();
            // Localizes the confirmation popup before it is shown.
            cardAuthorizationRequestSendResponseComponent.ApplyLocalization(localCatalog);
            // Present the component
            result = await cardAuthorizationRequestSendResponseComponent.Present(popupContainer.Container);
        }

        return result;
    }

    /// <summary>
    /// Returns false early when the container or a dependency is missing; otherwise returns what
    /// the disclosure popup reports.
    /// </summary>
    public async Task<bool> PresentLocationDisclosurePopup()
    {
        var result = false;

        // Get the popup container
        var popupContainer = Router?.ForemostComponent?.OwnLayout as PopupContainer;
        // Check

        if (popupContainer?.Container == null
            || CatalogProvider == null
            || ComponentFactory == null)
        {
            return result;
        }
            // Get the local catalog
            var localCatalog = await CatalogProvider.GetLocalCatalog();
            // Create the component
            var locationDisclosureComponent = ComponentFactory.CreateComponent<LocationDisclosureComponent>();
            locationDisclosureComponent.ApplyLocalization(localCatalog);
            // Present the component
            result = await locationDisclosureComponent.Present(popupContainer.Container);

        return result;
    }

    /// <summary>
    /// Returns false in every case, because the awaited Present result is not stored.
    /// </summary>
    public async Task<bool> PresentDisclaimerPopup()
    {
        var result = false;

        // Get the popup container
        var popupContainer = Router?.ForemostComponent?.OwnLayout as PopupContainer;
        // Check
        if (popupContainer != null
            && ComponentFactory != null
            && popupContainer.Container != null)
        {
            // Create the component
            var disclaimerComponent = ComponentFactory.CreateComponent<DisclaimerComponent>();
            // Present the component
            await disclaimerComponent.Present(popupContainer.Container);
        }
        return result;
    }

    /// <summary>
    /// No result is returned; the method only waits until the popup's Present completes.
    /// </summary>
    public async Task PresentRouteCalculationFailedPopup()
    {
        // Get the popup container
        var popupContainer = Router?.ForemostComponent?.OwnLayout as PopupContainer;
        // Check
        if (popupContainer != null
            && ComponentFactory != null
            && popupContainer.Container != null)
        {
            // Create the component
            var routeCalculationFailedComponent = ComponentFactory.CreateComponent<RouteCalculationFailedComponent>();
            // Present the component
            await routeCalculationFailedComponent.Present(popupContainer.Container);
        }
    }
    
    /// <summary>
    /// The factory is null-checked through the created component, so a missing factory skips the
    /// popup silently.
    /// </summary>
    public async Task PresentInfoPopup()
    {
        // Get the popup container
        var popupContainer = Router?.ForemostComponent?.OwnLayout as PopupContainer;
        // Check
        if (popupContainer != null)
        {
            // Create the component
            var infoComponent = ComponentFactory?.CreateComponent<InfoComponent>();
            // Present the component
            if (infoComponent != null)
            {
                await infoComponent.Present(popupContainer.Container);
            }
        }
    }

    /// <summary>
    /// Returns the confirmation popup's answer, or false when the container or a dependency is
    /// missing.
    /// </summary>
    public async Task<bool> PresentDeleteProfilePopup()
    {
        var result = false;

        // Get the popup container
        var popupContainer = Router?.ForemostComponent?.OwnLayout as PopupContainer;
        // Check

        if (popupContainer?.Container != null
            && CatalogProvider != null
            && ComponentFactory != null)
        {
            // Get the local catalog
            var localCatalog = await CatalogProvider.GetLocalCatalog();
            // Create the component
            var confirmDeleteProfileComponent = ComponentFactory.CreateComponent<ConfirmDeleteProfileComponent>();
            confirmDeleteProfileComponent.ApplyLocalization(localCatalog);
            // Present the component
            result = await confirmDeleteProfileComponent.Present(popupContainer.Container);
        }

        return result;
    }

    /// <summary>
    /// Checks the popup container and factory, but not the inner Container.
    /// </summary>
    public async Task PresentCardRemovalCompletePopup()
    {
        // Get the popup container
        var popupContainer = Router?.ForemostComponent?.OwnLayout as PopupContainer;
        // Check
        if (popupContainer != null
            && ComponentFactory != null)
        {
            // Create the component
            var cardRemovalCompleteComponent = ComponentFactory.CreateComponent<CardRemovalCompleteComponent>();
            // Present the component
            await cardRemovalCompleteComponent.Present(popupContainer.Container);
        }
    }

    /// <summary>
    /// Default result carries no selection and false; it is returned when the container or a
    /// dependency is missing.
    /// </summary>
    public async Task<ISelectorResult> PresentCardSelector()
    {
        ISelectorResult result = new SelectorResult(null, false);

        // Get the popup container
        var popupContainer = Router?.ForemostComponent?.OwnLayout as PopupContainer;
        // Check

        if (popupContainer == null)
        {
            return result;
        }
            // Get the local catalog
        if (CatalogProvider != null
                 && ComponentFactory != null)
        {
            var localCatalog = await CatalogProvider.GetLocalCatalog();
            // Create a new instance of the card selector component
            var cardSelectorComponent = ComponentFactory.CreateComponent<CardSelectorComponent>();
            // Configure receives the catalog so the selector's texts are localized before
            // presentation.
            cardSelectorComponent.Configure(localCatalog);
            // Present the card selector component
            var presentResult = await cardSelectorComponent.Present(popupContainer.Container);
            // A null answer from Present falls back to the default result instead of being
            // returned as null.
            result = presentResult ?? result;
        }
    

        return result;
    }

    /// <summary>
    /// Plain snackbar; the false flag is passed through to Snackbar.Configure.
    /// </summary>
    public void PresentSnackbar(string text)
    {
        PresentSnackbarInternal(text, false);
    }

    /// <summary>
    /// Info-styled snackbar; the true flag is passed through to Snackbar.Configure.
    /// </summary>
    public void PresentSnackbarInfo(string text)
    {
        PresentSnackbarInternal(text, true);
    }

    /// <summary>
    /// Removes the current snackbar from the container it was added to and detaches the dismiss tap
    /// handler; does nothing when no snackbar is recorded.
    /// </summary>
    public void KillSnackbar()
    {
        if (CurrentSnackbarInfo == null)
        {
            return;
        }
        
        var snackbar = CurrentSnackbarInfo.Snackbar;
        var popupContainer = CurrentSnackbarInfo.PopupContainer;
        
        if (snackbar != null)
        {
            if (popupContainer?.Container != null)
            {
                snackbar.IsVisible = false;
                popupContainer.Container.Children.Remove(snackbar);

                // Only the container's first gesture recognizer is inspected; when it is a tap
                // recognizer, every recognizer on the container is then cleared.
                var tapGestureRecognizer = popupContainer.Container.GestureRecognizers.FirstOrDefault() as TapGestureRecognizer;
                if (tapGestureRecognizer != null)
                {
                    tapGestureRecognizer.Tapped -= HandleTapGestureRecognizerTapped;
                    popupContainer.Container.GestureRecognizers.Clear();
                }
            }
        }

        // Cleared even when the snackbar or its container was missing, so the next presentation
        // starts fresh.
        CurrentSnackbarInfo = null;
    }

    /// <summary>
    /// Shows one snackbar at a time: any current one is removed first, then a new one is recorded
    /// and added to the foremost popup container.
    /// </summary>
    private void PresentSnackbarInternal(string text, bool isInfo)
    {
        KillSnackbar();
        
        var popupContainer = Router?.ForemostComponent?.OwnLayout as PopupContainer;
        if (popupContainer == null)
        {
            return;
        }
        var snackbar = new Snackbar();
        // Recorded before the inner Container is checked, so KillSnackbar can still clear it even
        // if it was never added.
        CurrentSnackbarInfo = new SnackbarInfo()
                                  {
                                      PopupContainer = popupContainer,
                                      Snackbar = snackbar
                                  };
        // Configure the snackbar to occupy the full width with an auto-sized height
        AbsoluteLayout.SetLayoutBounds(snackbar, new Rect(0, 0, 1, -1));
        // Only the width is proportional, so x and y of 0 are absolute units and the snackbar sits
        // at the container's top-left.
        AbsoluteLayout.SetLayoutFlags(snackbar, AbsoluteLayoutFlags.WidthProportional);
        // Hide the snackbar before adding it
        snackbar.IsVisible = false;

        if (popupContainer.Container != null)
        {
            popupContainer.Container.Children.Add(snackbar);
            // Ensure the snackbar is on top of other child elements
            popupContainer.Container.RaiseChild(snackbar);
            // Show the snackbar
            snackbar.IsVisible = true;

            // Create and add the TapGestureRecognizer
            var tapGestureRecognizer = new TapGestureRecognizer();
            // Tapping anywhere on the container dismisses the snackbar.
            tapGestureRecognizer.Tapped += HandleTapGestureRecognizerTapped;
            popupContainer.Container.GestureRecognizers.Add(tapGestureRecognizer);
        }
        // KillSnackbar is handed to the snackbar as its own dismiss callback.
        snackbar.Configure(KillSnackbar, isInfo);
        // Initialize the snackbar and pass the text
        snackbar.Initialize(text);
    }

    /// <summary>
    /// Tap handler shared by subscribe and unsubscribe, so KillSnackbar can detach the same
    /// delegate it attached.
    /// </summary>
    private void HandleTapGestureRecognizerTapped(object sender, TappedEventArgs tappedEventArgs)
    {
        KillSnackbar();
    }
    
    /// <summary>
    /// Pairs a shown snackbar with the container it was added to.
    /// </summary>
    private class SnackbarInfo
    {
        public Snackbar Snackbar { get; set; }
        public PopupContainer PopupContainer { get; set; }
    }

}
