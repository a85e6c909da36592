using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using System;
using System.Collections.ObjectModel;
using MelteZo.Model;
using MelteZo.Push;
using MelteZo.Push.State;
using MelteZo.ViewModel;
using NGettext;

namespace MelteZo.Xform
{
    /// <summary>
    /// Static extension methods that turn model values (customers, fuel cards, prices, service
    /// stations, charging data, places, itineraries) into the Display objects used by the view
    /// layer. Methods that take an ICatalog use it to fetch translated strings or pass it to
    /// ApplyLocalization on the objects they build.
    /// </summary>
    public static class DisplayXformExtensions
    {
        /// <summary>
        /// Overload for a nullable Customer: when it has no value it returns null instead of
        /// throwing on Value. A plain Customer argument binds to the overload below, because that
        /// overload is an exact match.
        /// </summary>
        public static DisplayCustomer ToDisplayCustomer(this Customer? customer)
        {
            if (customer == null)
                return null;

            // Value is read only after the null check above, so it cannot throw
            // InvalidOperationException here.
            var customerValue = customer.Value;

            return new DisplayCustomer
            {
                Id = customerValue.Id,
                FirstName = customerValue.FirstName,
                LastName = customerValue.LastName,
                Email = customerValue.Email
            };
        }

        /// <summary>
        /// Copies the same four fields as the nullable overload, without a null check, since a
        /// non-nullable struct always has a value.
        /// </summary>
        public static DisplayCustomer ToDisplayCustomer(this Customer customer)
        {
            return new DisplayCustomer
            {
                Id = customer.Id,
                FirstName = customer.FirstName,
                LastName = customer.LastName,
                Email = customer.Email
            };
        }

        /// <summary>
        /// Fills ForgetfulCustomer with exactly the fields ToDisplayCustomer copies: Id, names and
        /// Email.
        /// </summary>
        public static ForgetfulCustomer ToForgetfulCustomer(this Customer customer)
        {
            return new ForgetfulCustomer
            {
                Id = customer.Id,
                FirstName = customer.FirstName,
                LastName = customer.LastName,
                Email = customer.Email
            };
        }

        /// <summary>
        /// One of a pair with ToNotificationPreference below; the five flags are copied one by one,
        /// so going to display and back returns the same values.
        /// </summary>
        public static DisplayNotificationPreferences ToDisplayNotificationPreference(this NotificationPreferences notificationPreferences)
        {
            return new DisplayNotificationPreferences
            {
                FuelPreference = notificationPreferences.FuelPreference,
                EvPreference = notificationPreferences.EvPreference,
                NorthPreference = notificationPreferences.NorthPreference,
                CenterPreference = notificationPreferences.CenterPreference,
                SouthPreference = notificationPreferences.SouthPreference
            };
        }

        public static NotificationPreferences ToNotificationPreference(this DisplayNotificationPreferences displayNotificationPreferences)
        {
            // The constructor is positional, so the argument order (fuel, EV, north, center,
            // south) must match its parameter order. Swapping two flags here would compile and
            // silently exchange preferences.
            return new NotificationPreferences(displayNotificationPreferences.FuelPreference, displayNotificationPreferences.EvPreference, displayNotificationPreferences.NorthPreference, displayNotificationPreferences.CenterPreference, displayNotificationPreferences.SouthPreference);
        }

        /// <summary>
        /// Copies every card field unchanged, including Status and AvailableAmount. No formatting
        /// is done here.
        /// </summary>
        public static DisplayFuelCard ToDisplayFuelCard(this FuelCard fuelCard)
        {
            return new DisplayFuelCard
            {
                Id = fuelCard.Id,
                BusinessName = fuelCard.BusinessName,
                CardNumber = fuelCard.CardNumber,
                LicensePlate = fuelCard.LicensePlate,
                ExpiryDate = fuelCard.ExpiryDate,
                Status = fuelCard.Status,
                AvailableAmount = fuelCard.AvailableAmount,
                IsHybrid = fuelCard.IsHybrid
            };
        }

