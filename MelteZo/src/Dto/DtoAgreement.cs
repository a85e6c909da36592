/*
 * Immutable agreement record built from JSON. Newtonsoft matches each JSON key to a constructor
 * parameter by name, and the values cannot change after construction.
 */
using Newtonsoft.Json;

namespace MelteZo.Dto
{
    public readonly struct DtoAgreement
    {
        [JsonConstructor]
        public DtoAgreement(int id, string description, bool @required, int orderId)
        {
            this.id = id;
            this.description = description;
            // The @ lets the word required serve as an identifier, so the JSON key it maps to is
            // plain required.
            this.@required = @required;
            this.orderId = orderId;
        }

        public int id { get; }

        public string description { get; }

        public bool @required { get; }

        public int orderId { get; }
    }
}
