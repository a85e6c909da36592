// Starts the app as an Android phone would (see Phone), waits until the first screen has settled,
// prints what it shows and what the app handed over to other apps, and exits.
// Options: --data <folder> --language <culture> --config <uri> --web <uri> --maps <uri>
//          --location <lat,lng|off> --location-permission <granted|denied> --biometry <none|fingerprint|face>
using System.Globalization;
using Host;
using Microsoft.Maui.Devices.Sensors;

var settings = new PhoneSettings();
for (var i = 0; i + 1 < args.Length; i += 2)
{
    var value = args[i + 1];
    switch (args[i])
    {
        case "--data": settings.DataFolder = value; break;
        case "--language": settings.Language = value; break;
        case "--config": settings.RemoteConfigurationUri = value; break;
        case "--web": settings.WebPagesBaseUri = value; break;
        case "--maps": settings.GoogleMapsApiRoot = value; break;
        case "--location-permission": settings.IsLocationPermissionGranted = value == "granted"; break;
        case "--biometry": settings.Biometry = value; break;
        case "--location":
            settings.Location = value == "off" ? null : new Location(
                double.Parse(value.Split(',')[0], CultureInfo.InvariantCulture),
                double.Parse(value.Split(',')[1], CultureInfo.InvariantCulture));
            break;
        default: Console.Error.WriteLine($"Unknown option {args[i]}"); return 2;
    }
}

var phone = await Phone.Start(settings);
Console.WriteLine(await phone.DescribeScreen());
return 0;