        /// <summary>
        /// Null input gives an empty sequence rather than an exception.
        /// </summary>
        public static IEnumerable<DisplayFuelCard> ToDisplayFuelCards(this IEnumerable<FuelCard> fuelCards)
        {
            // Starts as an empty sequence so that a null fuelCards argument still returns
            // something callers can enumerate.
            var displayFuelCards = Array.Empty<DisplayFuelCard>().AsEnumerable();

            if (fuelCards != null)
            {
                // Select is deferred, so each enumeration of the result converts the cards again.
                displayFuelCards = fuelCards.Select(f => f.ToDisplayFuelCard());
            }

            return displayFuelCards;
        }

        public static DisplayFuelCardBalance ToDisplayFuelCardBalance(this FuelCardBalance fuelCardBalance)
        {
            return new DisplayFuelCardBalance
            {
                FuelCardId = fuelCardBalance.FuelCardId,
                AvailableAmount = fuelCardBalance.AvailableAmount,
                ConsumedAmount = fuelCardBalance.ConsumedAmount,
                MonthlyLimit = fuelCardBalance.MonthlyLimit,
                BalanceUpdateDateTime = fuelCardBalance.BalanceUpdateDateTime
            };
        }

        /// <summary>
        /// Note the change of name: the transaction's ProductDescription goes into the display
        /// FuelType. All other fields keep their names.
        /// </summary>
        public static DisplayFuelCardTransaction ToDisplayFuelCardTransaction(this FuelCardTransaction fuelCardTransaction)
        {
            return new DisplayFuelCardTransaction
            {
                FuelType = fuelCardTransaction.ProductDescription,
                UnitPriceIncVat = fuelCardTransaction.UnitPriceIncVat,
                StationName = fuelCardTransaction.StationName,
                TransactionDate = fuelCardTransaction.TransactionDate,
                AmountIncVat = fuelCardTransaction.AmountIncVat,
                City = fuelCardTransaction.City,
                SiteLocation = fuelCardTransaction.SiteLocation,
                Brand = fuelCardTransaction.Brand,
                IsHybrid = fuelCardTransaction.IsHybrid
            };
        }

        /// <summary>
        /// Unlike ToDisplayFuelCards, there is no null guard here, and Select throws
        /// ArgumentNullException on a null sequence. The result is lazy.
        /// </summary>
        public static IEnumerable<DisplayFuelCardTransaction> ToDisplayFuelCardTransactions(this IEnumerable<FuelCardTransaction> fuelCardTransactions)
        {
            return fuelCardTransactions.Select(t => t.ToDisplayFuelCardTransaction());
        }

        /// <summary>
        /// A price is shown only when it exists and its age (now minus UpdateDate) is strictly
        /// below notAvailableElapsedTime. Example: with a 48-hour limit, a price updated 50 hours
        /// ago comes back as IsObsoletePrice = true, with no Price, symbol or date.
        /// </summary>
        public static DisplayFuelPrice ToDisplayFuelPrice(this FuelPrice fuelPrice, TimeSpan notAvailableElapsedTime, ICatalog catalog)
        {
            // DateTime.Now is the local clock, so the age is correct only if UpdateDate is on the
            // same clock. A null Price short-circuits before the age is computed.
            if (fuelPrice.Price != null && DateTime.Now - fuelPrice.UpdateDate < notAvailableElapsedTime)
            {
                // Price is nullable, so the inner value is unwrapped once here to read its
                // Denomination and Currency.
                var price = fuelPrice.Price.Value;
                
                return new DisplayFuelPrice
                {
                    IsObsoletePrice = false,
                    Price = price.Denomination,
                    CurrencySymbol = price.Currency.Symbol,
                    UpdateDate = fuelPrice.UpdateDate
                };
            }

            // An obsolete or missing price still yields an object; only IsObsoletePrice is set,
            // and the other properties keep their defaults.
            return new DisplayFuelPrice
            {
                IsObsoletePrice = true
            };
        }

