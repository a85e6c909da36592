/*
 * Builds display text for one charging price tier and keeps a bound view informed through change
 * notifications. ApplyLocalization loads four format patterns from the catalog and then calls
 * FillValidityDescription, which turns ParkingPriceValidity into a readable string of day range,
 * hour range and start delay. Each setter returns early when the value is unchanged, and otherwise
 * raises PropertyChanged for itself and for every computed property that reads it.
 * ParkingPriceValidity must be assigned before ApplyLocalization runs, because the description is
 * only rebuilt there and not when the validity or a pattern changes.
 */
using System.ComponentModel;
using System.Globalization;
using MelteZo.Extension;
using MelteZo.Model.Core;
using NGettext;

namespace MelteZo.Model
{
    public class DisplayChargingPrice : LocalizableElement, INotifyPropertyChanged
    {
        /// <summary>
        /// The four patterns are set before FillValidityDescription runs because that method reads
        /// them. A null pattern makes it skip the matching part, or the whole entry in the case of
        /// the hour pattern.
        /// </summary>
        public void ApplyLocalization(ICatalog catalog)
        {
            // The pattern takes the start day name as {0} and the end day name as {1}. Its leading
            // space separates it from the preceding text.
            FromDayToDayPattern = catalog.GetString(" da {0} a {1}");
            FromHourToHourPattern = catalog.GetString(" {0}-{1}");

            StartValidityPattern = catalog.GetString("Dopo {0} minuti da fine ricarica");
            TimeBoundStartValidityPattern = catalog.GetString("Dopo {0} minuti da inizio ricarica");

            FillValidityDescription();
        }

        /// <summary>
        /// Each entry in OptimalValidity is appended to ParkingPriceValidityDescription, which is
        /// never cleared, so every run adds to whatever text is already there.
        /// </summary>
        private void FillValidityDescription()
        {
            // A null validity or a null OptimalValidity leaves the description untouched.
            if (ParkingPriceValidity?.OptimalValidity == null)
            {
                return;
            }

            foreach (var validityAggregate in ParkingPriceValidity.OptimalValidity)
            {
                // An entry with either day bound missing adds nothing, because both day names need
                // a value.
                if (validityAggregate.StartDay == null || validityAggregate.EndDay == null)
                {
                    continue;
                }

                string dayDescription = string.Empty;

                // A length of 1 gives a single abbreviated day name from the current culture. A
                // length of 7 is a full week, so neither branch runs and the day text stays empty.
                // Any other length gives a range, for example " da Mon a Wed" in an English
                // culture.
                if (validityAggregate.Length == 1)
                {
                    dayDescription = DateTimeFormatInfo.CurrentInfo
                        .GetAbbreviatedDayName(validityAggregate.StartDay!.Value);
                }
                else if (validityAggregate.Length != 7)
                {
                    var startDayName = DateTimeFormatInfo.CurrentInfo
                        .GetAbbreviatedDayName(validityAggregate.StartDay.Value);
                    var endDayName = DateTimeFormatInfo.CurrentInfo
                        .GetAbbreviatedDayName(validityAggregate.EndDay!.Value);

                    if (FromDayToDayPattern != null)
                    {
                        dayDescription = string.Format(FromDayToDayPattern, startDayName, endDayName);
                    }
                }

                // The start and end times come from ParkingPriceValidity itself, not from the
                // entry, so every entry gets the same hour range. Today's UTC midnight plus the
                // minutes is used: 480 minutes gives 08:00 UTC, which UtcToLocal shifts before
                // formatting it as 24-hour HH:mm.
                var start = DateTime.UtcNow.Date
                    .AddMinutes(ParkingPriceValidity.StartTimeInMinutes)
                    .UtcToLocal()
                    .ToString("HH:mm");

                var end = DateTime.UtcNow.Date
                    .AddMinutes(ParkingPriceValidity.EndTimeInMinutes)
                    .UtcToLocal()
                    .ToString("HH:mm");

                // Without the hour pattern the whole entry is dropped, including its day text, and
                // nothing is appended.
                if (FromHourToHourPattern == null)
                {
                    continue;
                }

                var timeDescription = string.Format(FromHourToHourPattern, start, end);

                var startValidityDescription = string.Empty;

                // A delay of zero or less adds no start text. A positive delay picks the
                // session-end pattern, or the session-start pattern when IsTimeBoundPrice is true,
                // with the minutes as {0}.
                if (ParkingPriceValidity.TimeAfterSessionStartInMinutes > 0)
                {
                    if (!ParkingPriceValidity.IsTimeBoundPrice)
                    {
                        if (StartValidityPattern != null)
                        {
                            startValidityDescription = string.Format(
                                StartValidityPattern, ParkingPriceValidity.TimeAfterSessionStartInMinutes);
                        }
                    }
                    else if (TimeBoundStartValidityPattern != null)
                    {
                        startValidityDescription = string.Format(TimeBoundStartValidityPattern,
                            ParkingPriceValidity.TimeAfterSessionStartInMinutes);
                    }
                }

                // A null earlier description interpolates as empty, so the first append starts
                // with a space. For example: no delay, day " da Mon a Wed" and time " 08:00-18:00"
                // give " " followed by " da Mon a Wed 08:00-18:00".
                ParkingPriceValidityDescription =
                    $"{ParkingPriceValidityDescription} {startValidityDescription}{dayDescription}{timeDescription}";
            }
        }

        #region Public properties

        private string chargingType;

