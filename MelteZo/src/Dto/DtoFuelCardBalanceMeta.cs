/*
 * Meta block of the balance response. It keeps a status string and messages as plain objects, so
 * no message fields are typed.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MelteZo.Dto
{
    public readonly struct DtoFuelCardBalanceMeta
    {
        [JsonConstructor]
        public DtoFuelCardBalanceMeta(List<object> messages, string status)
        {
            this.messages = messages;
            this.status = status;
        }

        public List<object> messages { get; }

        public string status { get; }
    }
}
