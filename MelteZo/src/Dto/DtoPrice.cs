/*
 * A price excluding and including VAT, held as decimals and filled through setters.
 */
using Newtonsoft.Json;

namespace MelteZo.Dto
{
    public class DtoPrice
    {
        [JsonConstructor]
        public DtoPrice()
        {
        }

        public decimal excl_vat { get; set; }

        public decimal incl_vat { get; set; }
    }
}
