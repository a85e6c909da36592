/*
 * Immutable street-and-city address that always reports the same geocoder constant and derives its
 * id and name from both parts, so "Main St" and "Town" give id "Main St*Town".
 */
using MelteZo.Model.Core;

namespace MelteZo.Model;

public readonly struct MelteZoAddress : Address
{
    public const string MelteZoGeocoder = "MelteZoGeocoder";

    public string Street { get; }
    public string City { get; }
    
    public MelteZoAddress(string street, string city)
    {
        Street = street;
        City = city;
    }
    
    public string Geocoder => MelteZoGeocoder;
    public string Id => Street + '*' + City;
    public string Name => Street + " " + City;
}
