using Newtonsoft.Json;
using System.Collections.Generic;

namespace MelteZo.Dto
{
    /// <summary>
    /// Metadata for the fuel cards response.
    /// </summary>
    public readonly struct DtoFuelCardsMeta
    {
        [JsonConstructor]
        public DtoFuelCardsMeta(List<object> messages, string status)
        {
            this.messages = messages;
            this.status = status;
        }

        public List<object> messages { get; }

        public string status { get; }
    }
}
