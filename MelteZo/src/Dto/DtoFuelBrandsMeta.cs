/*
 * Meta block of the fuel brands response. It keeps a status string and messages as plain objects,
 * so no message fields are typed.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MelteZo.Dto
{
    public readonly struct DtoFuelBrandsMeta
    {
        [JsonConstructor]
        public DtoFuelBrandsMeta(List<object> messages, string status)
        {
            this.messages = messages;
            this.status = status;
        }

        public List<object> messages { get; }

        public string status { get; }

    }
}
