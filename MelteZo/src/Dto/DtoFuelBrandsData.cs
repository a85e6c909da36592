/*
 * Data block holding the list of brand strings, assigned once by the JSON constructor.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MelteZo.Dto
{
    public readonly struct DtoFuelBrandsData
    {
        [JsonConstructor]
        public DtoFuelBrandsData(List<string> brands)
        {
            this.brands = brands;
        }

        public List<string> brands { get; }
    }
}
