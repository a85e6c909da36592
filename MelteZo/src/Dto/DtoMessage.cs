/*
 * One meta message with code, text and level strings. It is the typed counterpart of the plain
 * objects other meta blocks keep.
 */
using Newtonsoft.Json;

namespace MelteZo.Dto
{
    public readonly struct DtoMessage
    {
        [JsonConstructor]
        public DtoMessage(string code, string text, string level)
        {
            this.code = code;
            this.text = text;
            this.level = level;
        }

        public string code { get; }

        public string text { get; }

        public string level { get; }
    }
}
