/*
 * Holds one station's display state, fuel or EV, and turns it into bindable text, flags, colors
 * and icon names for the UI. Most input properties are stored in setters or init accessors that
 * skip equal values, then raise PropertyChanged for every derived property that reads them, so
 * bindings refresh without any explicit refresh call. Derived properties are computed on each read
 * from ServedPrices, SelfPrices, ChargingStations, ChargingPrices and the loading and error flags.
 * Localized strings start empty and are filled by ApplyLocalization. Until that runs,
 * placeholders, headings and the not-available text all bind as empty strings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using MelteZo.Model.Core;
using MelteZo.ViewModel;
using Microsoft.Maui.Graphics;
using NGettext;

namespace MelteZo.Model;

public partial class DisplayServiceStation : LocalizableElement, GeotaggedEntity, INotifyPropertyChanged
{
	/// <summary>
	/// Chooses between the EV view and the fuel view. ActualName and RoundIcon both branch on it,
	/// so the accessor notifies them as well as this property.
	/// </summary>
	public required bool IsInEvContext
	{
		get => field;
		init
		{
			// Every accessor in this class returns early on an equal value, so assigning the same
			// value again raises no PropertyChanged events.
			if (field == value)
				return;

			field = value;

			// An init accessor runs only while the object is being initialized, so these events
			// reach only handlers that are already attached by then.
			RaisePropertyChanged(nameof(RoundIcon));
			RaisePropertyChanged(nameof(ActualName));
			RaisePropertyChanged(nameof(IsInEvContext));
		}
	}

	public required string Id
	{
		get => field;
		init
		{
			// Ordinal comparison: values that differ only in case or culture still count as a
			// change and raise notifications.
			if (string.Equals(field, value, StringComparison.Ordinal))
				return;

			field = value;

			RaisePropertyChanged(nameof(Id));
		}
	}

	/// <summary>
	/// Brand is the display name in EV context. Changing it therefore also refreshes ActualName.
	/// </summary>
	public required string Brand
	{
		get => field;
		init
		{
			if (string.Equals(field, value, StringComparison.Ordinal))
				return;

			field = value;

			RaisePropertyChanged(nameof(ActualName));
			RaisePropertyChanged(nameof(Brand));
		}
	}

	/// <summary>
	/// Unlike the init-only identity fields, Name can be reassigned after construction. It is the
	/// display name outside EV context.
	/// </summary>
	public required string Name
	{
		get;
		set
		{
			if (string.Equals(field, value, StringComparison.Ordinal))
				return;

			field = value;

			RaisePropertyChanged(nameof(ActualName));
			RaisePropertyChanged(nameof(Name));
		}
	}

	/// <summary>
	/// Street and City feed both ComposedAddress and Address. Those two build the same "Street,
	/// City" string, so both are notified.
	/// </summary>
	public required string Street
	{
		get => field;
		init
		{
			if (string.Equals(field, value, StringComparison.Ordinal))
				return;

			field = value;

			RaisePropertyChanged(nameof(ComposedAddress));
			RaisePropertyChanged(nameof(Address));
			RaisePropertyChanged(nameof(Street));
		}
	}

	public required string City
	{
		get => field;
		init
		{
			if (string.Equals(field, value, StringComparison.Ordinal))
				return;

			field = value;

			RaisePropertyChanged(nameof(ComposedAddress));
			RaisePropertyChanged(nameof(Address));
			RaisePropertyChanged(nameof(City));
		}
	}

	/// <summary>
	/// Every per-fuel list price, unit and presence flag reads both ServedPrices and SelfPrices.
	/// Each of those dependents is raised here.
	/// </summary>
	public required DisplayFuelPrices ServedPrices
	{
		get => field;
		init
		{
			// object.Equals uses the value type's Equals override if one exists, so an equal but
			// distinct instance is treated as no change.
			if (Equals(field, value))
				return;

			field = value;

			RaisePropertyChanged(nameof(HasServedPrices));
			RaisePropertyChanged(nameof(ListGasolinePrice));
			RaisePropertyChanged(nameof(ListDieselPrice));
			RaisePropertyChanged(nameof(ListGplPrice));
			RaisePropertyChanged(nameof(ListMethanePrice));
			RaisePropertyChanged(nameof(HasListGasolinePrice));
			RaisePropertyChanged(nameof(HasSomeListPrice));
			RaisePropertyChanged(nameof(HasListDieselPrice));
			RaisePropertyChanged(nameof(HasListGplPrice));
			RaisePropertyChanged(nameof(HasListMethanePrice));
			RaisePropertyChanged(nameof(ListGasolinePriceUnit));
			RaisePropertyChanged(nameof(ListDieselPriceUnit));
			RaisePropertyChanged(nameof(ListGplPriceUnit));
			RaisePropertyChanged(nameof(ListMethanePriceUnit));
			RaisePropertyChanged(nameof(ServedPrices));
		}
	}

	/// <summary>
	/// Mirrors ServedPrices. The list getters dereference both price sets without a null check, so
	/// each must be set to a non-null instance before those getters are read.
	/// </summary>
	public required DisplayFuelPrices SelfPrices
	{
		get => field;
		init
		{
			if (Equals(field, value))
				return;

			field = value;

			RaisePropertyChanged(nameof(HasSelfPrices));
			RaisePropertyChanged(nameof(ListGasolinePrice));
			RaisePropertyChanged(nameof(ListDieselPrice));
			RaisePropertyChanged(nameof(ListGplPrice));
			RaisePropertyChanged(nameof(ListMethanePrice));
			RaisePropertyChanged(nameof(HasListGasolinePrice));
			RaisePropertyChanged(nameof(HasSomeListPrice));
			RaisePropertyChanged(nameof(HasListDieselPrice));
			RaisePropertyChanged(nameof(HasListGplPrice));
			RaisePropertyChanged(nameof(HasListMethanePrice));
			RaisePropertyChanged(nameof(ListGasolinePriceUnit));
			RaisePropertyChanged(nameof(ListDieselPriceUnit));
			RaisePropertyChanged(nameof(ListGplPriceUnit));
			RaisePropertyChanged(nameof(ListMethanePriceUnit));
			RaisePropertyChanged(nameof(SelfPrices));
		}
	}

	/// <summary>
	/// Latitude and Longitude have no derived dependents in this class, so each raises only its own
	/// name.
	/// </summary>
	public double? Latitude
	{
		get => field;
		init
		{
			if (Nullable.Equals(field, value))
				return;

			field = value;

			RaisePropertyChanged(nameof(Latitude));
		}
	}

	public double? Longitude
	{
		get => field;
		init
		{
			if (Nullable.Equals(field, value))
				return;

			field = value;

			RaisePropertyChanged(nameof(Longitude));
		}
	}

	/// <summary>
	/// Settable after construction, for example when the user's position changes. It refreshes both
	/// formatted variants and the unit.
	/// </summary>
	public double? Distance
	{
		get;
		set
		{
			if (Nullable.Equals(field, value))
				return;

			field = value;

			RaisePropertyChanged(nameof(FormattedDistance));
			RaisePropertyChanged(nameof(FormattedDistanceNoUnit));
			RaisePropertyChanged(nameof(DistanceUnit));
			RaisePropertyChanged(nameof(Distance));
		}
	}

	public string Municipality
	{
		get;
		set
		{
			if (string.Equals(field, value, StringComparison.Ordinal))
				return;

			field = value;

			RaisePropertyChanged(nameof(Municipality));
		}
	} = string.Empty;

	/// <summary>
	/// This text is what a price getter returns when no usable price exists. Every fuel and
	/// charging list price depends on it.
	/// </summary>
	public string NotAvailableLocalizedDescription
	{
		get;
		set
		{
			if (string.Equals(field, value, StringComparison.Ordinal))
				return;

			field = value;

			RaisePropertyChanged(nameof(ListGasolinePrice));
			RaisePropertyChanged(nameof(ListDieselPrice));
			RaisePropertyChanged(nameof(ListGplPrice));
			RaisePropertyChanged(nameof(ListMethanePrice));
			RaisePropertyChanged(nameof(ListStandardChargingPrice));
			RaisePropertyChanged(nameof(ListFastChargingPrice));
			RaisePropertyChanged(nameof(ListUltraFastChargingPrice));
			RaisePropertyChanged(nameof(NotAvailableLocalizedDescription));
		}
	} = string.Empty;

	/// <summary>
	/// CollapsedParkingHeading returns this text unchanged, so the two are raised together.
	/// </summary>
	public string ParkingLocalizedText
	{
		get;
		set
		{
			if (string.Equals(field, value, StringComparison.Ordinal))
				return;

			field = value;

			RaisePropertyChanged(nameof(CollapsedParkingHeading));
			RaisePropertyChanged(nameof(ParkingLocalizedText));
		}
	} = string.Empty;

	public string FixedLocalizedText
	{
		get;
		set
		{
			if (string.Equals(field, value, StringComparison.Ordinal))
				return;

			field = value;

			RaisePropertyChanged(nameof(CollapsedFixedHeading));
			RaisePropertyChanged(nameof(FixedLocalizedText));
		}
	} = string.Empty;

	public string FixedLocalizedDescription
	{
		get;
		set
		{
			if (string.Equals(field, value, StringComparison.Ordinal))
				return;

			field = value;

			RaisePropertyChanged(nameof(CollapsedFixedDescription));
			RaisePropertyChanged(nameof(FixedLocalizedDescription));
		}
	} = string.Empty;

	/// <summary>
	/// Only assigning a new collection raises these events. Adding, removing or changing items
	/// inside the existing collection does not pass through this setter, which is why
	/// RaiseStatusChanged exists.
	/// </summary>
	public ObservableCollection<DisplayChargingStation> ChargingStations
	{
		get;
		set
		{
			if (Equals(field, value))
				return;

			field = value;

			RaisePropertyChanged(nameof(ConnectorTypes));
			RaisePropertyChanged(nameof(Status));
			RaisePropertyChanged(nameof(AvailabilityDescription));
			RaisePropertyChanged(nameof(AvailabilityColor));
			RaisePropertyChanged(nameof(ReferenceChargingStation));
			RaisePropertyChanged(nameof(ChargingTypes));
			RaisePropertyChanged(nameof(HasChargingStations));
			RaisePropertyChanged(nameof(ChargingStations));
		}
	}

	/// <summary>
	/// Null when ChargingStations is null or empty.
	/// </summary>
	public DisplayChargingStation ReferenceChargingStation => ChargingStations?.FirstOrDefault();

	/// <summary>
	/// The three carousel properties are plain notifying strings. Nothing in this class derives
	/// from them.
	/// </summary>
	public string ItineraryCarouselFuelType
	{
		get;
		set
		{
			if (string.Equals(field, value, StringComparison.Ordinal))
				return;

			field = value;

			RaisePropertyChanged(nameof(ItineraryCarouselFuelType));
		}
	} = string.Empty;

	public string ItineraryCarouselListPrice
	{
		get;
		set
		{
			if (string.Equals(field, value, StringComparison.Ordinal))
				return;

			field = value;

			RaisePropertyChanged(nameof(ItineraryCarouselListPrice));
		}
	} = string.Empty;

	public string ItineraryCarouselPriceUnit
	{
		get;
		set
		{
			if (string.Equals(field, value, StringComparison.Ordinal))
				return;

			field = value;

			RaisePropertyChanged(nameof(ItineraryCarouselPriceUnit));
		}
	} = string.Empty;

	/// <summary>
	/// GetChargingHeading and GetParkingHeading return this text while charging prices are loading,
	/// so every charging and parking heading is raised.
	/// </summary>
	public string LoadingLocalizedDescription
	{
		get;
		set
		{
			if (string.Equals(field, value, StringComparison.Ordinal))
				return;

			field = value;

			RaisePropertyChanged(nameof(ListStandardChargingHeading));
			RaisePropertyChanged(nameof(ListFastChargingHeading));
			RaisePropertyChanged(nameof(ListUltraFastChargingHeading));
			RaisePropertyChanged(nameof(StandardParkingHeading));
			RaisePropertyChanged(nameof(FastParkingHeading));
			RaisePropertyChanged(nameof(UltraFastParkingHeading));
			RaisePropertyChanged(nameof(LoadingLocalizedDescription));
		}
	} = string.Empty;

	/// <summary>
	/// Used in the same headings as the loading text, but only when not loading and the last load
	/// failed.
	/// </summary>
	public string ErrorLocalizedDescription
	{
		get;
		set
		{
			if (string.Equals(field, value, StringComparison.Ordinal))
				return;

			field = value;

			RaisePropertyChanged(nameof(ListStandardChargingHeading));
			RaisePropertyChanged(nameof(ListFastChargingHeading));
			RaisePropertyChanged(nameof(ListUltraFastChargingHeading));
			RaisePropertyChanged(nameof(StandardParkingHeading));
			RaisePropertyChanged(nameof(FastParkingHeading));
			RaisePropertyChanged(nameof(UltraFastParkingHeading));
			RaisePropertyChanged(nameof(ErrorLocalizedDescription));
		}
	} = string.Empty;

	/// <summary>
	/// While loading, every charging, parking and fixed price getter returns this placeholder.
	/// </summary>
	public string LocalizedPricePlaceholder
	{
		get;
		set
		{
			if (string.Equals(field, value, StringComparison.Ordinal))
				return;

			field = value;

			RaisePropertyChanged(nameof(ListStandardChargingPrice));
			RaisePropertyChanged(nameof(ListFastChargingPrice));
			RaisePropertyChanged(nameof(ListUltraFastChargingPrice));
			RaisePropertyChanged(nameof(StandardParkingPrice));
			RaisePropertyChanged(nameof(CollapsedParkingPrice));
			RaisePropertyChanged(nameof(FastParkingPrice));
			RaisePropertyChanged(nameof(UltraFastParkingPrice));
			RaisePropertyChanged(nameof(StandardFixedPrice));
			RaisePropertyChanged(nameof(CollapsedFixedPrice));
			RaisePropertyChanged(nameof(FastFixedPrice));
			RaisePropertyChanged(nameof(UltraFastFixedPrice));
			RaisePropertyChanged(nameof(LocalizedPricePlaceholder));
		}
	} = string.Empty;

	/// <summary>
	/// The available, maintenance and occupied texts are selected by AvailabilityDescription from
	/// the aggregated Status.
	/// </summary>
	public string AvailableLocalizedText
	{
		get;
		set
		{
			if (string.Equals(field, value, StringComparison.Ordinal))
				return;

			field = value;

			RaisePropertyChanged(nameof(AvailabilityDescription));
			RaisePropertyChanged(nameof(AvailableLocalizedText));
		}
	} = string.Empty;

	public string MaintenanceLocalizedText
	{
		get;
		set
		{
			if (string.Equals(field, value, StringComparison.Ordinal))
				return;

			field = value;

			RaisePropertyChanged(nameof(AvailabilityDescription));
			RaisePropertyChanged(nameof(MaintenanceLocalizedText));
		}
	} = string.Empty;

	public string OccupiedLocalizedText
	{
		get;
		set
		{
			if (string.Equals(field, value, StringComparison.Ordinal))
				return;

			field = value;

			RaisePropertyChanged(nameof(AvailabilityDescription));
			RaisePropertyChanged(nameof(OccupiedLocalizedText));
		}
	} = string.Empty;

	/// <summary>
	/// The loading flag takes precedence over the error flag in every helper. While loading, prices
	/// show the placeholder, headings show the loading text and units are empty. Nearly every
	/// charging-related property changes as a result.
	/// </summary>
	public bool IsLoadingChargingPrices
	{
		get;
		set
		{
			if (field == value)
				return;

			field = value;

			RaisePropertyChanged(nameof(HasStandardChargingPrice));
			RaisePropertyChanged(nameof(HasFastChargingPrice));
			RaisePropertyChanged(nameof(ListStandardChargingPrice));
			RaisePropertyChanged(nameof(ListFastChargingPrice));
			RaisePropertyChanged(nameof(ListUltraFastChargingPrice));
			RaisePropertyChanged(nameof(ListStandardChargingPriceUnit));
			RaisePropertyChanged(nameof(ListFastChargingPriceUnit));
			RaisePropertyChanged(nameof(ListUltraFastChargingPriceUnit));
			RaisePropertyChanged(nameof(HasListStandardChargingPrice));
			RaisePropertyChanged(nameof(HasSomeChargingPrice));
			RaisePropertyChanged(nameof(HasListFastChargingPrice));
			RaisePropertyChanged(nameof(HasListUltraFastChargingPrice));
			RaisePropertyChanged(nameof(ListStandardChargingHeading));
			RaisePropertyChanged(nameof(ListFastChargingHeading));
			RaisePropertyChanged(nameof(ListUltraFastChargingHeading));
			RaisePropertyChanged(nameof(HasSomeParkingPrice));
			RaisePropertyChanged(nameof(HasStandardParkingPrice));
			RaisePropertyChanged(nameof(CollapsedParkingPrice));
			RaisePropertyChanged(nameof(HasFastParkingPrice));
			RaisePropertyChanged(nameof(HasUltraFastParkingPrice));
			RaisePropertyChanged(nameof(StandardParkingHeading));
			RaisePropertyChanged(nameof(FastParkingHeading));
			RaisePropertyChanged(nameof(UltraFastParkingHeading));
			RaisePropertyChanged(nameof(StandardParkingPriceUnit));
			RaisePropertyChanged(nameof(FastParkingPriceUnit));
			RaisePropertyChanged(nameof(UltraFastParkingPriceUnit));
			RaisePropertyChanged(nameof(StandardParkingPrice));
			RaisePropertyChanged(nameof(FastParkingPrice));
			RaisePropertyChanged(nameof(UltraFastParkingPrice));
			RaisePropertyChanged(nameof(CollapsedParkingHeading));
			RaisePropertyChanged(nameof(CollapsedParkingPriceUnit));
			RaisePropertyChanged(nameof(CollapsedParkingPriceValidity));
			RaisePropertyChanged(nameof(HasSomeFixedPrice));
			RaisePropertyChanged(nameof(HasStandardFixedPrice));
			RaisePropertyChanged(nameof(CollapsedFixedPrice));
			RaisePropertyChanged(nameof(HasFastFixedPrice));
			RaisePropertyChanged(nameof(HasUltraFastFixedPrice));
			RaisePropertyChanged(nameof(CollapsedFixedHeading));
			RaisePropertyChanged(nameof(CollapsedFixedPriceUnit));
			RaisePropertyChanged(nameof(HasUltraFastChargingPrice));
			RaisePropertyChanged(nameof(StandardFixedPrice));
			RaisePropertyChanged(nameof(FastFixedPrice));
			RaisePropertyChanged(nameof(UltraFastFixedPrice));
			RaisePropertyChanged(nameof(IsLoadingChargingPrices));
		}
	}

	/// <summary>
	/// Checked only when not loading. On error, prices and units become empty and headings show the
	/// error text. HasStandardChargingPrice and HasListStandardChargingPrice stay true, so the
	/// standard row remains visible to carry the error.
	/// </summary>
	public bool HadErrorInLoadingChargingPrices
	{
		get;
		set
		{
			if (field == value)
				return;

			field = value;

			RaisePropertyChanged(nameof(HasStandardChargingPrice));
			RaisePropertyChanged(nameof(HasFastChargingPrice));
			RaisePropertyChanged(nameof(ListStandardChargingPrice));
			RaisePropertyChanged(nameof(ListFastChargingPrice));
			RaisePropertyChanged(nameof(ListUltraFastChargingPrice));
			RaisePropertyChanged(nameof(ListStandardChargingPriceUnit));
			RaisePropertyChanged(nameof(ListFastChargingPriceUnit));
			RaisePropertyChanged(nameof(ListUltraFastChargingPriceUnit));
			RaisePropertyChanged(nameof(HasListStandardChargingPrice));
			RaisePropertyChanged(nameof(HasSomeChargingPrice));
			RaisePropertyChanged(nameof(HasListFastChargingPrice));
			RaisePropertyChanged(nameof(HasListUltraFastChargingPrice));
			RaisePropertyChanged(nameof(ListStandardChargingHeading));
			RaisePropertyChanged(nameof(ListFastChargingHeading));
			RaisePropertyChanged(nameof(ListUltraFastChargingHeading));
			RaisePropertyChanged(nameof(HasSomeParkingPrice));
			RaisePropertyChanged(nameof(HasStandardParkingPrice));
			RaisePropertyChanged(nameof(CollapsedParkingPrice));
			RaisePropertyChanged(nameof(HasFastParkingPrice));
			RaisePropertyChanged(nameof(HasUltraFastParkingPrice));
			RaisePropertyChanged(nameof(StandardParkingHeading));
			RaisePropertyChanged(nameof(FastParkingHeading));
			RaisePropertyChanged(nameof(UltraFastParkingHeading));
			RaisePropertyChanged(nameof(StandardParkingPriceUnit));
			RaisePropertyChanged(nameof(FastParkingPriceUnit));
			RaisePropertyChanged(nameof(UltraFastParkingPriceUnit));
			RaisePropertyChanged(nameof(StandardParkingPrice));
			RaisePropertyChanged(nameof(FastParkingPrice));
			RaisePropertyChanged(nameof(UltraFastParkingPrice));
			RaisePropertyChanged(nameof(CollapsedParkingHeading));
			RaisePropertyChanged(nameof(CollapsedParkingPriceUnit));
			RaisePropertyChanged(nameof(CollapsedParkingPriceValidity));
			RaisePropertyChanged(nameof(HasSomeFixedPrice));
			RaisePropertyChanged(nameof(HasStandardFixedPrice));
			RaisePropertyChanged(nameof(CollapsedFixedPrice));
			RaisePropertyChanged(nameof(HasFastFixedPrice));
			RaisePropertyChanged(nameof(HasUltraFastFixedPrice));
			RaisePropertyChanged(nameof(CollapsedFixedHeading));
			RaisePropertyChanged(nameof(CollapsedFixedPriceUnit));
			RaisePropertyChanged(nameof(StandardFixedPrice));
			RaisePropertyChanged(nameof(FastFixedPrice));
			RaisePropertyChanged(nameof(UltraFastFixedPrice));
			RaisePropertyChanged(nameof(HadErrorInLoadingChargingPrices));
		}
	}

	/// <summary>
	/// Replacing the whole price set refreshes every tier's flags, texts and units, plus the
	/// collapsed summaries. HasCollapsedParkingPriceValidity is raised only here, because it reads
	/// nothing but ChargingPrices.
	/// </summary>
	public DisplayChargingPrices ChargingPrices
	{
		get;
		set
		{
			if (Equals(field, value))
				return;

			field = value;

			RaisePropertyChanged(nameof(HasStandardChargingPrice));
			RaisePropertyChanged(nameof(ListStandardChargingPrice));
			RaisePropertyChanged(nameof(ListStandardChargingPriceUnit));
			RaisePropertyChanged(nameof(HasFastChargingPrice));
			RaisePropertyChanged(nameof(ListFastChargingPrice));
			RaisePropertyChanged(nameof(ListFastChargingPriceUnit));
			RaisePropertyChanged(nameof(HasUltraFastChargingPrice));
			RaisePropertyChanged(nameof(ListUltraFastChargingPrice));
			RaisePropertyChanged(nameof(ListUltraFastChargingPriceUnit));
			RaisePropertyChanged(nameof(HasListStandardChargingPrice));
			RaisePropertyChanged(nameof(HasSomeChargingPrice));
			RaisePropertyChanged(nameof(HasListFastChargingPrice));
			RaisePropertyChanged(nameof(HasListUltraFastChargingPrice));
			RaisePropertyChanged(nameof(ListStandardChargingHeading));
			RaisePropertyChanged(nameof(ListFastChargingHeading));
			RaisePropertyChanged(nameof(ListUltraFastChargingHeading));
			RaisePropertyChanged(nameof(HasSomeParkingPrice));
			RaisePropertyChanged(nameof(HasStandardParkingPrice));
			RaisePropertyChanged(nameof(CollapsedParkingPrice));
			RaisePropertyChanged(nameof(HasFastParkingPrice));
			RaisePropertyChanged(nameof(HasUltraFastParkingPrice));
			RaisePropertyChanged(nameof(StandardParkingHeading));
			RaisePropertyChanged(nameof(FastParkingHeading));
			RaisePropertyChanged(nameof(UltraFastParkingHeading));
			RaisePropertyChanged(nameof(StandardParkingPriceUnit));
			RaisePropertyChanged(nameof(FastParkingPriceUnit));
			RaisePropertyChanged(nameof(UltraFastParkingPriceUnit));
			RaisePropertyChanged(nameof(StandardParkingPrice));
			RaisePropertyChanged(nameof(FastParkingPrice));
			RaisePropertyChanged(nameof(UltraFastParkingPrice));
			RaisePropertyChanged(nameof(CollapsedParkingHeading));
			RaisePropertyChanged(nameof(CollapsedParkingPriceUnit));
			RaisePropertyChanged(nameof(CollapsedParkingPriceValidity));
			RaisePropertyChanged(nameof(HasSomeFixedPrice));
			RaisePropertyChanged(nameof(HasStandardFixedPrice));
			RaisePropertyChanged(nameof(CollapsedFixedPrice));
			RaisePropertyChanged(nameof(HasFastFixedPrice));
			RaisePropertyChanged(nameof(HasUltraFastFixedPrice));
			RaisePropertyChanged(nameof(CollapsedFixedHeading));
			RaisePropertyChanged(nameof(CollapsedFixedPriceUnit));
			RaisePropertyChanged(nameof(HasCollapsedParkingPriceValidity));
			RaisePropertyChanged(nameof(StandardFixedPrice));
			RaisePropertyChanged(nameof(FastFixedPrice));
			RaisePropertyChanged(nameof(UltraFastFixedPrice));
			RaisePropertyChanged(nameof(ChargingPrices));
		}
	}

	/// <summary>
	/// As with ChargingStations, only reassignment notifies. HasAdditionalServices would not
	/// refresh on in-place edits.
	/// </summary>
	public ObservableCollection<DisplayAdditionalService> AdditionalServices
	{
		get;
		set
		{
			if (Equals(field, value))
				return;

			field = value;

			RaisePropertyChanged(nameof(HasAdditionalServices));
			RaisePropertyChanged(nameof(AdditionalServices));
		}
	}

	public string OtherServicesLocalizedText
	{
		get;
		set
		{
			if (string.Equals(field, value, StringComparison.Ordinal))
				return;

			field = value;

			RaisePropertyChanged(nameof(OtherServicesLocalizedText));
		}
	} = string.Empty;

	/// <summary>
	/// For example, with IsInEvContext true, Brand "X" and Name "Y", the result is "X".
	/// </summary>
	public string ActualName => IsInEvContext ? Brand : Name;

	/// <summary>
	/// Recomputed on every read from a freshly built ConnectorTypes list. It is null when
	/// ChargingStations is null.
	/// </summary>
	public int? Status => ToAggregateChargingPointStatus(ConnectorTypes);

	public string RoundIcon => IsInEvContext ? "icon_ev_shadowed.png" : "icon_fuel_shadowed.png";

	/// <summary>
	/// Flattens the connector types of all stations and removes duplicates with the element type's
	/// default equality. It returns a new list on each read.
	/// </summary>
	public List<DisplayConnectorType> ConnectorTypes => ChargingStations?.SelectMany(x => x.ConnectorTypes).Distinct().ToList();

	public IEnumerable<DisplayChargingType> ChargingTypes => ChargingStations?.SelectMany(x => x.ChargingTypes).Distinct().ToList();

	/// <summary>
	/// City "" gives "Street, ". No trimming is done.
	/// </summary>
	public string ComposedAddress => Street + ", " + City;

	/// <summary>
	/// N1 rounds to one decimal and uses the current culture's separators. For example, 3.456 gives
	/// "3.5 Km" in an English culture.
	/// </summary>
	public string FormattedDistance => Distance is null ? string.Empty : $"{Distance:N1} Km";

	public string Address => Street + ", " + City;

	public string Icon => "fuel_station_icon.png";

	public string CtaIcon => "arrow_top_left.png";

	/// <summary>
	/// These call the IsNull extension on the price sets and negate its result.
	/// </summary>
	public bool HasServedPrices => !ServedPrices.IsNull();

	public bool HasSelfPrices => !SelfPrices.IsNull();

	public string FormattedDistanceNoUnit => Distance is null ? string.Empty : $"{Distance:N1}";

	public string DistanceUnit => "Km";

	/// <summary>
	/// The cheaper non-obsolete price of served and self, formatted with three decimals, or the
	/// not-available text. See GetListPrice.
	/// </summary>
	public string ListGasolinePrice => GetListPrice(ServedPrices.GasolinePrice, SelfPrices.GasolinePrice);

	public string ListDieselPrice => GetListPrice(ServedPrices.DieselPrice, SelfPrices.DieselPrice);

	public string ListGplPrice => GetListPrice(ServedPrices.GplPrice, SelfPrices.GplPrice);

	public string ListMethanePrice => GetListPrice(ServedPrices.MethanePrice, SelfPrices.MethanePrice);

	/// <summary>
	/// Uses the same selection as the matching list price, so the unit shown belongs to the price
	/// shown.
	/// </summary>
	public string ListGasolinePriceUnit => GetPriceUnitOfMeasure(ServedPrices.GasolinePrice, SelfPrices.GasolinePrice);

	public string ListDieselPriceUnit => GetPriceUnitOfMeasure(ServedPrices.DieselPrice, SelfPrices.DieselPrice);

	public string ListGplPriceUnit => GetPriceUnitOfMeasure(ServedPrices.GplPrice, SelfPrices.GplPrice);

	public string ListMethanePriceUnit => GetPriceUnitOfMeasure(ServedPrices.MethanePrice, SelfPrices.MethanePrice);

	/// <summary>
	/// Counts obsolete prices too. A fuel whose only prices are obsolete reports true here, yet its
	/// list price shows the not-available text.
	/// </summary>
	public bool HasListGasolinePrice => HasListPrice(ServedPrices.GasolinePrice, SelfPrices.GasolinePrice);

	public bool HasListDieselPrice => HasListPrice(ServedPrices.DieselPrice, SelfPrices.DieselPrice);

	public bool HasListGplPrice => HasListPrice(ServedPrices.GplPrice, SelfPrices.GplPrice);

	public bool HasListMethanePrice => HasListPrice(ServedPrices.MethanePrice, SelfPrices.MethanePrice);

	public bool HasSomeListPrice => HasListGasolinePrice || HasListDieselPrice || HasListGplPrice || HasListMethanePrice;

	/// <summary>
	/// False for both a null and an empty collection.
	/// </summary>
	public bool HasChargingStations => ChargingStations != null && ChargingStations.Any();

	/// <summary>
	/// Only the standard tier also stays true on error. The fast and ultra fast variants are true
	/// only while loading or when a price exists.
	/// </summary>
	public bool HasStandardChargingPrice => IsLoadingChargingPrices || HadErrorInLoadingChargingPrices || ChargingPrices?.StandardChargingPrice != null;

	public bool HasFastChargingPrice => IsLoadingChargingPrices || ChargingPrices?.FastChargingPrice != null;

	public bool HasUltraFastChargingPrice => IsLoadingChargingPrices || ChargingPrices?.UltraFastChargingPrice != null;

	/// <summary>
	/// The tier name is shown only when neither loading nor in error. It may be null if
	/// ChargingPrices is null.
	/// </summary>
	public string ListStandardChargingHeading => GetChargingHeading(ChargingPrices?.LocalizedStandardChargingName);

	public string ListFastChargingHeading => GetChargingHeading(ChargingPrices?.LocalizedFastChargingName);

	public string ListUltraFastChargingHeading => GetChargingHeading(ChargingPrices?.LocalizedUltraFastChargingName);

	/// <summary>
	/// While loading, shows the placeholder. On error, shows an empty string. With no tier price,
	/// shows the not-available text. Otherwise shows Price with three decimals.
	/// </summary>
	public string ListStandardChargingPrice => GetChargingPrice(ChargingPrices?.StandardChargingPrice);

	public string ListFastChargingPrice => GetChargingPrice(ChargingPrices?.FastChargingPrice);

	public string ListUltraFastChargingPrice => GetChargingPrice(ChargingPrices?.UltraFastChargingPrice);

	public string ListStandardChargingPriceUnit => GetChargingPriceUnitOfMeasure(ChargingPrices?.StandardChargingPrice);

	public string ListFastChargingPriceUnit => GetChargingPriceUnitOfMeasure(ChargingPrices?.FastChargingPrice);

	public string ListUltraFastChargingPriceUnit => GetChargingPriceUnitOfMeasure(ChargingPrices?.UltraFastChargingPrice);

	/// <summary>
	/// allowError is true only for standard, matching HasStandardChargingPrice. So on error
	/// HasSomeChargingPrice is still true, via the standard tier.
	/// </summary>
	public bool HasListStandardChargingPrice => HasChargingPrice(ChargingPrices?.StandardChargingPrice, allowError: true);

	public bool HasListFastChargingPrice => HasChargingPrice(ChargingPrices?.FastChargingPrice, allowError: false);

	public bool HasListUltraFastChargingPrice => HasChargingPrice(ChargingPrices?.UltraFastChargingPrice, allowError: false);

	public bool HasSomeChargingPrice => HasListStandardChargingPrice || HasListFastChargingPrice || HasListUltraFastChargingPrice;

	public bool HasSomeParkingPrice => HasStandardParkingPrice || HasFastParkingPrice || HasUltraFastParkingPrice;

	public bool HasSomeFixedPrice => HasStandardFixedPrice || HasFastFixedPrice || HasUltraFastFixedPrice;

	/// <summary>
	/// These delegate to HasParkingPrice with the tier's charging price, which may be null.
	/// </summary>
	public bool HasStandardParkingPrice => HasParkingPrice(ChargingPrices?.StandardChargingPrice);

	public bool HasFastParkingPrice => HasParkingPrice(ChargingPrices?.FastChargingPrice);

	public bool HasUltraFastParkingPrice => HasParkingPrice(ChargingPrices?.UltraFastChargingPrice);

	public string StandardParkingHeading => GetParkingHeading(ChargingPrices?.LocalizedStandardChargingName);

	public string FastParkingHeading => GetParkingHeading(ChargingPrices?.LocalizedFastChargingName);

	public string UltraFastParkingHeading => GetParkingHeading(ChargingPrices?.LocalizedUltraFastChargingName);

	public string StandardParkingPriceUnit => GetParkingPriceUnitOfMeasure(ChargingPrices?.StandardChargingPrice);

	public string FastParkingPriceUnit => GetParkingPriceUnitOfMeasure(ChargingPrices?.FastChargingPrice);

	public string UltraFastParkingPriceUnit => GetParkingPriceUnitOfMeasure(ChargingPrices?.UltraFastChargingPrice);

	public string StandardParkingPrice => GetParkingPrice(ChargingPrices?.StandardChargingPrice);

	public string FastParkingPrice => GetParkingPrice(ChargingPrices?.FastChargingPrice);

	public string UltraFastParkingPrice => GetParkingPrice(ChargingPrices?.UltraFastChargingPrice);

	public string CollapsedParkingHeading => ParkingLocalizedText;

	/// <summary>
	/// A fixed literal. It does not follow any tier's ParkingCurrencyPerUnit.
	/// </summary>
	public string CollapsedParkingPriceUnit => "€/min";

	/// <summary>
	/// Takes the first tier, in standard, fast, ultra fast order, that has a parking price.
	/// </summary>
	public string CollapsedParkingPrice => GetCollapsedParkingPrice();

	public string CollapsedParkingPriceValidity => GetCollapsedParkingPriceValidity();

	public bool HasCollapsedParkingPriceValidity => GetHasCollapsedParkingPriceValidity();

	public bool HasStandardFixedPrice => HasFixedPrice(ChargingPrices?.StandardChargingPrice);

	public bool HasFastFixedPrice => HasFixedPrice(ChargingPrices?.FastChargingPrice);

	public bool HasUltraFastFixedPrice => HasFixedPrice(ChargingPrices?.UltraFastChargingPrice);

	public string StandardFixedPrice => GetFixedPrice(ChargingPrices?.StandardChargingPrice);

	public string FastFixedPrice => GetFixedPrice(ChargingPrices?.FastChargingPrice);

	public string UltraFastFixedPrice => GetFixedPrice(ChargingPrices?.UltraFastChargingPrice);

	/// <summary>
	/// A fixed literal, like the collapsed parking unit.
	/// </summary>
	public string CollapsedFixedPriceUnit => "€";

	public string CollapsedFixedPrice => GetCollapsedFixedPrice();

	public string CollapsedFixedHeading => FixedLocalizedText;

	public string CollapsedFixedDescription => FixedLocalizedDescription;

	/// <summary>
	/// A null Status, from no stations, or any other value gives an empty string.
	/// </summary>
	public string AvailabilityDescription => Status switch
	{
		(int)ChargingPointStatus.Occupied => OccupiedLocalizedText,
		(int)ChargingPointStatus.Available => AvailableLocalizedText,
		(int)ChargingPointStatus.Maintenance => MaintenanceLocalizedText,
		_ => string.Empty,
	};

	/// <summary>
	/// Each known status maps to a fixed color. Null or unknown falls back to Colors.Black.
	/// </summary>
	public Color AvailabilityColor => Status switch
	{
		(int)ChargingPointStatus.Occupied => Color.FromArgb("#E20E18"),
		(int)ChargingPointStatus.Available => Color.FromArgb("#5DCF33"),
		(int)ChargingPointStatus.Maintenance => Color.FromArgb("#F39200"),
		_ => Colors.Black,
	};

	/// <summary>
	/// False when AdditionalServices is null or empty.
	/// </summary>
	public bool HasAdditionalServices => AdditionalServices?.Any() ?? false;

	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>
	/// Fills every localized text through the catalog. Each assignment goes through its notifying
	/// setter, so calling this again with another catalog refreshes all bound texts. Most texts are
	/// uppercased; the not-available text, the price placeholder and the other-services label are
	/// kept as returned.
	/// </summary>
	public void ApplyLocalization(ICatalog catalog)
	{
		NotAvailableLocalizedDescription = catalog.GetString("ND");
		// ToUpper uses the current culture, so casing can vary by locale.
		LoadingLocalizedDescription = catalog.GetString("Caricamento").ToUpper();
		ErrorLocalizedDescription = catalog.GetString("Errore").ToUpper();
		LocalizedPricePlaceholder = catalog.GetString("-,--");
		AvailableLocalizedText = catalog.GetString("Libero").ToUpper();
		MaintenanceLocalizedText = catalog.GetString("Guasto").ToUpper();
		OccupiedLocalizedText = catalog.GetString("Occupato").ToUpper();
		ParkingLocalizedText = catalog.GetString("Sosta").ToUpper();
		FixedLocalizedText = catalog.GetString("Sessione").ToUpper();
		FixedLocalizedDescription = catalog.GetString("Costo fisso per sessione").ToUpper();
		OtherServicesLocalizedText = catalog.GetString("Altri servizi");
	}

	/// <summary>
	/// Raises Status and the availability properties derived from it. Changes made to connector statuses inside the existing collection never
	/// go through the ChargingStations setter, so callers signal them here.
	/// </summary>
	public void RaiseStatusChanged()
	{
		RaisePropertyChanged(nameof(AvailabilityDescription));
		RaisePropertyChanged(nameof(AvailabilityColor));
		// Invokes the event directly. This has the same effect as
		// RaisePropertyChanged(nameof(Status)).
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Status)));
	}

	/// <summary>
	/// Folds connector statuses into one value with a fixed priority. Any Available connector wins.
	/// Otherwise, any Occupied connector wins. Otherwise the result is Maintenance.
	/// </summary>
	private static int? ToAggregateChargingPointStatus(IEnumerable<DisplayConnectorType> connectorTypes)
	{
		if (connectorTypes == null)
			return null;

		var types = connectorTypes.ToList();

		// For example, statuses {Occupied, Maintenance} give Occupied, and {Occupied, Available}
		// give Available. An empty list matches neither Any, so it yields Maintenance, while a
		// null input yields null.
		return types.Any(x => x.Status == (int)ChargingPointStatus.Available) ? (int)ChargingPointStatus.Available : types.Any(x => x.Status == (int)ChargingPointStatus.Occupied) ? (int)ChargingPointStatus.Occupied : (int)ChargingPointStatus.Maintenance;
	}

	/// <summary>
	/// The row shows while loading, on error only when allowError is set, or when the tier has a
	/// price.
	/// </summary>
	private bool HasChargingPrice(DisplayChargingPrice chargingPrice, bool allowError) => IsLoadingChargingPrices || (HadErrorInLoadingChargingPrices && allowError) || chargingPrice != null;

	/// <summary>
	/// Precedence is loading, then error, then the given tier name. GetParkingHeading below applies
	/// the same order.
	/// </summary>
	private string GetChargingHeading(string localizedChargingPriceName) => IsLoadingChargingPrices ? LoadingLocalizedDescription : HadErrorInLoadingChargingPrices ? ErrorLocalizedDescription : localizedChargingPriceName;

	private string GetParkingHeading(string localizedParkingPriceName) => IsLoadingChargingPrices ? LoadingLocalizedDescription : HadErrorInLoadingChargingPrices ? ErrorLocalizedDescription : localizedParkingPriceName;

	/// <summary>
	/// Empty while loading, on error, or when the tier has no price. Otherwise it returns the
	/// tier's EnergyCurrencyPerUnit.
	/// </summary>
	private string GetChargingPriceUnitOfMeasure(DisplayChargingPrice chargingPrice) => IsLoadingChargingPrices || HadErrorInLoadingChargingPrices || chargingPrice == null ? string.Empty : chargingPrice.EnergyCurrencyPerUnit;

	/// <summary>
	/// Also empty when the tier exists but ParkingPrice has no value, so no unit appears without a
	/// parking amount.
	/// </summary>
	private string GetParkingPriceUnitOfMeasure(DisplayChargingPrice chargingPrice) => IsLoadingChargingPrices || HadErrorInLoadingChargingPrices || chargingPrice?.ParkingPrice is null ? string.Empty : chargingPrice.ParkingCurrencyPerUnit;

	/// <summary>
	/// Price is formatted with three decimals in the current culture. For example, 0.59 becomes
	/// "0.590".
	/// </summary>
	private string GetChargingPrice(DisplayChargingPrice chargingPrice) => IsLoadingChargingPrices ? LocalizedPricePlaceholder : HadErrorInLoadingChargingPrices ? string.Empty : chargingPrice?.Price.ToString("N3") ?? NotAvailableLocalizedDescription;

	/// <summary>
	/// Parking amounts use two decimals, so 0.1 becomes "0.10". A missing tier or parking amount
	/// gives an empty string, not the not-available text.
	/// </summary>
	private string GetParkingPrice(DisplayChargingPrice chargingPrice) => IsLoadingChargingPrices ? LocalizedPricePlaceholder : (HadErrorInLoadingChargingPrices || chargingPrice?.ParkingPrice == null) ? string.Empty : chargingPrice.ParkingPrice.Value.ToString("N2");

	/// <summary>
	/// Same shape as GetParkingPrice, reading FixedPrice instead.
	/// </summary>
	private string GetFixedPrice(DisplayChargingPrice chargingPrice) => IsLoadingChargingPrices ? LocalizedPricePlaceholder : (HadErrorInLoadingChargingPrices || chargingPrice?.FixedPrice == null) ? string.Empty : chargingPrice.FixedPrice.Value.ToString("N2");

	/// <summary>
	/// Returns the first fixed price whose presence flag is true, trying standard, then fast, then
	/// ultra fast. It returns an empty string if none is set.
	/// </summary>
	private string GetCollapsedFixedPrice()
	{
		if (HasStandardFixedPrice)
			return StandardFixedPrice;

		if (HasFastFixedPrice)
			return FastFixedPrice;

		return HasUltraFastFixedPrice ? UltraFastFixedPrice : string.Empty;
	}

	private string GetCollapsedParkingPrice()
	{
		if (HasStandardParkingPrice)
			return StandardParkingPrice;

		if (HasFastParkingPrice)
			return FastParkingPrice;

		return HasUltraFastParkingPrice ? UltraFastParkingPrice : string.Empty;
	}

	/// <summary>
	/// Returns the first non-empty validity text among the standard, fast and ultra fast tiers,
	/// uppercased. Any missing level along the chain counts as empty.
	/// </summary>
	private string GetCollapsedParkingPriceValidity()
	{
		if (!string.IsNullOrEmpty(ChargingPrices?.StandardChargingPrice?.ParkingPriceValidityDescription))
			return ChargingPrices.StandardChargingPrice.ParkingPriceValidityDescription.ToUpper();

		if (!string.IsNullOrEmpty(ChargingPrices?.FastChargingPrice?.ParkingPriceValidityDescription))
			return ChargingPrices.FastChargingPrice.ParkingPriceValidityDescription.ToUpper();

		return string.IsNullOrEmpty(ChargingPrices?.UltraFastChargingPrice?.ParkingPriceValidityDescription) ? string.Empty : ChargingPrices.UltraFastChargingPrice.ParkingPriceValidityDescription.ToUpper();
	}

	/// <summary>
	/// Checks the same three tiers in the same order, so it is true exactly when
	/// GetCollapsedParkingPriceValidity returns non-empty.
	/// </summary>
	private bool GetHasCollapsedParkingPriceValidity()
	{
		if (!string.IsNullOrEmpty(ChargingPrices?.StandardChargingPrice?.ParkingPriceValidityDescription))
			return true;

		return !string.IsNullOrEmpty(ChargingPrices?.FastChargingPrice?.ParkingPriceValidityDescription) || !string.IsNullOrEmpty(ChargingPrices?.UltraFastChargingPrice?.ParkingPriceValidityDescription);
	}

	/// <summary>
	/// Obsolete prices are not filtered here, unlike in GetListPrice.
	/// </summary>
	private static bool HasListPrice(DisplayFuelPrice servedPrice, DisplayFuelPrice selfPrice) => servedPrice != null || selfPrice != null;

	/// <summary>
	/// Obsolete prices are first treated as absent. If both remain, the lower one is used, and on a
	/// tie the served price is kept. For example, served 1.899 and self 1.799 give "1.799". Served
	/// 1.899 with an obsolete self gives "1.899".
	/// </summary>
	private string GetListPrice(DisplayFuelPrice servedPrice, DisplayFuelPrice selfPrice)
	{
		// Reassigning the parameters only changes the local copies. The caller's price objects
		// stay untouched.
		if (servedPrice is { IsObsoletePrice: true })
			servedPrice = null;

		if (selfPrice is { IsObsoletePrice: true })
			selfPrice = null;

		decimal? price = null;

		if (servedPrice is not null)
			price = selfPrice is not null ? servedPrice.Price > selfPrice.Price ? selfPrice.Price : servedPrice.Price : servedPrice.Price;
		else if (selfPrice != null)
			price = selfPrice.Price;
		
		// When neither price survives, this returns NotAvailableLocalizedDescription, which is
		// empty until ApplyLocalization has run.
		return price?.ToString("N3") ?? NotAvailableLocalizedDescription;
	}

	/// <summary>
	/// Repeats GetListPrice's choice step for step, returning the chosen price's CurrencyPerUnit,
	/// or an empty string when neither survives.
	/// </summary>
	private static string GetPriceUnitOfMeasure(DisplayFuelPrice servedPrice, DisplayFuelPrice selfPrice)
	{
		if (servedPrice is { IsObsoletePrice: true })
			servedPrice = null;

		if (selfPrice is { IsObsoletePrice: true })
			selfPrice = null;

		var currency = string.Empty;

		if (servedPrice != null)
			currency = selfPrice != null ? servedPrice.Price > selfPrice.Price ? selfPrice.CurrencyPerUnit : servedPrice.CurrencyPerUnit : servedPrice.CurrencyPerUnit;
		else if (selfPrice != null)
			currency = selfPrice.CurrencyPerUnit;

		return currency;
	}

	/// <summary>
	/// Every notification in this class goes through here. A handler that throws will stop the
	/// setter before it raises its remaining names.
	/// </summary>
	protected void RaisePropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

	/// <summary>
	/// CallerMemberName fills in the calling member's name, so a property accessor can call this
	/// with no argument.
	/// </summary>
	protected void OnPropertyChanged([CallerMemberName] string propertyName = null) => RaisePropertyChanged(propertyName);
}
