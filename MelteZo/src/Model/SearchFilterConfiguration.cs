/*
 * Holds the criteria of one search and reports changes to them through PropertyChanged. The
 * criteria are a search type, sets of fuel type, brand, charging type and connector ids, a radius
 * id, a fuel ordering id and an EV flag. Each setter returns early when the new value compares
 * equal to the stored one; otherwise it stores the value and raises PropertyChanged with its own
 * property name through OnPropertyChanged. IsSemanticallyEquals compares two instances by content
 * rather than by reference, treating the id collections as unordered.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using PropertyChanged;

namespace MelteZo.Model
{
    public class SearchFilterConfiguration : INotifyPropertyChanged
    {
        private SearchType searchType;
        private IEnumerable<string> fuelTypeIds;
        /// <summary>
        /// Brands are kept as an array, unlike the other id sets, so the comparison below uses
        /// Length instead of Count().
        /// </summary>
        private string[] fuelBrandIds;
        private IEnumerable<string> chargingTypeIds;
        private IEnumerable<string> connectorTypeIds;
        private string searchRadiusId;
        private string fuelTypeOrderId;
        private bool isEvSearch;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns true only when all eight parts match. Strings compare with ordinal ==, and each
        /// id collection compares by count plus containment. A null filterConfiguration throws
        /// NullReferenceException at the first field access.
        /// </summary>
        public bool IsSemanticallyEquals(SearchFilterConfiguration filterConfiguration)
        {
            var areSameType = searchType == filterConfiguration.searchType;

            // Both null counts as equal, and exactly one null counts as unequal. The first clause
            // guarantees the other side is non-null when the count branch runs. Order and
            // multiplicity are not compared: {a, a, b} and {a, b, b} both have three items, and
            // every item of the first is in the second, so they match. Count() and Contains may
            // enumerate a lazy sequence again on each call.
            var areSameFuelTypes = (fuelTypeIds == null) == (filterConfiguration.FuelTypeIds == null)
                                   && (fuelTypeIds == null
                                       ? filterConfiguration.fuelTypeIds == null
                                       : fuelTypeIds.Count() == filterConfiguration.fuelTypeIds.Count() &&
                                         fuelTypeIds.All(item => filterConfiguration.fuelTypeIds.Contains(item)));

            // Same rule for the brand array, using Length.
            var areSameFuelBrands = (fuelBrandIds == null) == (filterConfiguration.FuelBrandIds == null)
                                    && (fuelBrandIds == null
                                        ? filterConfiguration.FuelBrandIds == null
                                        : fuelBrandIds.Length == filterConfiguration.FuelBrandIds.Length &&
                                          fuelBrandIds.All(item =>
                                              filterConfiguration.FuelBrandIds.Contains(item)));

            var areSameChargingTypes = (chargingTypeIds == null) == (filterConfiguration.ChargingTypeIds == null)
                                       && (chargingTypeIds == null
                                           ? filterConfiguration.ChargingTypeIds == null
                                           : chargingTypeIds.Count() == filterConfiguration.ChargingTypeIds.Count() &&
                                             chargingTypeIds.All(item =>
                                                 filterConfiguration.chargingTypeIds.Contains(item)));

            var areSameConnectorTypes = (connectorTypeIds == null) == (filterConfiguration.ConnectorTypeIds == null)
                                        && (connectorTypeIds == null
                                            ? filterConfiguration.ConnectorTypeIds == null
                                            : connectorTypeIds.Count() ==
                                              filterConfiguration.ConnectorTypeIds.Count() &&
                                              connectorTypeIds.All(item =>
                                                  filterConfiguration.connectorTypeIds.Contains(item)));
            // String == is ordinal and case-sensitive, and two nulls are equal.
            var areSameSearchRadiusIds = searchRadiusId == filterConfiguration.searchRadiusId;
            var areSameFuelTypeOrder = fuelTypeOrderId == filterConfiguration.fuelTypeOrderId;
            // Combined with && so any single differing part makes the configurations unequal.
            var areSameIsEvSearch = isEvSearch == filterConfiguration.isEvSearch;
            
            return areSameType && areSameFuelTypes && areSameFuelBrands && areSameChargingTypes
                   && areSameConnectorTypes && areSameSearchRadiusIds && areSameFuelTypeOrder && areSameIsEvSearch;
        }

        /// <summary>
        /// DoNotNotify stops the PropertyChanged weaver from adding its own notification here; the
        /// setter raises the event itself.
        /// </summary>
        [DoNotNotify]
        public SearchType SearchType
        {
            get => searchType;
            set
            {
                if (searchType == value) return;
                searchType = value;
                OnPropertyChanged();
            }
        }

        [DoNotNotify]
        public IEnumerable<string> FuelTypeIds
        {
            get => fuelTypeIds;
            set
            {
                // Object.Equals defers to the sequence's own Equals, which for arrays and
                // List<string> is reference equality. So assigning a new collection with the same
                // contents still notifies, while editing the current collection in place raises
                // nothing.
                if (Equals(fuelTypeIds, value)) return;
                fuelTypeIds = value;
                OnPropertyChanged();
            }
        }

        [DoNotNotify]
        public string[] FuelBrandIds
        {
            get => fuelBrandIds;
            set
            {
                // Same reference check: a new array holding identical brands still raises the
                // event.
                if (Equals(fuelBrandIds, value)) return;
                fuelBrandIds = value;
                OnPropertyChanged();
            }
        }

        [DoNotNotify]
        public IEnumerable<string> ChargingTypeIds
        {
            get => chargingTypeIds;
            set
            {
                if (Equals(chargingTypeIds, value)) return;
                chargingTypeIds = value;
                OnPropertyChanged();
            }
        }

        [DoNotNotify]
        public IEnumerable<string> ConnectorTypeIds
        {
            get => connectorTypeIds;
            set
            {
                if (Equals(connectorTypeIds, value)) return;
                connectorTypeIds = value;
                OnPropertyChanged();
            }
        }

        public string SearchRadiusId
        {
            get => searchRadiusId;
            set
            {
                // Ordinal comparison treats a case-only change, such as "10km" to "10KM", as a
                // change.
                if (string.Equals(searchRadiusId, value, StringComparison.Ordinal)) return;
                searchRadiusId = value;
                OnPropertyChanged();
            }
        }

        public string FuelTypeOrderId
        {
            get => fuelTypeOrderId;
            set
            {
                if (string.Equals(fuelTypeOrderId, value, StringComparison.Ordinal)) return;
                fuelTypeOrderId = value;
                OnPropertyChanged();
            }
        }

        public bool IsEvSearch
        {
            get => isEvSearch;
            set
            {
                if (isEvSearch == value) return;
                isEvSearch = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// CallerMemberName fills propertyName with the calling setter's name; with no subscribers
        /// nothing is raised.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
