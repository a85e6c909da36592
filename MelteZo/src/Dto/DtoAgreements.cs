/*
 * Envelope for a list of agreements: a meta block with status and messages next to the data list,
 * both set once by the JSON constructor.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MelteZo.Dto
{
    public readonly struct DtoAgreements
    {
        [JsonConstructor]
        public DtoAgreements(DtoAgreementsMeta meta, List<DtoAgreement> data)
        {
            this.meta = meta;
            this.data = data;
        }

        public DtoAgreementsMeta meta { get; }

        public List<DtoAgreement> data { get; }
    }
}
