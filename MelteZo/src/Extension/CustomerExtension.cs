/*
 * Keeps the signed-in customer in step with the store and the UtilizerProvider. BindCustomer is
 * the login path: it carries preferences from the current utilizer onto the new customer, resolves
 * the device copy, commits it and its credentials to the store, then persists the credentials. The
 * SyncFavoriteCard overloads choose the customer's current card and dispatch StoreCurrentCustomer
 * only when that choice differs from the stored one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelteZo.Model;
using MelteZo.Provider.Core;
using MelteZo.Store;
using MelteZo.Store.Core;
using Microsoft.Maui.ApplicationModel;
using VuexSharp.Extension;


namespace MelteZo.Extension
{
    public static class CustomerExtension
    {
        public static async Task<Customer> BindCustomer(this Customer customer, CustomerCredentials credentials, bool didCheckRememberMe, MelteZoStore store, UtilizerProvider utilizerProvider)
        {
            if (store.ProfileModule?.State?.CurrentUtilizer != null)
            {
                var currentUtilizer = store.ProfileModule.State.CurrentUtilizer;
                // Copies settings gathered before login (distance, location choices, tips, fuel
                // type orders, disclosure) so they survive when the signed-in customer replaces
                // the current utilizer.
                customer = customer.WithAnonymousData(currentUtilizer.ServiceStationDistanceKm, currentUtilizer.DidDenyLocation, currentUtilizer.DidSeeServiceStationTip, currentUtilizer.LastKnownLocation, currentUtilizer.FuelTypeOrderId, currentUtilizer.DirectionFuelTypeOrderId, currentUtilizer.DidSeeDisclosure);
            }
            customer = await utilizerProvider.GetDeviceCustomer(customer);

            // Both commits happen before the credentials are persisted, so the store holds the new
            // customer even if SetCustomerCredentials then fails.
            store.Commit(nameof(UtilizerMutation.SetCurrentUtilizer), customer);
            store.Commit(nameof(UtilizerMutation.SetCurrentCustomerCredentials), credentials);
            await utilizerProvider.SetCustomerCredentials(credentials);

            return customer;
        }

        public static async Task SyncFavoriteCard(this Customer customer, IEnumerable<DisplayFuelCard>? cards, MelteZoStore store, UtilizerProvider utilizerProvider)
        {
            var originalFavoriteCardId = customer.CurrentCardId;
            string? favoriteCardId = null;

            var cardsCopy = cards?.ToList();

            if (cardsCopy != null && cards != null && cardsCopy.Count != 0)
            {
                var cardAwareCustomer = utilizerProvider.GetCustomer(customer.Id);

                if (cardAwareCustomer.HasValue)
                {
                    // Prefers the card the provider saved for this customer. With cards [A, B],
                    // saved id B picks B, and saved id Z falls back to A below. A null or empty
                    // list leaves the choice null, which clears a previously set card.
                    favoriteCardId = cardsCopy.FirstOrDefault(c => c.Id == cardAwareCustomer.Value.CurrentCardId)?.Id;
                }

                favoriteCardId ??= cardsCopy.FirstOrDefault()?.Id;
            }

            if (originalFavoriteCardId != favoriteCardId)
            {
                customer = customer.WithCurrentCardId(favoriteCardId);
                await store.Dispatch(nameof(UtilizerAction.StoreCurrentCustomer), customer);
            }
        }

        public static async Task SyncFavoriteCard(this Customer customer, string favoriteCardId, MelteZoStore store)
        {
            if (customer.CurrentCardId != favoriteCardId)
            {
                customer = customer.WithCurrentCardId(favoriteCardId);
                await store.Dispatch(nameof(UtilizerAction.StoreCurrentCustomer), customer);
            }
        }
    }
}
