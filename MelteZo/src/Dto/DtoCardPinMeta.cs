/*
 * Status and untyped message list of the PIN response's meta block, each set once by the JSON
 * constructor.
 */
using Newtonsoft.Json;

namespace MelteZo.Dto
{
    public readonly struct DtoCardPinMeta
    {
        [JsonConstructor]
        public DtoCardPinMeta(List<object> messages, string status)
        {
            this.messages = messages;
            this.status = status;
        }

        public List<object> messages { get; }

        public string status { get; }
    }
}
