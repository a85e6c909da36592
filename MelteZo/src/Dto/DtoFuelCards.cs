using Newtonsoft.Json;
using System.Collections.Generic;

namespace MelteZo.Dto
{
    /// <summary>
    /// Fuel cards response holding metadata and the list of cards.
    /// </summary>
    public readonly struct DtoFuelCards
    {
        [JsonConstructor]
        public DtoFuelCards(DtoFuelCardsMeta meta, List<DtoFuelCard> data)
        {
            this.meta = meta;
            this.data = data;
        }

        public DtoFuelCardsMeta meta { get; }

        public List<DtoFuelCard> data { get; }
    }
}
