/*
 * Wraps the cross-platform fingerprint plugin for biometric login. GetSupportedAuthenticationType
 * maps the plugin's type to the app's own enum and reports None when the sensor is not usable.
 * PerformAuthentication shows a localized prompt and, on success, reports monthly login count and
 * last login through the trigger handler. SecurelyStoreBiometryChoice updates the current
 * customer's biometric preferences, demanding a successful prompt before enabling biometric login,
 * then saves the customer through the utilizer provider and commits it to the store.
 */
using System;
using System.Threading.Tasks;
using MelteZo.Extension;
using MelteZo.Model;
using MelteZo.Push.Model;
using MelteZo.Push.Service;
using MelteZo.Service.Core;
using MelteZo.Store;
using MelteZo.Xform;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using AuthenticationType = MelteZo.Service.Core.BiometricAuthenticationType;

namespace MelteZo.Service
{
    public class BiometricAgentXPlatform : BiometricAgent
    {
        public BiometricAgentXPlatform(Provider.Core.CatalogProvider catalogProvider,
                                       MelteZoStore melteZoStore,
                                       Provider.Core.UtilizerProvider utilizerProvider,
                                       ITriggerHandler triggerHandler,
                                       IStateProvider stateProvider)
        {
            CatalogProvider = catalogProvider;
            MelteZoStore = melteZoStore;
            UtilizerProvider = utilizerProvider;
            TriggerHandler = triggerHandler;
            StateProvider = stateProvider;
        }

        private Provider.Core.CatalogProvider CatalogProvider { get; }
        private MelteZoStore MelteZoStore { get; }
        private Provider.Core.UtilizerProvider UtilizerProvider { get; }
        private ITriggerHandler TriggerHandler { get; }
        private IStateProvider StateProvider { get; }

        public async Task<AuthenticationType> GetSupportedAuthenticationType()
        {
            var result = await CrossFingerprint.Current.GetAuthenticationTypeAsync();
            // Only fingerprint and face map through; any other plugin value becomes None.
            AuthenticationType authenticationType = result switch
            {
                Plugin.Fingerprint.Abstractions.AuthenticationType.Fingerprint => AuthenticationType.Fingerprint,
                Plugin.Fingerprint.Abstractions.AuthenticationType.Face => AuthenticationType.Face,
                _ => AuthenticationType.None
            };


            // A device whose availability is anything other than Available is reported as None
            // even when the plugin named fingerprint or face.
            if (authenticationType != AuthenticationType.None &&
                await IsBiometricSensorAvailable() == false)
            {
                authenticationType = AuthenticationType.None;
            }

            return authenticationType;
        }

        public async Task<BiometricAuthenticationResult> PerformAuthentication(string message)
        {
            var crossFingerprint = CrossFingerprint.Current;
            var catalog = await CatalogProvider.GetLocalCatalog();
            // Title and button texts come from the local catalog and the message argument becomes
            // the prompt's reason text; alternative authentication is disabled, so only the
            // biometric check itself can succeed.
            var securedConfiguration = new AuthenticationRequestConfiguration(catalog.GetString("Conferma Fingerprint per proseguire"),
                                                                              message)
            {
                CancelTitle = catalog.GetString("Annulla"),
                FallbackTitle = catalog.GetString("Usa Password"),
                AllowAlternativeAuthentication = false,
                ConfirmationRequired = true
            };

            var biometryAuthentication = await crossFingerprint.AuthenticateAsync(securedConfiguration);

            if (biometryAuthentication.Authenticated)
            {
                // Login statistics are recorded only after a successful biometric check; a
                // cancelled or failed prompt records nothing.
                var triggerAggregator = new TriggerAggregator(StateProvider);
                var monthLogins = triggerAggregator.GetUpdatedMonthlyLogins(DateTime.Now);
                TriggerHandler.HandleTrigger(new MonthlyLoginCount(monthLogins.Timestamp,
                                                                   monthLogins.LoginCount));
                TriggerHandler.HandleTrigger(new LastLogin(DateTime.Now, true));
            }

            return biometryAuthentication.ToBiometricAuthenticationResult();
        }

        public async Task<bool> IsBiometricSensorAvailable()
        {
            var availability = await CrossFingerprint.Current.GetAvailabilityAsync(false);
            return availability == FingerprintAvailability.Available;
        }

        public async Task<bool> SecurelyStoreBiometryChoice(bool shouldUseBiometricLogin, bool? nullableDeniesUseOfBiometricLogin)
        {
            // Customer is a value type here, so the cast to Customer? yields null for missing
            // store state or a current utilizer that is not a customer.
            var customer = MelteZoStore.State?.ProfileState?.CurrentUtilizer as Customer?;

            if (customer is null)
                return false;

            var customerShouldUseBiometricLogin = customer.Value.ShouldUseBiometricLogin;
            var customerDeniesUseOfBiometricLogin = customer.Value.DeniesUseOfBiometricLogin;

            // A null deny argument keeps the customer's current deny setting.
            var deniesUseOfBiometricLogin = nullableDeniesUseOfBiometricLogin ?? customerDeniesUseOfBiometricLogin;

            // Nothing changed: report success without prompting or writing.
            if (shouldUseBiometricLogin == customerShouldUseBiometricLogin && deniesUseOfBiometricLogin == customerDeniesUseOfBiometricLogin)
                return true;

            var didSucceed = true;
            // Only a switch to on from off or unset requires authentication; turning biometric
            // login off, or changing only the deny flag, does not. Example: stored null, requested
            // true triggers the prompt.
            if (shouldUseBiometricLogin != customerShouldUseBiometricLogin && shouldUseBiometricLogin)
            {
                var customerEmail = customer.Value.Email;
                var authResult = await PerformAuthentication(customerEmail);

                if (!authResult.Authenticated)
                    didSucceed = false;
            }

            if (!didSucceed)
                return didSucceed;

            // Provider and store are both updated so persisted and in-memory customer match; a
            // failed prompt returns before either write.
            customer = customer.Value.WithBiometricConfiguration(shouldUseBiometricLogin, deniesUseOfBiometricLogin);
            UtilizerProvider.SetCustomer(customer.Value);
            MelteZoStore.Commit("SetCurrentUtilizer", customer.Value);

            return didSucceed;
        }
    }
}
