/*
 * Represents one fuel card transaction for display. Raw values are stored as notifying properties,
 * and read-only strings for location, fuel type, amount, unit price and date are recomputed on
 * every read. Numbers are formatted with the current culture, and ApplyLocalization changes
 * nothing.
 */
using System;
using System.Globalization;
using MelteZo.Model.Core;
using MelteZo.Ux;
using NGettext;
using PropertyChanged;

namespace MelteZo.Model
{
    [AddINotifyPropertyChangedInterface]
    public class DisplayFuelCardTransaction : TransactionElement, LocalizableElement
    {
        #region Reactive Fields
        public string StationName { get; set; }
        
        public string Brand { get; set; }

        public string FuelType { get; set; }

        public decimal UnitPriceIncVat { get; set; }

        public DateTime TransactionDate { get; set; }

        public decimal AmountIncVat { get; set; }

        public string City { get; set; }

        public string SiteLocation { get; set; }

        public bool IsHybrid { get; set; }

        #endregion //Reactive Fields
        
        #region Computed Properties
        public string FormattedSiteLocation => $"{this.SiteLocation}, {this.City}";

        /// <summary>
        /// A null FuelType yields null here instead of throwing.
        /// </summary>
        public string FormattedFuelType => this.FuelType?.ToUpper();

        public string FormattedAmountIncVat => $"{this.AmountIncVat.ToString("0.00", CultureInfo.CurrentCulture)} €";

        public string FormattedUnitPriceIncVat
        {
            get
            {
                // The first matching arm wins. A type starting with EV_FIXED, in any case, is
                // priced per session. Other types starting with uppercase "EV", such as "EV_AC",
                // are priced per kWh. Null and every other value are priced per litre.
                var priceUnit = this.FuelType switch
                {
                    not null when this.FuelType.StartsWith("EV_FIXED", StringComparison.OrdinalIgnoreCase) => "€/sessione",
                    not null when this.FuelType.StartsWith("EV") => "€/kWh",
                    _ => "€/l"
                };
                // The unit price keeps three decimals, so 1.8 shows as "1.800 €/l" in a culture
                // that uses a dot.
                return $"{this.UnitPriceIncVat.ToString("0.000", CultureInfo.CurrentCulture)} {priceUnit}";
            }
        }
        
        /// <summary>
        /// The month abbreviation comes from the current culture, and the whole string is then
        /// lowercased.
        /// </summary>
        public string FormattedTransactionDate => this.TransactionDate.ToString("dd MMM yyyy - HH:mm").ToLower();
        #endregion

        #region LocalizableElement
        public void ApplyLocalization(ICatalog catalog)
        {
            
        }
        #endregion //LocalizableElement

    }
}
