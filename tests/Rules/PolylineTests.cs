/*
 * Checks that DtoPolyline turns an encoded points string into its decoded locations.
 */
using MelteZo.Dto;
using Xunit;

namespace MelteZo.Tests.Rules;

public class PolylineTests
{
    [Fact]
    public void AnEncodedPolylineDecodesToItsPoints()
    {
        // Google's documented example of its encoded polyline format.
        var polyline = new DtoPolyline { points = "_p~iF~ps|U_ulLnnqC_mqNvxq`@" };

        // Three points must come out in encoded order, each matching exactly.
        Assert.Collection(polyline.Locations,
            first => Assert.Equal((38.5, -120.2), (first.Latitude, first.Longitude)),
            second => Assert.Equal((40.7, -120.95), (second.Latitude, second.Longitude)),
            third => Assert.Equal((43.252, -126.453), (third.Latitude, third.Longitude)));
    }
}
