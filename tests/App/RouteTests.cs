/*
 * Drives the app through a simulated phone to plan routes and check the stations found along them.
 * Each test starts a fresh World and reaches DirectionPage, either from a searched place's row or
 * from the directions icon. It then sets the stages, the fuel or connector filters and an optional
 * range, taps the show button, and inspects the ItineraryComponent's map and carousel. Every read
 * of the UI tree goes through phone.Read. Until polls a condition rather than waiting a fixed
 * time. Stations checks the carousel against the map pins, so every test that uses it also asserts
 * that the two lists agree in order.
 */
using Host;
using MelteZo.Model;
using MelteZo.Ux;
using MelteZo.Vue;
using Microsoft.Maui.Controls;
using Xunit;

namespace MelteZo.Tests.App;

/// <summary>
/// A route with stages and the stations along it: DirectionPage, its stage search, and
/// the itinerary drawn from the Directions stand-in with the backend's stations.
/// </summary>
public class RouteTests
{
    /// <summary>
    /// IsEnabled and every TapText(Show) find the button by this exact text, so a change to the
    /// button's label must be made here too.
    /// </summary>
    private const string Show = "MOSTRA L'ITINERARIO";

    [Fact]
    public async Task ARouteToAPlaceFoundInTheSearchListsTheStationsAlongItWithTheirFuelPrice()
    {
        // await using disposes the started world when the test ends, including when an assert
        // throws.
        await using var world = await World.Start();
        var phone = world.Phone;

        // The stations tab's search finds Bologna; its row offers the route there.
        await phone.Type(await phone.Read(() => phone.Find<Entry>()), "Bologna");
        // The search row shows the place with its distance, written with a comma decimal as the
        // screen formats it.
        Assert.Contains("Città Metropolitana di Bologna 200,7 km", await phone.DescribeScreen());
        // The row's arrow icon opens the planner with the device position as the first stage and
        // the place as the second, as the next assert shows.
        await phone.Tap(await Icon(phone, "arrow_top_left.png"));
        Assert.Equal(["La tua posizione", "Bologna, Città Metropolitana di Bologna"], await Stages(phone));

        // A stage added with the device's position, then removed; two stages swap.
        await phone.TapText("Aggiungi tappa");
        Assert.IsType<AddNewDirectionStageComponent>(phone.Foremost);
        await phone.TapText("La tua posizione");
        Assert.Equal(["La tua posizione", "Bologna, Città Metropolitana di Bologna", "La tua posizione"], await Stages(phone));
        // Every stage row carries the same gray close icon, so Last() picks the one on the stage
        // just appended.
        await phone.Tap(await phone.Read(() => phone.FindAll<Image>().Last(i => IsFile(i.Source, "close_icon_gray"))));
        // The swap reverses the two stages. The second tap restores the order, so the route runs
        // from the position to the place.
        await phone.TapText("⇅");
        Assert.Equal(["Bologna, Città Metropolitana di Bologna", "La tua posizione"], await Stages(phone));
        await phone.TapText("⇅");

        // A fuel filter keeps the route in fuel mode, which the "€/l" unit asserted below depends
        // on.
        await phone.TapText("Diesel");
        await phone.TapText(Show);
        var map = await Itinerary(phone);

        // The route is the map's only polyline. Its first point must match the start and its last
        // point the destination, each to three decimals.
        var route = await phone.Read(() => map.Polylines.Single().Positions.ToList());
        Assert.Equal(45.4642, route.First().Latitude, 3);
        Assert.Equal(11.3426, route.Last().Longitude, 3);
        var stations = await Stations(phone, map);
        Assert.Equal(["Q8 Milano Navigli", "Veltalix Milano Centrale", "Esso Milano Fiera", "IP Milano Lambrate",
            "Brianza Petroli Sesto", "Q8 Bologna Borgo Panigale", "Veltalix Bologna Stalingrado"], stations.Select(s => s.Name));
        // The carousel must already be sorted by Distance. Comparing it with its own OrderBy
        // catches any station placed out of order.
        Assert.Equal(stations.OrderBy(s => s.Distance), stations);
        Assert.All(stations, s => Assert.Equal("€/l", s.ItineraryCarouselPriceUnit));

        // A station of the list is shown on the map with its detail; its address opens the maps app.
        await phone.TapText("Veltalix Bologna Stalingrado");
        // VisibleRegion is nullable. The ! relies on the tap having centred the map on the
        // station's coordinates.
        var center = await phone.Read(() => map.VisibleRegion!.Center);
        Assert.Equal(44.5130, center.Latitude, 3);
        Assert.Equal(11.3600, center.Longitude, 3);
        await phone.TapText("Via Stalingrado 55, Bologna");
        // Launchers.Opened logs each launched request. The maps entry combines the station's
        // coordinates with its name.
        Assert.Contains("maps 44.513,11.36 Veltalix Bologna Stalingrado", phone.Launchers.Opened);
        var tapped = stations.Single(s => s.Name == "Veltalix Bologna Stalingrado");
        // The list price is shown with a comma decimal separator and three decimals, next to the
        // unit.
        Assert.Equal(("1,719", "€/l"), (tapped.ItineraryCarouselListPrice, tapped.ItineraryCarouselPriceUnit));

        // A station's pin dims the others; tapping the position's pin gives each its own back.
        await phone.Looper.Run(() => map.SendPinClicked(map.Pins.First(p => p.Type == Maui.GoogleMaps.PinType.Place)));
        await phone.Looper.Run(() => map.SendPinClicked(map.Pins.First(p => p.Type != Maui.GoogleMaps.PinType.Place)));
        // Settle lets the pin icon swaps caused by the two clicks finish before the pins'
        // BundleName values are read.
        await phone.Settle();
        Assert.DoesNotContain("transparent_pin", await phone.Read(() => map.Pins.Select(p => p.Icon.BundleName).ToList()));
    }

