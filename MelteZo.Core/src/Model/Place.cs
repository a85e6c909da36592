/*
 * Immutable place with an id, a name, a secondary description, optional coordinates and an
 * optional distance; the With methods return copies that change only the coordinates or the name.
 */
namespace MelteZo.Model;

public readonly struct Place
{
    public string Id { get; }
    public string Name { get; }
    public string SubSpecification { get; }
    public double? Latitude { get; }
    public double? Longitude { get; }
    public double? Distance { get; }
    /// <summary>
    /// Joins with '*', so Name "Rome" and SubSpecification "Lazio" give "Rome*Lazio".
    /// </summary>
    public string NameAndSubspecification => $"{Name}*{SubSpecification}";

    public Place(string id, string name, string subSpecification, double? latitude, double? longitude, double? distance = null)
    {
        Id = id;
        Name = name;
        SubSpecification = subSpecification;
        Latitude = latitude;
        Longitude = longitude;
        Distance = distance;
    }

    /// <summary>
    /// Id, Name, SubSpecification and Distance carry over unchanged.
    /// </summary>
    public Place WithLatitudeAndLongitude(double? latitude, double? longitude) =>
        new(Id, Name, SubSpecification, latitude, longitude, Distance);

    public Place WithName(string name) =>
        new(Id, name, SubSpecification, Latitude, Longitude, Distance);
}
