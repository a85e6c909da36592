/*
 * Immutable record of one fuel card. Newtonsoft pairs each JSON key with the constructor parameter
 * of the same name, so renaming a parameter stops that field from being read and leaves it at its
 * default.
 */
using Newtonsoft.Json;
using System;

namespace MelteZo.Dto
{
    public readonly struct DtoFuelCard
    {
        /// <summary>
        /// The parameter types set what the JSON must hold: card_ref and Option_EV must be whole
        /// numbers, and expiry_date must parse as a date or deserialization fails.
        /// </summary>
        [JsonConstructor]
        public DtoFuelCard(string status,
                           int card_ref,
                           DateTime expiry_date,
                           string card_number,
                           string embossed_line_1,
                           string embossed_line_2,
                           string embossed_line_3,
                           string embossed_line_4,
                           decimal consumed_amount,
                           decimal available_amount,
                           decimal monthly_limit,
                           int Option_EV)
        {
            this.status = status;
            this.card_ref = card_ref;
            this.expiry_date = expiry_date;
            this.card_number = card_number;
            // The embossed lines are assigned out of order, but each one still goes to its own
            // property, so the order has no effect.
            this.embossed_line_4 = embossed_line_4;
            this.embossed_line_1 = embossed_line_1;
            this.embossed_line_3 = embossed_line_3;
            this.embossed_line_2 = embossed_line_2;
            // Amounts are decimal, so JSON figures keep their exact decimal digits without binary
            // rounding.
            this.consumed_amount = consumed_amount;
            this.available_amount = available_amount;
            this.monthly_limit = monthly_limit;
            this.Option_EV = Option_EV;
        }

        public string status { get; }

        public int card_ref { get; }

        public DateTime expiry_date { get; }

        public string card_number { get; }

        public string embossed_line_4 { get; }

        public string embossed_line_1 { get; }

        public string embossed_line_3 { get; }

        public string embossed_line_2 { get; }

        public decimal consumed_amount { get; }

        public decimal available_amount { get; }

        public decimal monthly_limit { get; }

        public int Option_EV { get; }
    }
}
