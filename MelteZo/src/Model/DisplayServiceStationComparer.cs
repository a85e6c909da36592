/*
 * Orders display stations for either a near search or a cheap search, using the search type, fuel
 * type id and obsolete-price day count fixed at construction. A near search compares distances
 * alone. A cheap search compares each station's comparable price, which is computed with the
 * stored fuel type id and day count. When those prices are equal, it falls back to the distance
 * comparison. Any other search type throws ArgumentOutOfRangeException.
 */
using System;
using System.Collections.Generic;
using MelteZo.Extension;

namespace MelteZo.Model
{
    public class DisplayServiceStationComparer : IComparer<DisplayServiceStation>
    {
        private SearchType SearchType { get; }

        private string FuelTypeId { get; }

        private int ObsoletePricePastDays { get; }


        public DisplayServiceStationComparer(SearchType searchType, string fuelTypeId, int obsoletePricePastDays)
        {
            SearchType = searchType;
            FuelTypeId = fuelTypeId;
            ObsoletePricePastDays = obsoletePricePastDays;
        }

        /// <summary>
        /// Equal distances, and in the cheap search equal prices with equal distances, compare as 0;
        /// callers must not rely on ties staying in input order.
        /// </summary>
        public int Compare(DisplayServiceStation x, DisplayServiceStation y)
        {
            var comparison = 0;

            switch (SearchType)
            {
                case SearchType.Near:
                    comparison = CompareDistance(x, y);
                    break;
                case SearchType.Cheap:
                    // Both prices are computed on every cheap comparison, so a sort calls the
                    // price lookup about twice per comparison it makes.
                    decimal priceX = GetComparablePrice(x, FuelTypeId, ObsoletePricePastDays),
                            priceY = GetComparablePrice(y, FuelTypeId, ObsoletePricePastDays);

                    if (priceX == priceY)
                    {
                        comparison = CompareDistance(x, y);
                    }
                    else
                    {
                        // The lower price sorts first: prices 1.50 and 1.65 give -1, so x comes
                        // before y.
                        comparison = priceX < priceY ? -1 : 1;
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(SearchType));
            }

            return comparison;
        }

        private static int CompareDistance(DisplayServiceStation x, DisplayServiceStation y)
        {
            var distanceX = x?.Distance;
            var distanceY = y?.Distance;

            // A lifted decimal comparison with a null operand is false, so a missing distance
            // skips both of these branches.
            if (distanceX < distanceY)
            {
                return -1;
            }

            if (distanceY < distanceX)
            {
                return 1;
            }

            // This covers equal distances and two missing distances, which both give 0.
            if (distanceX.HasValue == distanceY.HasValue)
            {
                return 0;
            }

            // A station with a known distance sorts before one without: 2.0 against null gives -1.
            return distanceX.HasValue ? -1 : 1;
        }

        private static decimal GetComparablePrice(DisplayServiceStation displayServiceStation, string fuelTypeId, int obsoletePricePastDays)
        {
            // A null station fails the property pattern as well, so it takes the fuel price path
            // along with stations that are not in EV context.
            return displayServiceStation is not { IsInEvContext: true }
                    ? displayServiceStation.GetFuelComparablePrice(fuelTypeId, obsoletePricePastDays)
                    : displayServiceStation.GetEvComparablePrice(fuelTypeId, obsoletePricePastDays);
        }
    }
}
