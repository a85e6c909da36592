/*
 * Body holding a single pan string, set once by the JSON constructor.
 */
using Newtonsoft.Json;

namespace MelteZo.Dto
{
    public readonly struct DtoFuelCardPan
    {
        [JsonConstructor]
        public DtoFuelCardPan(string pan)
        {
            this.pan = pan;
        }

        public string pan { get; }
    }
}
