/*
 * Response for card transactions: a meta block and a list of transaction records. All three types
 * are classes with get-only properties filled through their JSON constructors, so nothing changes
 * after deserialization.
 */
using Newtonsoft.Json;

namespace MelteZo.Dto
{
    /// <summary>
    /// Same status and messages shape as the other meta blocks, but as a class a missing meta key
    /// leaves the envelope's meta null rather than a default struct.
    /// </summary>
    public class DtoFuelCardTransactionsMeta
    {
        [JsonConstructor]
        public DtoFuelCardTransactionsMeta(List<object> messages, string status)
        {
            this.messages = messages;
            this.status = status;
        }

        public List<object> messages { get; }

        public string status { get; }
    }

    /// <summary>
    /// One transaction. Amount, quantity and unit price are decimals so JSON figures keep exact
    /// digits, and transaction_date must parse as a date or deserialization fails.
    /// </summary>
    public class DtoFuelCardTransaction
    {
        [JsonConstructor]
        public DtoFuelCardTransaction(string product_description,
                              string city,
                              string station_name,
                              string brand,
                              decimal amount_inc_vat,
                              decimal quantity,
                              decimal unit_price_inc_vat,
                              string transaction_ref,
                              string site_location,
                              DateTime transaction_date,
                              int option_EV)
        {
            this.product_description = product_description;
            this.city = city;
            this.station_name = station_name;
            this.brand = brand;
            this.amount_inc_vat = amount_inc_vat;
            this.quantity = quantity;
            this.unit_price_inc_vat = unit_price_inc_vat;
            this.transaction_ref = transaction_ref;
            this.site_location = site_location;
            this.transaction_date = transaction_date;
            // The parameter option_EV differs from the property Option_EV only in letter case, so
            // the assignment needs no this prefix.
            Option_EV = option_EV;
        }

        public string product_description { get; }

        public string city { get; }

        public string station_name { get; }

        public string brand { get; }

        public decimal amount_inc_vat { get; }

        public decimal quantity { get; }

        public decimal unit_price_inc_vat { get; }

        public string transaction_ref { get; }

        public string site_location { get; }

        public DateTime transaction_date { get; }

        public int Option_EV { get; }
    }

    /// <summary>
    /// Top-level envelope. If the JSON carries no data key, data is null rather than an empty list.
    /// </summary>
    public class DtoFuelCardTransactions
    {
        [JsonConstructor]
        public DtoFuelCardTransactions(DtoFuelCardTransactionsMeta meta, List<DtoFuelCardTransaction> data)
        {
            this.meta = meta;
            this.data = data;
        }

        public DtoFuelCardTransactionsMeta meta { get; }

        public List<DtoFuelCardTransaction> data { get; }
    }
}