    [Fact]
    public async Task AnEvRouteListsTheChargingStationsWithTheChosenConnectorWhereTheRangeRunsOut()
    {
        await using var world = await World.Start();
        var phone = world.Phone;

        // This icon switches the stations tab to EV mode. The speed and connector choices that
        // follow belong to that mode.
        await phone.Tap(await Icon(phone, "nearby_page_fuel_mode.png"));
        await phone.Tap(await Icon(phone, "icon_directions.png"));
        // EmptyStage finds the label bound to the still-empty destination slot; tapping it opens
        // the stage picker.
        await phone.Tap(await EmptyStage(phone));
        await ChooseStage(phone, "Bologna", "Bologna, Città Metropolitana di Bologna, Italia");
        await phone.TapText("Ultra rapida");
        await phone.TapText("CCS Combo 2");
        await phone.TapText("25 km");
        // In EV mode the range is required.
        Assert.False(await IsEnabled(phone));
        // This entry holds the range. Typing 190 is what enables the button again in EV mode.
        await phone.Type(await phone.Read(() => phone.Find<Entry>()), "190");
        await phone.TapText(Show);
        var map = await Itinerary(phone);

        // With a 190 km range, a 25 km radius and the chosen connector, exactly one charging
        // station matches.
        var station = Assert.Single(await Stations(phone, map));
        Assert.Equal("Veltalix Bologna Stalingrado", station.Name);
        // The price can arrive after the carousel does, so Until polls for it rather than
        // asserting at once.
        await Until(phone, () => station.ItineraryCarouselListPrice == "0,690");
        Assert.Equal("€/kWh", station.ItineraryCarouselPriceUnit);
    }

