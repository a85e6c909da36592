/*
 * Pairs a route service station with a string id; both properties stay settable after
 * construction.
 */
using MelteZo.Model.Core;

namespace MelteZo.Model;

public class FirebaseServiceStation
{
    public string Id { get; set; }
    public RouteServiceStation Station { get; set; }

    public FirebaseServiceStation(string id, RouteServiceStation station)
    {
        Id = id;
        Station = station;
    }
}
