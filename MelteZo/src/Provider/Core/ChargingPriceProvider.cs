/*
 * Declares an asynchronous, cancellable lookup of charging prices for one charging station,
 * returning a call result paired with the sequence of prices.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MelteZo.Core.Model;
using MelteZo.Model;

namespace MelteZo.Provider.Core
{
    public interface ChargingPriceProvider
    {
        public Task<(CallResult result, IEnumerable<ChargingPrice> prices)> GetChargingPrices(DisplayChargingStation chargingStation, CancellationToken cancellationToken);
    }
}
