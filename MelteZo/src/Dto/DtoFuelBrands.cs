/*
 * Fuel brands response: a meta block and a data block whose brands list holds each name as a
 * string.
 */
using Newtonsoft.Json;

namespace MelteZo.Dto
{
    public readonly struct DtoFuelBrands
    {
        [JsonConstructor]
        public DtoFuelBrands(DtoFuelBrandsMeta meta, DtoFuelBrandsData data)
        {
            this.meta = meta;
            this.data = data;
        }

        public DtoFuelBrandsMeta meta { get; }

        public DtoFuelBrandsData data { get; }
    }
}
