/*
 * Top level of a charging prices response: the meta block plus a list of per-connector price
 * entries, both filled through setters.
 */
using Newtonsoft.Json;

namespace MelteZo.Dto
{
    public class DtoChargingPricesRoot
    {
        [JsonConstructor]
        public DtoChargingPricesRoot()
        {
        }

        public DtoChargingPricesMeta meta { get; set; }

        public List<DtoChargingPrices> data { get; set; }
    }
}
