/*
 * Data block carrying the pin as a string, which cannot change after deserialization.
 */
using Newtonsoft.Json;

namespace MelteZo.Dto
{
    public readonly struct DtoCardPinData
    {
        [JsonConstructor]
        public DtoCardPinData(string pin)
        {
            this.pin = pin;
        }

        public string pin { get; }
    }
}
