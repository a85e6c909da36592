/*
 * Groups the standard, fast and ultra-fast price tiers for display, together with their uppercased
 * localized tier names. ApplyLocalization sets the three names first and then passes the same
 * catalog to every tier that is not null, so each tier builds its own validity text. A tier
 * assigned after that call is not localized by its setter and needs another ApplyLocalization.
 * IsNull reports whether no tier is present at all.
 */
using System.ComponentModel;
using MelteZo.Model.Core;
using NGettext;

namespace MelteZo.Model
{
    public class DisplayChargingPrices : LocalizableElement, INotifyPropertyChanged
    {
        public void ApplyLocalization(ICatalog catalog)
        {
            // ToUpper uses the current culture, so the casing of each name follows the active
            // locale.
            LocalizedStandardChargingName = catalog.GetString("Standard").ToUpper();
            LocalizedFastChargingName = catalog.GetString("Rapida").ToUpper();
            LocalizedUltraFastChargingName = catalog.GetString("Ultra Rapida").ToUpper();

            // Tiers that are null are skipped. Each present tier rebuilds its validity description
            // from its own ParkingPriceValidity.
            StandardChargingPrice?.ApplyLocalization(catalog);
            FastChargingPrice?.ApplyLocalization(catalog);
            UltraFastChargingPrice?.ApplyLocalization(catalog);
        }

        /// <summary>
        /// Returns true only when all three tiers are null. A single present tier makes it false.
        /// </summary>
        public bool IsNull()
        {
            return StandardChargingPrice is null && FastChargingPrice is null && UltraFastChargingPrice is null;
        }

        #region Public properties

        private DisplayChargingPrice standardChargingPrice;

        public DisplayChargingPrice StandardChargingPrice 
        {
            get => standardChargingPrice;
            set
            {
                // The comparison goes through object.Equals, so reassigning the same instance
                // raises no notification. Changes inside a tier are reported by that tier's own
                // PropertyChanged and not here.
                if (Equals(standardChargingPrice, value))
                {
                    return;
                }

                standardChargingPrice = value;

                RaisePropertyChanged(nameof(StandardChargingPrice));
            }
        }

        private DisplayChargingPrice fastChargingPrice;

        public DisplayChargingPrice FastChargingPrice 
        {
            get => fastChargingPrice;
            set
            {
                if (Equals(fastChargingPrice, value))
                {
                    return;
                }

                fastChargingPrice = value;

                RaisePropertyChanged(nameof(FastChargingPrice));
            }
        }

        private DisplayChargingPrice ultraFastChargingPrice;

        public DisplayChargingPrice UltraFastChargingPrice 
        {
            get => ultraFastChargingPrice;
            set
            {
                if (Equals(ultraFastChargingPrice, value))
                {
                    return;
                }

                ultraFastChargingPrice = value;

                RaisePropertyChanged(nameof(UltraFastChargingPrice));
            }
        }

        private string localizedStandardChargingName;

        /// <summary>
        /// Filled by ApplyLocalization in uppercase. A value set directly keeps the casing it was
        /// given.
        /// </summary>
        public string LocalizedStandardChargingName 
        {
            get => localizedStandardChargingName;
            set
            {
                if (string.Equals(localizedStandardChargingName, value, StringComparison.Ordinal))
                {
                    return;
                }

                localizedStandardChargingName = value;

                RaisePropertyChanged(nameof(LocalizedStandardChargingName));
            }
        }

        private string localizedFastChargingName;

        public string LocalizedFastChargingName 
        {
            get => localizedFastChargingName;
            set
            {
                if (string.Equals(localizedFastChargingName, value, StringComparison.Ordinal))
                {
                    return;
                }

                localizedFastChargingName = value;

                RaisePropertyChanged(nameof(LocalizedFastChargingName));
            }
        }

        private string localizedUltraFastChargingName;

        public string LocalizedUltraFastChargingName 
        {
            get => localizedUltraFastChargingName;
            set
            {
                if (string.Equals(localizedUltraFastChargingName, value, StringComparison.Ordinal))
                {
                    return;
                }

                localizedUltraFastChargingName = value;

                RaisePropertyChanged(nameof(LocalizedUltraFastChargingName));
            }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null-conditional invoke means notifying with no subscribers does nothing.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