    [Fact]
    public async Task WithARangeTheStationsAreThoseAroundThePointWhereItRunsOut()
    {
        await using var world = await World.Start();
        var phone = world.Phone;

        await phone.Tap(await Icon(phone, "icon_directions.png"));
        await phone.Tap(await EmptyStage(phone));
        await ChooseStage(phone, "Bologna", "Bologna, Città Metropolitana di Bologna, Italia");
        await phone.Type(await phone.Read(() => phone.Find<Entry>()), "190");
        await phone.TapText("25 km");
        await phone.TapText(Show);
        var map = await Itinerary(phone);

        // Only stations within 25 km of the point where 190 km of range runs out are listed, in
        // carousel order.
        Assert.Equal(["Q8 Bologna Borgo Panigale", "Veltalix Bologna Stalingrado", "IP Bologna San Lazzaro"], (await Stations(phone, map)).Select(s => s.Name));
        var circle = await phone.Read(() => map.Circles.Single());
        // The 25 km filter appears as the circle's radius in meters: 25 × 1000 = 25000.
        Assert.Equal(25000, circle.Radius.Meters);
        var start = new Microsoft.Maui.Devices.Sensors.Location(45.4642, 9.19);
        // The circle's centre is checked by its straight-line distance from the starting position,
        // which must fall between 190 and 191.5 km.
        Assert.InRange(start.CalculateDistance(circle.Center.Latitude, circle.Center.Longitude, Microsoft.Maui.Devices.Sensors.DistanceUnits.Kilometers), 190, 191.5);
        // The header summary counts the listed stations and repeats the range.
        Assert.Contains("3 stazioni di servizio · Autonomia 190 km", await phone.DescribeScreen());
    }

    [Fact]
    public async Task TheButtonStaysDisabledWithoutTwoStagesOrWithABadRange()
    {
        await using var world = await World.Start();
        var phone = world.Phone;

        await phone.Tap(await Icon(phone, "icon_directions.png"));
        var range = await phone.Read(() => phone.Find<Entry>());
        await phone.Type(range, "220");
        // A valid range is not enough: with only the position as a stage, the button stays
        // disabled.
        Assert.False(await IsEnabled(phone));

        await phone.Tap(await EmptyStage(phone));
        await ChooseStage(phone, "Bologna", "Bologna, Città Metropolitana di Bologna, Italia");
        Assert.True(await IsEnabled(phone));
        // Each value, which is not a number, is zero, or is too large, must disable the button.
        // The text is passed as the assert message so a failure names the culprit.
        foreach (var text in new[] { "abc", "0", "1000" })
        {
            await phone.Type(range, text);
            Assert.False(await IsEnabled(phone), text);
        }
        // A tap on the disabled button must not navigate, so the planner stays foremost.
        await phone.TapText(Show);
        Assert.IsType<DirectionComponent>(phone.Foremost);

        // Empty is allowed in fuel mode.
        await phone.Type(range, "");
        Assert.True(await IsEnabled(phone));
    }

    [Fact]
    public async Task ARouteThatCantBeCalculatedShowsTheFailurePopup()
    {
        await using var world = await World.Start();
        var phone = world.Phone;

        // A place for which the route calculation fails.
        await phone.Type(await phone.Read(() => phone.Find<Entry>()), "New York");
        await phone.Tap(await Icon(phone, "arrow_top_left.png"));
        await phone.TapText(Show);

        // On failure the app falls back to the stations component and shows the error popup's
        // text.
        Assert.IsType<ServiceStationsComponent>(phone.Foremost);
        Assert.Contains("Si è verificato un errore durante il calcolo del percorso. Riprova più tardi.", await phone.DescribeScreen());
    }

    [Fact]
    public async Task TheChosenFiltersAreKeptForTheNextRoute()
    {
        await using var world = await World.Start();
        var phone = world.Phone;

        await phone.Tap(await Icon(phone, "icon_directions.png"));
        await phone.Tap(await EmptyStage(phone));
        await ChooseStage(phone, "Bologna", "Bologna, Città Metropolitana di Bologna, Italia");
        await phone.Type(await phone.Read(() => phone.Find<Entry>()), "190");
        await phone.TapText("25 km");
        await phone.TapText("Metano");
        await phone.TapText(Show);
        await Itinerary(phone);
        // The blue close icon leaves the itinerary and returns to the stations tab.
        await phone.Tap(await Icon(phone, "close_icon_blue.png"));

        await phone.Tap(await Icon(phone, "icon_directions.png"));
        // Within the same run, the planner reopens with the typed range and with both filters as
        // they were left.
        Assert.Equal("190", (await phone.Read(() => phone.Find<Entry>())).Text);
        Assert.Equal(["25 km", "Metano"], await Selected(phone, "DistanceFiltersPanelContent", "FuelFiltersPanelContent"));

        // The fuel type is the utilizer's and outlives the app.
        await world.Restart();
        phone = world.Phone;
        await phone.Tap(await Icon(phone, "icon_directions.png"));
        // After the restart only the fuel choice survives; the distance filter falls back to 10
        // km.
        Assert.Equal(["10 km", "Metano"], await Selected(phone, "DistanceFiltersPanelContent", "FuelFiltersPanelContent"));
    }

