/*
 * Meta block whose messages are typed as DtoMessage, unlike the List<object> used in the other
 * meta blocks.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MelteZo.Dto
{
    public readonly struct DtoMeta
    {
        [JsonConstructor]
        public DtoMeta(List<DtoMessage> messages, string status)
        {
            this.messages = messages;
            this.status = status;
        }

        public List<DtoMessage> messages { get; }

        public string status { get; }
    }
}
