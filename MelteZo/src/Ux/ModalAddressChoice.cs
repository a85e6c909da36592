using Maui.GoogleMaps;
using MelteZo.Model;
using MelteZo.Model.Core;

namespace MelteZo.Ux;

/// <summary>
/// An address the search bar offers as the target of a search: its full text and where it is.
/// </summary>
public class ModalAddressChoice
{
    public ModalAddressChoice(AddressItem item, Position position)
    {
        Item = item;
        Position = position;
    }

    public AddressItem Item { get; }

    public Position Position { get; }

    /// <summary>
    /// A list without a row template for choices shows this text.
    /// </summary>
    public override string ToString() => Item.AddressComplete;

    /// <summary>
    /// One choice for each entity that has both coordinates, in the order given. A place is
    /// written as its address and municipality, e.g. "Via Roma 1, Milano"; any other entity as
    /// its address.
    /// </summary>
    public static List<ModalAddressChoice> FromGeotaggedEntities(IEnumerable<GeotaggedEntity> geotaggedEntities)
    {
        return geotaggedEntities
            .Where(entity => entity.Latitude.HasValue && entity.Longitude.HasValue)
            .Select(entity => new ModalAddressChoice(
                new AddressItem(entity is DisplayPlace place ? $"{place.Address}, {place.Municipality}" : entity.Address),
                new Position(entity.Latitude!.Value, entity.Longitude!.Value)))
            .ToList();
    }

    public class AddressItem
    {
        public AddressItem(string addressComplete)
        {
            AddressComplete = addressComplete;
        }

        public string AddressComplete { get; }
    }
}
