/*
 * Meta block of the consents response. It keeps a status string and messages as plain objects, so
 * no message fields are typed.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MelteZo.Dto
{
    public readonly struct DtoConsentsMeta
    {
        [JsonConstructor]
        public DtoConsentsMeta(List<object> messages, string status)
        {
            this.messages = messages;
            this.status = status;
        }

        public List<object> messages { get; }

        public string status { get; }
    }
}
