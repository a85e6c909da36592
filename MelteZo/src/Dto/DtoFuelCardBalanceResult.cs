/*
 * Envelope of a balance response: the meta block and a single balance record, each set once by the
 * JSON constructor.
 */
using Newtonsoft.Json;

namespace MelteZo.Dto
{
    public readonly struct DtoFuelCardBalanceResult
    {
        [JsonConstructor]
        public DtoFuelCardBalanceResult(DtoFuelCardBalanceMeta meta, DtoFuelCardBalance data)
        {
            this.meta = meta;
            this.data = data;
        }

        public DtoFuelCardBalanceMeta meta { get; }

        public DtoFuelCardBalance data { get; }
    }
}
