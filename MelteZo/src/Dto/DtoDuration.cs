/*
 * A duration held as display text plus an integer value, exposed to DirectionsDuration through
 * read-only Text and Value.
 */
using Newtonsoft.Json;

namespace MelteZo.Dto
{
    public class DtoDuration : Model.Core.DirectionsDuration
    {
        [JsonConstructor]
        public DtoDuration()
        {
        }

        public required string text { get; set; }

        public int value { get; set; }

        public string Text => text;

        public int Value => value;
    }
}
