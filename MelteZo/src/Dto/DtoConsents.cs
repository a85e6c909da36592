/*
 * Envelope for consents: a meta block and a list of DtoConsent items, both set once by the JSON
 * constructor.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MelteZo.Dto
{
    public readonly struct DtoConsents
    {
        [JsonConstructor]
        public DtoConsents(DtoConsentsMeta meta, List<DtoConsent> data)
        {
            this.meta = meta;
            this.data = data;
        }

        public DtoConsentsMeta meta { get; }

        public List<DtoConsent> data { get; }
    }
}