        /// <summary>
        /// Builds the fixed set of six fuel slots from a flat list of prices, matching each slot by
        /// its product Id.
        /// </summary>
        public static DisplayFuelPrices ToDisplayFuelPrices(this IEnumerable<FuelPrice> fuelPrices, ICatalog catalog, TimeSpan notAvailableElapsedTime)
        {
            // Materialised once because the sequence is searched six times below. A lazy source
            // would otherwise be enumerated six times.
            var fuelPricesList = fuelPrices.ToList();
            // A fuel Id absent from the list leaves its slot null. An Id present but stale gives
            // an obsolete entry instead. Example: a list with only "diesel" fills DieselPrice and
            // leaves the other five null.
            var displayFuelPrices = new DisplayFuelPrices
            {
                GasolinePrice = fuelPricesList.GetDisplayFuelPriceById("gasoline", notAvailableElapsedTime, catalog),
                SuperGasolinePrice = fuelPricesList.GetDisplayFuelPriceById("superGasoline", notAvailableElapsedTime, catalog),
                DieselPrice = fuelPricesList.GetDisplayFuelPriceById("diesel", notAvailableElapsedTime, catalog),
                SuperDieselPrice = fuelPricesList.GetDisplayFuelPriceById("superDiesel", notAvailableElapsedTime, catalog),
                GplPrice = fuelPricesList.GetDisplayFuelPriceById("gpl", notAvailableElapsedTime, catalog),
                MethanePrice = fuelPricesList.GetDisplayFuelPriceById("methane", notAvailableElapsedTime, catalog)
            };
            // Localization runs only after all six slots are assigned, on the fully built object.
            displayFuelPrices.ApplyLocalization(catalog);
            return displayFuelPrices;
        }

        /// <summary>
        /// Takes the first price whose product Id equals id, so later duplicates are ignored. The
        /// match is exact and case-sensitive.
        /// </summary>
        public static DisplayFuelPrice GetDisplayFuelPriceById(this IEnumerable<FuelPrice> fuelPrices, string id, TimeSpan notAvailableElapsedTime, ICatalog catalog)
        {
            // The cast to FuelPrice? makes FirstOrDefault return null when nothing matches.
            // Without it, the default would be an all-default struct that could not be told apart
            // from a real entry.
            var fuelPrice = fuelPrices.Where(p => p.FuelProduct.Id == id).Cast<FuelPrice?>().FirstOrDefault();
            return fuelPrice == null ? null : fuelPrice.Value.ToDisplayFuelPrice(notAvailableElapsedTime, catalog);
        }

        /// <summary>
        /// Builds one station view model: address, location, served and self-service price sets,
        /// and extra services. Charging stations are added only when the model has them.
        /// </summary>
        public static DisplayServiceStation ToDisplayServiceStation(this ServiceStation serviceStation, bool isInEvContext, ICatalog catalog,
            TimeSpan notAvailableElapsedTime)
        {
            // Location is null-propagated, so a station without coordinates gets null Latitude and
            // Longitude. Address is dereferenced directly.
            var displayServiceStation = new DisplayServiceStation
            {
                Id = serviceStation.Id,
                IsInEvContext = isInEvContext,
                Brand = serviceStation.FuelBrand,
                Name = serviceStation.Name,
                Street = serviceStation.Address.Street,
                City = serviceStation.Address.City,
                Latitude = serviceStation.Location?.Latitude,
                Longitude = serviceStation.Location?.Longitude,
                Distance = serviceStation.Distance,
                ServedPrices = serviceStation.ServedFuelPrices.ToDisplayFuelPrices(catalog, notAvailableElapsedTime),
                SelfPrices = serviceStation.SelfFuelPrices.ToDisplayFuelPrices(catalog, notAvailableElapsedTime),
                AdditionalServices = serviceStation.GetAdditionalServices(catalog)
            };
            
            // Applied after all the initializer values are in place and before the charging
            // stations are attached.
            displayServiceStation.ApplyLocalization(catalog);
            
            // ChargingStations is a nullable ImmutableArray; a fuel-only station returns here with
            // ChargingStations left unset.
            if (serviceStation.ChargingStations == null)
            {
                return displayServiceStation;
            }

            // Each charging station is converted, and localized, before being wrapped.
            var collection = serviceStation.ChargingStations.Value.ToDisplayChargingStations(catalog).ToList();
            // Wrapped in a new ObservableCollection so the view gets its own collection built from
            // the converted list.
            displayServiceStation.ChargingStations = new System.Collections.ObjectModel.ObservableCollection<DisplayChargingStation>(collection);
            return displayServiceStation;
        }

