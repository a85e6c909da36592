/*
 * Describes a station lookup; IsSameAs compares two queries field by field and returns false at
 * the first mismatch, so only a query that passes every check, ending with location, counts as the
 * same.
 */
using System.Collections.Immutable;
using Microsoft.Maui.Devices.Sensors;

namespace MelteZo.Model;

public readonly struct ServiceStationQuery
{
    private Location Location { get; }
    private double? Distance { get; }
    private int Page { get; }
    private string Name { get; }
    private ImmutableArray<string> FuelBrandIds { get; }
    private string FuelTypeId { get; }

    public bool IsSameAs(ServiceStationQuery query)
    {
        // Both distances must be null, or both present and within 0.001 of each other; e.g. 5.0
        // and 5.0005 match.
        if (query.Distance is not null)
        {
            if (Distance is null)
            {
                return false;
            }
        }

        if (query.Distance is null)
        {
            if (Distance is not null)
            {
                return false;
            }
        }

        if (Distance is not null)
        {
            if (query.Distance is not null)
            {
                if (Math.Abs(query.Distance.Value - Distance.Value) > 0.001)
                {
                    return false;
                }
            }
        }

        if (Page != query.Page)
        {
            return false;
        }

        if (Name != query.Name)
        {
            return false;
        }

        if (FuelTypeId != query.FuelTypeId)
        {
            return false;
        }

        if (FuelBrandIds.IsDefaultOrEmpty != query.FuelBrandIds.IsDefaultOrEmpty)
        {
            return false;
        }

        // Both arrays are non-empty here, so Count() cannot hit a default array; equal length and
        // each id present in the other ignores order.
        if (!FuelBrandIds.IsDefaultOrEmpty)
        {
            if (FuelBrandIds.Length != query.FuelBrandIds.Count())
            {
                return false;
            }

            if (FuelBrandIds.Any(fuelBrandId => !query.FuelBrandIds.Any(b => b == fuelBrandId)))
            {
                return false;
            }
        }

        var dist = query.Location.CalculateDistance(Location, DistanceUnits.Kilometers);

        // Counts locations up to 0.1 km apart as the same; a NaN distance also passes, since NaN >
        // 0.1 is false.
        return !(dist > 0.1);
    }
}
