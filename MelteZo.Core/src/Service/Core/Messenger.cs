/*
 * Popups, a card selector and snackbars. Popups that return Task<bool> give back a boolean result.
 * Those that return only Task signal when they finish.
 */
using MelteZo.Model.Core;
using System;
using System.Threading.Tasks;
using VueSharp;

namespace MelteZo.Service.Core;

public interface Messenger
{
    /// <summary>
    /// This receives the component that was requested before authentication.
    /// </summary>
    Task<bool> PresentAuthenticationRequiredPopup(MountableComponent requestedComponent);

    Task<bool> PresentExpiredSecurityCodePopup();

    Task<bool> PresentNewCardAuthorizationRequestSendedPopup();

    Task<bool> PresentLocationDisclosurePopup();

    Task<bool> PresentDisclaimerPopup();

    Task PresentRouteCalculationFailedPopup();

    Task PresentInfoPopup();

    Task<bool> PresentDeleteProfilePopup();

    Task PresentCardRemovalCompletePopup();

    Task<ISelectorResult> PresentCardSelector();

    void PresentSnackbar(String text);

    void PresentSnackbarInfo(String text);

    /// <summary>
    /// This dismisses the current snackbar.
    /// </summary>
    void KillSnackbar();
}
