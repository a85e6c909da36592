// Stands in for Google's Maps web APIs: the geometry behind the directions — great-circle
// distances, points along a great circle, and Google's encoded polyline format.
using System.Globalization;
using System.Text;

namespace GoogleMapsApi;

public readonly record struct Point(double Lat, double Lng)
{
    /// <summary>
    /// "lat,lng" with a dot as decimal separator; null when the text is not such a pair.
    /// </summary>
    public static Point? Parse(string? text)
    {
        var parts = text?.Split(',');
        if (parts is not { Length: 2 } ||
            !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat) ||
            !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lng) ||
            lat is < -90 or > 90 || lng is < -180 or > 180)
            return null;

        return new Point(lat, lng);
    }
}

public static class Geo
{
    private const double EarthRadiusM = 6371008.8;

    public static double DistanceM(Point a, Point b) => EarthRadiusM * AngularDistance(a, b);

    /// <summary>
    /// The points from a to b along the great circle, both ends included, at most stepM apart.
    /// </summary>
    public static List<Point> Interpolate(Point a, Point b, double stepM)
    {
        var delta = AngularDistance(a, b);
        var count = Math.Max(1, (int)Math.Ceiling(delta * EarthRadiusM / stepM));
        var points = new List<Point> { a };
        if (delta == 0)
        {
            points.Add(b);
            return points;
        }

        double lat1 = Rad(a.Lat), lng1 = Rad(a.Lng), lat2 = Rad(b.Lat), lng2 = Rad(b.Lng);
        for (var i = 1; i < count; i++)
        {
            var f = (double)i / count;
            var wa = Math.Sin((1 - f) * delta) / Math.Sin(delta);
            var wb = Math.Sin(f * delta) / Math.Sin(delta);
            var x = wa * Math.Cos(lat1) * Math.Cos(lng1) + wb * Math.Cos(lat2) * Math.Cos(lng2);
            var y = wa * Math.Cos(lat1) * Math.Sin(lng1) + wb * Math.Cos(lat2) * Math.Sin(lng2);
            var z = wa * Math.Sin(lat1) + wb * Math.Sin(lat2);
            points.Add(new Point(Deg(Math.Atan2(z, Math.Sqrt(x * x + y * y))), Deg(Math.Atan2(y, x))));
        }
        points.Add(b);
        return points;
    }

    /// <summary>
    /// Google's encoded polyline: each coordinate in 1e-5 degrees as the difference from the
    /// previous one, zig-zag encoded and written in 5-bit chunks plus 63, lowest chunk first.
    /// </summary>
    public static string Encode(IEnumerable<Point> points)
    {
        var text = new StringBuilder();
        long lastLat = 0, lastLng = 0;
        foreach (var point in points)
        {
            var lat = (long)Math.Round(point.Lat * 1e5);
            var lng = (long)Math.Round(point.Lng * 1e5);
            EncodeValue(text, lat - lastLat);
            EncodeValue(text, lng - lastLng);
            lastLat = lat;
            lastLng = lng;
        }
        return text.ToString();
    }

    private static void EncodeValue(StringBuilder text, long value)
    {
        var rest = value < 0 ? ~(value << 1) : value << 1;
        while (rest >= 0x20)
        {
            text.Append((char)((0x20 | (rest & 0x1f)) + 63));
            rest >>= 5;
        }
        text.Append((char)(rest + 63));
    }

    private static double AngularDistance(Point a, Point b)
    {
        var dLat = Rad(b.Lat - a.Lat);
        var dLng = Rad(b.Lng - a.Lng);
        var h = Math.Pow(Math.Sin(dLat / 2), 2) +
                Math.Cos(Rad(a.Lat)) * Math.Cos(Rad(b.Lat)) * Math.Pow(Math.Sin(dLng / 2), 2);
        return 2 * Math.Asin(Math.Min(1, Math.Sqrt(h)));
    }

    private static double Rad(double degrees) => degrees * Math.PI / 180;

    private static double Deg(double radians) => radians * 180 / Math.PI;
}
