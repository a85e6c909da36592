/*
 * Loads fuel card data through FuelCardProvider for the current customer and commits the outcome
 * to the store. Each method starts from CallResult.Error and calls the provider only when the
 * store's current utilizer is a Customer. Provider results are turned into display objects,
 * localized when a catalog is passed, and committed under SetFuelCards or
 * SetFavoriteFuelCardBalance.
 */
using MelteZo.Model;
using MelteZo.Model.Core;
using MelteZo.Provider.Core;
using MelteZo.Store;
using MelteZo.Xform;
using NGettext;
using System.Threading.Tasks;

namespace MelteZo.Extension
{
    public static class ProviderExtensions
    {
        public static async Task<CallResult> LoadFuelCards(this IEnumerable<DisplayFuelCard> collection, MelteZoStore store, FuelCardProvider fuelCardProvider)
        {
            // This stays Error when the current utilizer is missing or not a Customer, because no
            // call is made.
            CallResult result = CallResult.Error;
            IEnumerable<DisplayFuelCard> displayCollection = null;

            // For a Customer Utilizer, fetch the associated fuel cards
            if (store.State?.ProfileState?.CurrentUtilizer is Customer customer)
            {
                (result, var fuelCards) = await fuelCardProvider.GetFuelCards(customer.Id);
                // A success that returns a null list leaves displayCollection null, the same as a
                // failure.
                if (result == CallResult.Success && fuelCards != null)
                {
                    displayCollection = fuelCards.ToDisplayFuelCards();
                }
            }

            // Commits on every path, so a failure or a non-customer writes null as the fuel cards.
            store.Commit("SetFuelCards", displayCollection);

            return result;
        }

        /// <summary>
        /// Returns the passed balance unchanged unless the fetch succeeds. On success it returns
        /// the new value, which is null if the provider returned none.
        /// </summary>
        public static async Task<(CallResult Result, DisplayFuelCardBalance Balance)> LoadFuelCardBalance(this DisplayFuelCardBalance balance, string fuelCardId, MelteZoStore store, FuelCardProvider fuelCardProvider, ICatalog catalog)
        {
            CallResult result = CallResult.Error;
            DisplayFuelCardBalance displayBalance = null;

            // For a Customer Utilizer, fetch the fuel card balance
            if (store.State?.ProfileState?.CurrentUtilizer is Customer customer)
            {
                (result, var cardBalance) = await fuelCardProvider.GetFuelCardBalance(customer.Id, fuelCardId);
                if (result == CallResult.Success)
                {
                    // A null cardBalance leaves displayBalance null, and the assignment below then
                    // makes balance null too.
                    displayBalance = cardBalance?.ToDisplayFuelCardBalance();
                    displayBalance?.ApplyLocalization(catalog);

                    balance = displayBalance;
                }
            }
            else
            {
                // With no customer, returns Error and the caller's balance, and commits nothing.
                return (result, balance);
            }

            // If a valid Favorite Fuel Card Balance has been queried, update the store (as now it's stale)
            if (store.State.ProfileState.CurrentUtilizer is Customer currentCustomer &&
                displayBalance != null &&
                currentCustomer.CurrentCardId == fuelCardId)
            {
                // Only a non-null balance for the customer's CurrentCardId replaces the stored
                // favorite, with the utilizer read again after the await. Balances of other cards,
                // failures and nulls leave the store as it was.
                store.Commit("SetFavoriteFuelCardBalance", displayBalance);
            }

            return (result, balance);
        }

        /// <summary>
        /// Fetches the balance of customer.CurrentCardId and then always commits, so a failure, a
        /// null balance or a non-customer stores null as the favorite balance.
        /// </summary>
        public static async Task<CallResult> LoadFavoriteFuelCardBalance(this DisplayFuelCardBalance balance, MelteZoStore store, FuelCardProvider fuelCardProvider, ICatalog catalog)
        {
            CallResult result = CallResult.Error;
            DisplayFuelCardBalance displayBalance = null;

            // For a Customer Utilizer, fetch the favorite fuel card balance
            if (store.State?.ProfileState?.CurrentUtilizer is Customer customer)
            {
                (result, var cardBalance) = await fuelCardProvider.GetFuelCardBalance(customer.Id, customer.CurrentCardId);
                if (result == CallResult.Success)
                {
                    displayBalance = cardBalance?.ToDisplayFuelCardBalance();
                    displayBalance?.ApplyLocalization(catalog);
                }
            }

            // Save the result (or, the lack of result) to the store, no matter
            store.Commit("SetFavoriteFuelCardBalance", displayBalance);

            return result;
        }
    }
}