    /// <summary>
    /// The suggestion is tapped by its exact text, which carries a country suffix that the stage
    /// names lack.
    /// </summary>
    private static async Task ChooseStage(Phone phone, string query, string place)
    {
        Assert.IsType<AddNewDirectionStageComponent>(phone.Foremost);
        await phone.Type(await phone.Read(() => phone.Find<Entry>()), query);
        await phone.TapText(place);
    }

    /// <summary>
    /// Waits until the stations along the route are shown.
    /// </summary>
    private static async Task<ItineraryMap> Itinerary(Phone phone)
    {
        // If the itinerary is not in front, the test fails with a description of whatever screen
        // is showing.
        if (phone.Foremost is not ItineraryComponent) Assert.Fail(await phone.DescribeScreen());
        // The header and the map appear after the route is computed, so both are polled for before
        // the map is returned.
        await Until(phone, () => phone.FindAll<ItineraryHeader>().Any() && phone.FindAll<ItineraryMap>().Any());
        return await phone.Read(() => phone.Find<ItineraryMap>());
    }

    /// <summary>
    /// The stations of the carousel, in its order, as their pins on the map carry them.
    /// </summary>
    private static Task<List<DisplayServiceStation>> Stations(Phone phone, ItineraryMap map) => phone.Read(() =>
    {
        // Each carousel item wraps its station in a property named Item, read here through
        // reflection. An item without that property makes the ! dereference throw.
        var stations = phone.Find<ItineraryServiceStations>().ItemsSource.Cast<object>()
            .Select(item => (DisplayServiceStation)item.GetType().GetProperty("Item")!.GetValue(item)!).ToList();
        // OfType keeps only the pins tagged with a station, such as dropping the position pin. The
        // remaining pins must match the carousel one for one, in the same order.
        Assert.Equal(stations, map.Pins.Select(p => p.Tag).OfType<DisplayServiceStation>());
        return stations;
    });

    /// <summary>
    /// The label is matched by its binding context, an itinerary place whose IsEmpty is true, so
    /// its displayed text does not matter.
    /// </summary>
    private static Task<Label> EmptyStage(Phone phone) =>
        phone.Read(() => phone.Find<Label>(l => l.BindingContext is DisplayItineraryPlace { IsEmpty: true }));

    /// <summary>
    /// Casting the screen to DirectionPage throws unless the planner is the screen in front.
    /// </summary>
    private static Task<string[]> Stages(Phone phone) =>
        phone.Read(() => ((DirectionPage)phone.Screen()).GetStages().Select(s => s.ItineraryDenomination).ToArray());

    /// <summary>
    /// Returns one name per panel, in the order the panels are given. Single throws if a panel has
    /// no selection or more than one.
    /// </summary>
    private static Task<string[]> Selected(Phone phone, params string[] panels) =>
        phone.Read(() => panels.Select(p => phone.Screen().FindByName<FiltersPanelContent>(p).GetCurrentSelection().Single().Name).ToArray());

    private static Task<bool> IsEnabled(Phone phone) =>
        phone.Read(() => phone.Find<Button>(b => b.Text == Show).IsEnabled);

    private static Task<Image> Icon(Phone phone, string file) => phone.Read(() => phone.FindIcon(file));

    /// <summary>
    /// The file name must match exactly, extension included, so "close_icon_gray" only matches a
    /// source set without an extension.
    /// </summary>
    private static bool IsFile(ImageSource source, string file) => source is FileImageSource f && f.File == file;


    /// <summary>
    /// Polls up to 100 times at 100 ms, about ten seconds. It then reads the condition once more so
    /// that a timeout fails as an assert instead of passing silently.
    /// </summary>
    private static async Task Until(Phone phone, Func<bool> condition)
    {
        for (var attempt = 0; attempt < 100 && !await phone.Read(condition); attempt++)
            await Task.Delay(100);
        Assert.True(await phone.Read(condition));
    }
}