        /// <summary>
        /// Lazy version: each enumeration rebuilds every station, including its prices and
        /// localization.
        /// </summary>
        public static IEnumerable<DisplayServiceStation> ToDisplayServiceStations(this IEnumerable<ServiceStation> serviceStations, bool isShowingEv, ICatalog catalog, TimeSpan notAvailableElapsedTime)
        {
            return serviceStations.Select(s => s.ToDisplayServiceStation(isShowingEv, catalog, notAvailableElapsedTime));
        }
        
        /// <summary>
        /// Called with a variable typed IList, this overload wins over the IEnumerable one. It
        /// returns a materialised list, or null when the input is null.
        /// </summary>
        public static IList<DisplayServiceStation> ToDisplayServiceStations(this IList<ServiceStation> serviceStations, bool isShowingEv, ICatalog catalog, TimeSpan notAvailableElapsedTime)
        {
            return serviceStations?.Select(s => s.ToDisplayServiceStation(isShowingEv, catalog, notAvailableElapsedTime)).ToList();
        }

        /// <summary>
        /// Converts the stations eagerly in array order, so the result is a filled List and not a
        /// deferred query. An empty array gives an empty list.
        /// </summary>
        public static IEnumerable<DisplayChargingStation> ToDisplayChargingStations(this ImmutableArray<ChargingStation> chargingStations, ICatalog catalog)
        {
            var collection = new List<DisplayChargingStation>();
            foreach (var chargingStationsItem in chargingStations)
            {
                var item = chargingStationsItem.ToDisplayChargingStation(catalog);
                collection.Add(item);
            }
            return collection;
        }

        /// <summary>
        /// Groups the charging points by connector type Id, so the display shows one entry per
        /// connector type instead of one per point.
        /// </summary>
        public static DisplayChargingStation ToDisplayChargingStation(this ChargingStation chargingStation, ICatalog catalog)
        {
            // Example: points P1 and P2 with connector Id A and P3 with Id B give two groups, A
            // with 2 points and B with 1.
            var chargingPointsGroupedByType = chargingStation.ChargingPoints.GroupBy(x => x.ConnectorType.Id);
            var displayConnectorTypes = new List<DisplayConnectorType>();
            foreach (var item in chargingPointsGroupedByType)
            {
                // Every group has at least one element, so First never throws. The group's Name
                // and ConnectorId come from its first point only.
                var first = item.First();
                // Multiplicity is the number of points of this type, and Status is the aggregate
                // of their statuses. Example: group A above gets Multiplicity 2.
                var displayConnectorType = new DisplayConnectorType
                {
                    Id = item.Key,
                    Name = first.ConnectorType.Name,
                    ConnectorId = first.Id,
                    Status = item.ToAggregateChargingPointStatus(),
                    Multiplicity = item.Count()
                };

                displayConnectorType.ApplyLocalization(catalog);
                    
                displayConnectorTypes.Add(displayConnectorType);
            }

            var display = new DisplayChargingStation
            {
                Id = chargingStation.Id,
                ExternalId = chargingStation.ExternalId,
                ConnectorTypes = displayConnectorTypes
            };

            // Charging types are one per point, not grouped, so three points give three entries
            // even if they share a type.
            display.ChargingTypes = chargingStation.ChargingPoints.Select(x => x.ToDisplayChargingType()).ToList();
            display.ChargingPoints = chargingStation.ChargingPoints.Select(x => x.ToDisplayChargingPoint()).ToList();
            // The station is localized only after ConnectorTypes, ChargingTypes and ChargingPoints
            // are all set.
            display.ApplyLocalization(catalog);

            return display;
        }

