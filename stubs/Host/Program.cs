// Starts the app as an Android phone would (see Phone), waits until the first screen has settled,
// prints what it shows, then plays the user with the commands it reads from its input, one a line,
// printing the screen after each, until the input ends:
//   screen | tap <text> | type <n> <text> (the n-th entry shown) | tab <n> | pin <n> (the n-th pin
//   of the map shown) | pick <text> (an item of the action sheet shown) | toggle <n> (the n-th switch
//   shown) | web <url> (the page of the web view shown navigates there) | resume | events |
//   icon <image file> (the icon shown) | check <n> (the n-th check box shown) | drag <lat,lng> (the map)
//   | swipe <n> (the cards carousel shown to its n-th card) | scroll (the list shown to its end)
// Options: --data <folder> --language <culture> --config <uri> --web <uri> --maps <uri>
//          --location <lat,lng|off> --location-permission <granted|denied> --biometry <none|fingerprint|face>
using System.Globalization;
using Host;
using Microsoft.Maui.Controls;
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

while (Console.ReadLine() is { } line)
{
    var words = line.Trim().Split(' ', 2);
    var argument = words.Length > 1 ? words[1] : "";
    try
    {
        switch (words[0])
        {
            case "": continue;
            case "screen": break;
            case "tap": await phone.TapText(argument); break;
            case "type":
                var entry = await phone.Looper.Run(() => Task.FromResult(phone.FindAll<Entry>().ElementAt(int.Parse(argument.Split(' ', 2)[0]) - 1)));
                await phone.Type(entry, argument.Split(' ', 2).ElementAtOrDefault(1) ?? "");
                break;
            case "tab": await phone.SelectTab(int.Parse(argument) - 1); break;
            case "pin":
                var map = await phone.Looper.Run(() => Task.FromResult(phone.Find<Maui.GoogleMaps.Map>()));
                await phone.Looper.Run(() => map.SendPinClicked(map.Pins.ElementAt(int.Parse(argument) - 1)));
                await phone.Settle();
                break;
            case "pick":
                var sheet = Android.App.AlertDialog.LastShown!;
                await phone.Looper.Run(() => sheet.ClickItem(sheet.Items.ToList().IndexOf(argument)));
                await phone.Settle();
                break;
            case "toggle": await phone.Toggle(await phone.Looper.Run(() => Task.FromResult(phone.FindAll<Switch>().ElementAt(int.Parse(argument) - 1)))); break;
            case "web": await phone.NavigateWebView(argument); break;
            case "swipe":
                await phone.Looper.Run(() => phone.Find<PanCardView.CardsView>().SwipeTo(int.Parse(argument) - 1));
                await phone.Settle();
                break;
            case "scroll": await phone.ScrollToEnd(); break;
            case "resume": await phone.Resume(); break;
            case "icon": await phone.Tap(await phone.Looper.Run(() => Task.FromResult(phone.FindIcon(argument)))); break;
            case "check":
                await phone.Tap(await phone.Looper.Run(() => Task.FromResult(phone.FindAll<CheckBox>().ElementAt(int.Parse(argument) - 1))));
                break;
            case "drag":
                await phone.DragMap(new Maui.GoogleMaps.Position(
                    double.Parse(argument.Split(',')[0], CultureInfo.InvariantCulture),
                    double.Parse(argument.Split(',')[1], CultureInfo.InvariantCulture)));
                break;
            case "events": Console.WriteLine(Phone.DescribeReports()); continue;
            default: Console.Error.WriteLine($"Unknown command {words[0]}"); continue;
        }
    }
    catch (Exception exception)
    {
        Console.Error.WriteLine($"{line}: {exception.Message}");
    }
    Console.WriteLine(await phone.DescribeScreen());
}

Console.WriteLine(Phone.DescribeReports());
return 0;