        public string ChargingType
        {
            get => chargingType;
            set
            {
                if (string.Equals(chargingType, value, StringComparison.Ordinal))
                {
                    return;
                }

                chargingType = value;

                RaisePropertyChanged(nameof(ChargingType));
            }
        }

        private decimal price;

        public decimal Price 
        {
            get => price;
            set
            {
                if (decimal.Equals(price, value))
                {
                    return;
                }

                price = value;

                // FormattedPriceN3 is computed from Price, so bound views need this notification
                // to refresh it.
                RaisePropertyChanged(nameof(FormattedPriceN3));
                RaisePropertyChanged(nameof(Price));
            }
        }

        private decimal? parkingPrice;

        public decimal? ParkingPrice 
        {
            get => parkingPrice;
            set
            {
                if (Nullable.Equals(parkingPrice, value))
                {
                    return;
                }

                parkingPrice = value;

                RaisePropertyChanged(nameof(ParkingPrice));
            }
        }

        private string currencySymbol;

        public string CurrencySymbol 
        {
            get => currencySymbol;
            set
            {
                if (string.Equals(currencySymbol, value, StringComparison.Ordinal))
                {
                    return;
                }

                currencySymbol = value;

                // Both per-unit labels concatenate CurrencySymbol, so they are notified along with
                // it.
                RaisePropertyChanged(nameof(EnergyCurrencyPerUnit));
                RaisePropertyChanged(nameof(ParkingCurrencyPerUnit));
                RaisePropertyChanged(nameof(CurrencySymbol));
            }
        }

        private PriceComponentValidity parkingPriceValidity;

        public PriceComponentValidity ParkingPriceValidity 
        {
            get => parkingPriceValidity;
            set
            {
                if (Equals(parkingPriceValidity, value))
                {
                    return;
                }

                parkingPriceValidity = value;

                // This notification does not rebuild the description. The text changes only on the
                // next ApplyLocalization call.
                RaisePropertyChanged(nameof(ParkingPriceValidityDescription));
                RaisePropertyChanged(nameof(ParkingPriceValidity));
            }
        }

        private string fromDayToDayPattern;

        public string FromDayToDayPattern 
        {
            get => fromDayToDayPattern;
            set
            {
                if (string.Equals(fromDayToDayPattern, value, StringComparison.Ordinal))
                {
                    return;
                }

                fromDayToDayPattern = value;

                // Each pattern setter announces a description change, but the stored text stays as
                // it was until FillValidityDescription runs again.
                RaisePropertyChanged(nameof(ParkingPriceValidityDescription));
                RaisePropertyChanged(nameof(FromDayToDayPattern));
            }
        }

        private string fromHourToHourPattern;

        public string FromHourToHourPattern 
        {
            get => fromHourToHourPattern;
            set
            {
                if (string.Equals(fromHourToHourPattern, value, StringComparison.Ordinal))
                {
                    return;
                }

                fromHourToHourPattern = value;

                RaisePropertyChanged(nameof(ParkingPriceValidityDescription));
                RaisePropertyChanged(nameof(FromHourToHourPattern));
            }
        }

        private string startValidityPattern;

        public string StartValidityPattern 
        {
            get => startValidityPattern;
            set
            {
                if (string.Equals(startValidityPattern, value, StringComparison.Ordinal))
                {
                    return;
                }

                startValidityPattern = value;

                RaisePropertyChanged(nameof(ParkingPriceValidityDescription));
                RaisePropertyChanged(nameof(StartValidityPattern));
            }
        }

        private string timeBoundStartValidityPattern;

        public string TimeBoundStartValidityPattern 
        {
            get => timeBoundStartValidityPattern;
            set
            {
                if (string.Equals(timeBoundStartValidityPattern, value, StringComparison.Ordinal))
                {
                    return;
                }

                timeBoundStartValidityPattern = value;

                RaisePropertyChanged(nameof(ParkingPriceValidityDescription));
                RaisePropertyChanged(nameof(TimeBoundStartValidityPattern));
            }
        }

        private string parkingPriceValidityDescription;

        /// <summary>
        /// The text is built by appending in FillValidityDescription. It can also be set directly,
        /// which replaces what was accumulated.
        /// </summary>
        public string ParkingPriceValidityDescription 
        {
            get => parkingPriceValidityDescription;
            set
            {
                if (string.Equals(parkingPriceValidityDescription, value, StringComparison.Ordinal))
                {
                    return;
                }

                parkingPriceValidityDescription = value;

                RaisePropertyChanged(nameof(ParkingPriceValidityDescription));
            }
        }

        private decimal? fixedPrice;

        public decimal? FixedPrice
        {
            get => fixedPrice;
            set
            {
                if (Nullable.Equals(fixedPrice, value))
                {
                    return;
                }

                fixedPrice = value;

                RaisePropertyChanged(nameof(FixedPrice));
            }
        }
        #endregion

        /// <summary>
        /// Uses the current culture's N3 format, three decimals with group separators: 1234.5
        /// becomes "1,234.500" in an English culture.
        /// </summary>
        public string FormattedPriceN3 => Price.ToString("N3");

        /// <summary>
        /// A null CurrencySymbol concatenates as empty, which gives "/kWh".
        /// </summary>
        public string EnergyCurrencyPerUnit => CurrencySymbol + "/kWh";

        public string ParkingCurrencyPerUnit => CurrencySymbol + "/m";

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null-conditional call means raising with no subscribers does nothing.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