        /// <summary>
        /// Folds several point statuses into one int, with BUSY taking precedence over AVAILABLE.
        /// Example: [AVAILABLE, BUSY] gives BUSY, [AVAILABLE] gives AVAILABLE, and an empty input
        /// or any other mix gives NONE.
        /// </summary>
        public static int ToAggregateChargingPointStatus(this IEnumerable<ChargingPoint> chargingPoints)
        {
            // Materialised so the two Any checks below enumerate the source only once.
            var cps = chargingPoints.ToList();

            if (cps.Any(x => x.Status == ChargingPointStatus.BUSY))
            {
                return (int)ChargingPointStatus.BUSY;
            }

            return cps.Any(x => x.Status == ChargingPointStatus.AVAILABLE)
                ? (int)ChargingPointStatus.AVAILABLE
                : (int)ChargingPointStatus.NONE;
        }

        public static DisplayFuelBrand ToDisplayFuelBrand(this FuelBrand fuelBrand)
        {
            return new DisplayFuelBrand
            {
                Id = fuelBrand.Id,
                Name = fuelBrand.Name
            };
        }

        public static IEnumerable<DisplayFuelBrand> ToDisplayFuelBrands(this IEnumerable<FuelBrand> fuelBrands)
        {
            return fuelBrands.Select(b => b.ToDisplayFuelBrand());
        }

        public static DisplayFuelType ToDisplayFuelType(this FuelType fuelType)
        {
            return new DisplayFuelType
            {
                Id = fuelType.Id,
                Name = fuelType.Name
            };
        }

        public static IEnumerable<DisplayFuelType> ToDisplayFuelTypes(this IEnumerable<FuelType> fuelTypes)
        {
            return fuelTypes.Select(t => t.ToDisplayFuelType());
        }

        /// <summary>
        /// Keeps the point's Id as ConnectorId, which the ChargingType overload below cannot
        /// provide.
        /// </summary>
        public static DisplayChargingType ToDisplayChargingType(this ChargingPoint chargingPoint)
        {
            var chargingType = chargingPoint.ChargingType;
            return new DisplayChargingType
            {
                ConnectorId = chargingPoint.Id,
                Id = chargingType.Id,
                Name = chargingType.Name
            };
        }
        
        /// <summary>
        /// Built from a bare ChargingType, so ConnectorId keeps its default.
        /// </summary>
        public static DisplayChargingType ToDisplayChargingType(this ChargingType chargingType)
        {
            return new DisplayChargingType
            {
                Id = chargingType.Id,
                Name = chargingType.Name
            };
        }

        public static IEnumerable<DisplayChargingType> ToDisplayChargingTypes(this IEnumerable<ChargingType> chargingTypes)
        {
            return chargingTypes.Select(t => t.ToDisplayChargingType());
        }

        public static DisplayConnectorType ToDisplayConnectorType(this ConnectorType connectorType)
        {
            return new DisplayConnectorType
            {
                Id = connectorType.Id,
                Name = connectorType.Name
            };
        }

        public static IEnumerable<DisplayConnectorType> ToDisplayConnectorTypes(this IEnumerable<ConnectorType> connectorTypes)
        {
            return connectorTypes.Select(t => t.ToDisplayConnectorType());
        }

        /// <summary>
        /// Returns null when there is no energy price. Callers such as ToDisplayChargingPrices then
        /// leave that slot empty.
        /// </summary>
        public static DisplayChargingPrice ToDisplayChargingPrice(this Core.Model.ChargingPrice chargingPrice)
        {
            if (chargingPrice.EnergyPrice == null)
                return null;

            // The parking denomination is divided by 60; a missing ParkingPrice propagates as
            // null.
            var parkingDenomination = chargingPrice.ParkingPrice?.Denomination / 60;
            
            // ParkingPrice is rounded to two decimals with Math.Round's default mode. Example:
            // 2.00 / 60 = 0.0333… gives 0.03. The currency symbol comes from the energy price
            // only.
            return new DisplayChargingPrice
            {
                Price = chargingPrice.EnergyPrice.Value.Denomination,
                ParkingPrice = parkingDenomination == null ? null : Math.Round((decimal)parkingDenomination, 2),
                FixedPrice = chargingPrice.FixedPrice?.Denomination,
                CurrencySymbol = chargingPrice.EnergyPrice.Value.Currency.Symbol,
                ChargingType = chargingPrice.ChargingType.Id,
                ParkingPriceValidity = chargingPrice.ParkingPriceValidity
            };
        }
        
