/*
 * A connector string with its list of price components. Newtonsoft runs the empty constructor,
 * then fills each property through its setter.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MelteZo.Dto
{
    public class DtoChargingPrices
    {
        [JsonConstructor]
        public DtoChargingPrices()
        {
        }

        public string connector { get; set; }

        public List<DtoPriceComponent> price_components { get; set; }
    }
}
