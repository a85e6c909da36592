/*
 * A distance held as display text plus an integer value, exposed to DirectionsDistance through
 * read-only Text and Value.
 */
using Newtonsoft.Json;

namespace MelteZo.Dto
{
    public class DtoDistance : Model.Core.DirectionsDistance
    {
        [JsonConstructor]
        public DtoDistance()
        {
        }

        public required string text { get; set; }

        public int value { get; set; }

        public string Text => text;

        public int Value => value;
    }
}