        /// <summary>
        /// Picks at most one price for each of the ids "standard", "fast" and "ultraFast". Prices
        /// with any other id are ignored.
        /// </summary>
        public static DisplayChargingPrices ToDisplayChargingPrices(this IEnumerable<Core.Model.ChargingPrice> chargingPrices, ICatalog catalog)
        {
            // Materialised because the list is searched up to six times below.
            var pricesList = chargingPrices.ToList();
            // Slots start as null and stay null when no price with that id exists or when its
            // conversion returns null.
            DisplayChargingPrice standardChargingPrice = null;
            DisplayChargingPrice fastChargingPrice = null;
            DisplayChargingPrice ultraFastChargingPrice = null;

            if (pricesList.Any(x => x.ChargingType.Id == "standard"))
            {
                // First is safe because Any has just confirmed a match. With duplicates, the first
                // one in list order wins.
                standardChargingPrice = pricesList.First(x => x.ChargingType.Id == "standard").ToDisplayChargingPrice();
            }
            
            if (pricesList.Any(x => x.ChargingType.Id == "fast"))
            {
                fastChargingPrice = pricesList.First(x => x.ChargingType.Id == "fast").ToDisplayChargingPrice();
            }
            
            if (pricesList.Any(x => x.ChargingType.Id == "ultraFast"))
            {
                ultraFastChargingPrice = pricesList.First(x => x.ChargingType.Id == "ultraFast").ToDisplayChargingPrice();
            }
            
            var displayChargingPrices = new DisplayChargingPrices
            {
                StandardChargingPrice = standardChargingPrice,
                FastChargingPrice = fastChargingPrice,
                UltraFastChargingPrice = ultraFastChargingPrice
            };
            
            // Localization runs on the container after all three slots are assigned.
            displayChargingPrices.ApplyLocalization(catalog);
            return displayChargingPrices;
        }
        
        public static DisplayChargingPoint ToDisplayChargingPoint(this ChargingPoint chargingPoint)
        {
            // Status is stored as the enum's int value, the same numbering used by
            // ToAggregateChargingPointStatus.
            return new DisplayChargingPoint
            {
                Id = chargingPoint.Id,
                ServiceStationId = chargingPoint.ServiceStationId,
                Status = (int)chargingPoint.Status,
                ChargingTypeId = chargingPoint.ChargingType.Id,
                ConnectorTypeId = chargingPoint.ConnectorType.Id,
            };
        }

        public static DisplayAgreement ToDisplayAgreement(this Agreement agreement)
        {
            return new DisplayAgreement
            {
                Id = agreement.Id,
                OrderId = agreement.OrderId,
                Text = agreement.Text,
                IsManadatory = agreement.IsManadatory
            };
        }

        /// <summary>
        /// Lazy projection, so a null sequence throws ArgumentNullException when Select is called.
        /// </summary>
        public static IEnumerable<DisplayAgreement> ToDisplayAgreements(this IEnumerable<Agreement> agreements)
        {
            return agreements.Select(a => a.ToDisplayAgreement());
        }

        /// <summary>
        /// Address is filled with place.Name, and Municipality comes from SubSpecification.
        /// </summary>
        public static DisplayPlace ToDisplayPlace(this Place place, ICatalog catalog)
        {
            var display = new DisplayPlace
            {
                Id = place.Id,
                Name = place.Name,
                Latitude = place.Latitude,
                Longitude = place.Longitude,
                Distance = place.Distance,
                Address = place.Name,
                Municipality = place.SubSpecification,
                FormattedDistance = place.Distance != null
                    ? $"{place.Distance:N1} {catalog.GetString("km")}"
                    : string.Empty,
                Icon = "place_search_result_icon.png"
            };
            return display;
        }

