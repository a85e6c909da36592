/*
 * One price component: dimension and currency strings, the price with and without VAT, and the
 * validity rules attached to it.
 */
using Newtonsoft.Json;

namespace MelteZo.Dto
{
    public class DtoPriceComponent
    {
        [JsonConstructor]
        public DtoPriceComponent()
        {
        }

        public string price_dimension { get; set; }

        public string currency { get; set; }

        public DtoPrice price { get; set; }

        public DtoPriceComponentValidity validity { get; set; }
    }
}
