/*
 * Error response that carries only a meta block with typed messages and a status.
 */
using Newtonsoft.Json;

namespace MelteZo.Dto
{
    public readonly struct DtoErrorResult
    {
        [JsonConstructor]
        public DtoErrorResult(DtoMeta meta)
        {
            this.meta = meta;
        }

        public DtoMeta meta { get; }
    }
}