        /// <summary>
        /// Same mapping as ToDisplayPlace but produces the itinerary-specific type.
        /// ToDisplayItinerary sets its index, denomination and icon afterwards.
        /// </summary>
        public static DisplayItineraryPlace ToDisplayItineraryPlace(this Place place, ICatalog catalog)
        {
            var display = new DisplayItineraryPlace
            {
                Id = place.Id,
                Name = place.Name,
                Latitude = place.Latitude,
                Longitude = place.Longitude,
                Distance = place.Distance,
                Address = place.Name,
                Municipality = place.SubSpecification,
                FormattedDistance = place.Distance != null
                    ? $"{place.Distance:N1} {catalog.GetString("km")}"
                    : String.Empty,
                Icon = "place_search_result_icon.png"
            };
            return display;
        }

        /// <summary>
        /// Marks each place by its role: the first is the start, the last is the destination, and
        /// those in between are numbered waypoints.
        /// </summary>
        public static DisplayItinerary ToDisplayItinerary(this Itinerary itinerary, ICatalog catalog)
        {

            // Materialised to an array so the loop below can index into it and change the objects
            // in place.
            var itineraryPlaces =
                itinerary.Places.Select(p => p.ToDisplayItineraryPlace(catalog))
                    .ToArray();
            for (int i = 0; i < itineraryPlaces.Length; i++)
            {
                var itineraryPlace = itineraryPlaces[i];
                
                // IndexInItinerary is the array position, starting at 0.
                itineraryPlace.IndexInItinerary = i;
                
                // The first-place branch is checked first, so a one-place itinerary treats its
                // only place as the start and never reaches the last-place branch.
                if (i == 0)
                {
                    // When the route starts from the user's position, the first entry gets the
                    // translated "La tua posizione" label instead of the place name.
                    if (itinerary.StartsFromCurrentUtilizerPosition)
                    {
                        itineraryPlace.ItineraryDenomination = catalog.GetString("La tua posizione");
                        itineraryPlace.ItineraryIcon = "user_position.png";
                    }
                    else
                    {
                        itineraryPlace.ItineraryDenomination = itineraryPlace.Name;
                        itineraryPlace.ItineraryIcon = "generic_position.png";
                    }
                }

                else if (i == itineraryPlaces.Length - 1)
                {
                    itineraryPlace.ItineraryDenomination = itineraryPlace.Name;
                    itineraryPlace.ItineraryIcon = "generic_position.png";
                }

                else
                {
                    // Middle places get a numbered icon. Example: four places give waypoint_1.png
                    // and waypoint_2.png for indexes 1 and 2. InvariantCulture keeps the number in
                    // plain ASCII digits regardless of locale.
                    string icon = "waypoint" + "_" + i.ToString(CultureInfo.InvariantCulture) + ".png";
                    itineraryPlace.ItineraryDenomination = itineraryPlace.Name;
                    itineraryPlace.ItineraryIcon = icon;
                }
            }

            // The view gets a new ObservableCollection over the prepared places, in original
            // order.
            var display = new DisplayItinerary
            {
                Places = new ObservableCollection<DisplayItineraryPlace>(itineraryPlaces),
                StartsFromCurrentUtilizerPosition = itinerary.StartsFromCurrentUtilizerPosition
            };
            
            return display;
        }

        /// <summary>
        /// Adds car wash first and HVO second, so the display order is fixed. A station with
        /// neither gets an empty collection, not null.
        /// </summary>
        private static ObservableCollection<DisplayAdditionalService> GetAdditionalServices(this ServiceStation serviceStation, ICatalog catalog)
        {
            var additionalServices = new ObservableCollection<DisplayAdditionalService>();

            if (serviceStation.HasCarWash)
            {
                // ToUpper uses the current culture, so the upper-cased translated label can differ
                // between locales.
                additionalServices.Add(new DisplayAdditionalService { Name = catalog.GetString("Autolavaggio").ToUpper(), Icon = "icon_autolavaggio" });
            }

            if (serviceStation.HasHvo)
            {
                additionalServices.Add(new DisplayAdditionalService { Name = catalog.GetString("Carburante HVO").ToUpper(), Icon = "icon_hvo" });
            }

            return additionalServices;
        }
    }
}
