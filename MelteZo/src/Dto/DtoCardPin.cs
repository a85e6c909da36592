/*
 * Pairs a meta block with a data block that holds a pin string, both set once through the JSON
 * constructor.
 */
using Newtonsoft.Json;

namespace MelteZo.Dto
{
    public readonly struct DtoCardPin
    {
        [JsonConstructor]
        public DtoCardPin(DtoCardPinMeta meta, DtoCardPinData data)
        {
            this.meta = meta;
            this.data = data;
        }

        public DtoCardPinMeta meta { get; }

        public DtoCardPinData data { get; }
    }
}
