/*
 * Meta block of the agreements response. It keeps a status string and a list of messages held as
 * plain objects, so their fields are not typed here.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MelteZo.Dto
{
    public readonly struct DtoAgreementsMeta
    {
        [JsonConstructor]
        public DtoAgreementsMeta(List<object> messages, string status)
        {
            this.messages = messages;
            this.status = status;
        }

        public List<object> messages { get; }

        public string status { get; }
    }
}
