/*
 * Balance snapshot for one card. The three amounts are decimals, so figures keep exact digits.
 * card_ref and update_date stay strings as received.
 */
using Newtonsoft.Json;

namespace MelteZo.Dto
{
    public readonly struct DtoFuelCardBalance
    {
        [JsonConstructor]
        public DtoFuelCardBalance(string card_ref,
                          decimal available_amount,
                          decimal consumed_amount,
                          decimal monthly_limit,
                          string update_date)
        {
            this.card_ref = card_ref;
            this.available_amount = available_amount;
            this.consumed_amount = consumed_amount;
            this.monthly_limit = monthly_limit;
            this.update_date = update_date;
        }

        /// <summary>
        /// Here card_ref is a string, while DtoFuelCard holds card_ref as an int, so comparing the
        /// two needs a conversion.
        /// </summary>
        public string card_ref { get; }

        public decimal available_amount { get; }

        public decimal consumed_amount { get; }

        public decimal monthly_limit { get; }

        public string update_date { get; }
    }
}
