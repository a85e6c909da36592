/*
 * Fuel card operations for a customer. Each returns a CallResult, and some return nullable data as
 * well.
 */
using MelteZo.Model;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace MelteZo.Provider.Core;

public interface FuelCardProvider
{
    Task<(CallResult, IEnumerable<FuelCard>)> GetFuelCards(string customerId);
    Task<(CallResult, FuelCardBalance?)> GetFuelCardBalance(string customerId, string fuelCardId);
    /// <summary>
    /// This is paged by page number, with numberOfTransactions items per page.
    /// </summary>
    Task<(CallResult, IEnumerable<FuelCardTransaction>)> GetFuelCardTransactions(string customerId, string fuelCardId, int page, int numberOfTransactions);
    Task<CallResult> SaveFuelCard(string customerId, string pan);
    Task<CallResult> DeleteFuelCard(string customerId, string cardId);
    /// <summary>
    /// The PIN is nullable and absent when the call fails.
    /// </summary>
    Task<(CallResult, string?)> GetCardPin(string customerId, string fuelCardId);
}
