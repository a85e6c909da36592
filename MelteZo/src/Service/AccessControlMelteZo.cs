/*
 * Gates components behind sign-in. A component that is not an AnynumousDeniedComponent is always
 * allowed; a denied one needs the first-access flag cleared and stored credentials whose refresh
 * token has not expired. On refusal, ComponentRequested walks the user through sign-in screens
 * pushed via the Router, where sign-up and password recovery loop back into sign-in. IsFirstAccess
 * starts true and is cleared by a granted request, a forced sign-in or a successful biometric
 * quick sign-in; ChanceToQuickSignin does nothing once it is cleared.
 */
using System;
using System.Threading.Tasks;
using MelteZo.Model;
using MelteZo.Service.Core;
using MelteZo.Store;
using MelteZo.Vue;
using VueSharp;

namespace MelteZo.Service
{
    public class AccessControlMelteZo : AccessControl
    {
        public AccessControlMelteZo(Messenger messenger,
                                       MelteZoStore melteZoStore,
                                       Router router,
                                       BiometricAgent biometricAgent)
        {
            Messenger = messenger;
            MelteZoStore = melteZoStore;
            Router = router;
            BiometricAgent = biometricAgent;
            IsFirstAccess = true;
        }

        private Messenger Messenger { get; }

        private MelteZoStore MelteZoStore { get; }

        private Router Router { get; }

        private BiometricAgent BiometricAgent { get; }

        /// <summary>
        /// While true, IsUserSignedIn is false and denied components are refused even when valid
        /// stored credentials exist.
        /// </summary>
        private bool IsFirstAccess { get; set; }

        public bool IsUserSignedIn => !IsFirstAccess && MelteZoStore.State?.ProfileState?.CurrentUtilizer is Customer;

        public bool CanShowComponent(MountableComponent component)
        {
            var canShowComponent = false;

            if (component is AnynumousDeniedComponent == false)
                canShowComponent = true;
            else
            {
                if (IsFirstAccess)
                    return canShowComponent;

                var currentCustomerCredentials = MelteZoStore.State?.ProfileState?.CurrentCustomerCredentials;

                if (currentCustomerCredentials is null)
                    return canShowComponent;
                else
                {
                    // Validity rests on the refresh token expiry alone: credentials whose refresh
                    // token expires one minute from now still pass.
                    if (currentCustomerCredentials.Value.RefreshTokenExpiryDate > DateTimeOffset.Now)
                        canShowComponent = true;
                }
            }

            return canShowComponent;
        }

        public async Task<bool> ComponentRequested(MountableComponent component)
        {
            var canShowComponent = CanShowComponent(component);

            if (!canShowComponent)
            {
                // Stored credentials, even expired ones, skip the popup and go straight to
                // sign-in; with none, the popup's answer decides whether sign-in is offered.
                var didRequestAccess = MelteZoStore.State?.ProfileState?.CurrentCustomerCredentials is not null ||
                                       await Messenger.PresentAuthenticationRequiredPopup(component);

                if (didRequestAccess)
                    canShowComponent = await PerformSignin();
            }

            if (canShowComponent)
                IsFirstAccess = false;

            return canShowComponent;
        }

        public async Task<bool> ForcePerformSignin()
        {
            var canShowComponent = await PerformSignin();

            if (canShowComponent)
                IsFirstAccess = false;

            return canShowComponent;
        }

        private async Task<bool> PerformSignin()
        {
            var result = await Router.PushComponent<SigninComponent, SigninResult>();
            bool canShowComponent;

            // Sign-up and password recovery each end by calling PerformSignin again, so the chain
            // continues until the user signs in, cancels or reaches the email-confirmation branch.
            if (result.DidRequestSignup)
                canShowComponent = await PerformCustomerSignup();
            else if (result.DidRequestPasswordRecover)
                canShowComponent = await PerformPasswordRecover();
            else if (result.MustConfirmEmail)
            {
                // An unconfirmed email never grants access here; the signup component is shown
                // with the email context and its result is ignored.
                canShowComponent = false;

                var emailConfirmContext = new EmailConfirmContext(result.CustomerEmail);
                await Router.PushComponent<WebSignupComponent, SignupResult>(emailConfirmContext);

            }
            else
                canShowComponent = result.DidSignin;

            return canShowComponent;
        }

        private async Task<bool> PerformPasswordRecover()
        {
            var canShowComponent = false;
            var result = await Router.PushComponent<WebPasswordRecoverComponent, PasswordRecoverResult>();

            // A null or unsuccessful recovery result ends the chain with false.
            if (result is not null && result.DidRecoverPassword)
                canShowComponent = await PerformSignin();

            return canShowComponent;
        }

        private async Task<bool> PerformCustomerSignup()
        {
            // The signup result is discarded; sign-in always follows.
            await Router.PushComponent<WebSignupComponent, SignupResult>();
            return await PerformSignin();
        }

        public async Task ChanceToQuickSignin()
        {
            // Only tried before any access has been granted, and only for a Customer whose
            // ShouldUseBiometricLogin is set and true.
            if (IsFirstAccess &&
                MelteZoStore.State?.ProfileState?.CurrentUtilizer is Customer customer &&
                customer.ShouldUseBiometricLogin is not null &&
                customer.ShouldUseBiometricLogin.Value)
            {
                if (await BiometricAgent.IsBiometricSensorAvailable())
                {
                    var customerEmail = customer.Email;
                    // The customer email is passed as the prompt message; success clears the
                    // first-access flag, failure leaves it set.
                    var biometryResult = await BiometricAgent.PerformAuthentication(customerEmail);
                    if (biometryResult.Authenticated)
                        IsFirstAccess = false;
                }
            }
        }
    }
}
