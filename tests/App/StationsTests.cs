/*
 * Drives the app's stations tab end to end through a simulated phone against locally started
 * servers, reading what the screen shows instead of inspecting app state. Each test starts a
 * World, finds views with Find or phone.Find, and acts with taps, typing, map drags or pin clicks.
 * Every read of the view tree goes through phone.Read, and most actions are followed by asserting
 * on visible texts. Three helpers narrow those texts. Texts takes every visible text under an
 * element, Shown keeps only the expected station names in their on-screen order, and Find picks
 * the element whose text matches exactly. Restarting a World keeps the phone's data folder, which
 * is what lets settings and choices survive into the next start.
 */
using System.Globalization;
using Host;
using Maui.GoogleMaps;
using MelteZo.Ux;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using Xunit;

namespace MelteZo.Tests.App;

/// <summary>
/// The stations tab: the stations near the device or an address, their order, filters, charging
/// stations, the detail panel, the search bar, the no-location state and the disclaimer.
/// </summary>
public class StationsTests
{
    /// <summary>
    /// Milan station names in the order the panel lists them at start, nearest first; Shown returns
    /// them in this exact order when no filter or sort is applied.
    /// </summary>
    static readonly string[] MilanStations =
        ["Q8 Milano Navigli", "Veltalix Milano Centrale", "Esso Milano Fiera", "IP Milano Lambrate", "Brianza Petroli Sesto"];

    /// <summary>
    /// Bologna station names in the order the panel lists them after picking the Bologna search
    /// result; a different map center can reorder them.
    /// </summary>
    static readonly string[] BolognaStations =
        ["Veltalix Bologna Stalingrado", "Q8 Bologna Borgo Panigale", "IP Bologna San Lazzaro"];

    [Fact]
    public async Task TheNearbyStationsAreListedAndPinnedNearestOrCheapestFirst()
    {
        await using var world = await World.Start();
        var phone = world.Phone;
        // Views are looked up inside phone.Read, like every access to the view tree in these
        // tests.
        var panel = await phone.Read(() => phone.Find<NearbyPagePanel>());
        var map = await phone.Read(() => phone.Find<NearbyPageMap>());

        // Shown drops every text that is not one of the given names, so the equality checks both
        // which stations are present and their order.
        Assert.Equal(MilanStations, await Shown(phone, panel, MilanStations));
        // Pin tags are station ids and follow the list order; the other tests tie 102 to the first
        // station and 103 to the fourth.
        Assert.Equal(["102", "101", "104", "103", "106"], await phone.Read(() => map.Pins.Select(p => (string)p.Tag!).ToArray()));
        var texts = await Texts(phone, panel);
        // SkipWhile skips to the first station's row, and the next six texts are its name,
        // distance, unit, address, fuel and price. The comma decimals show the Italian number
        // format, with one decimal for kilometres and three for the price.
        Assert.Equal(["Q8 Milano Navigli", "1,8", "Km", "Viale Gorizia 20, Milano", "BENZINA", "1,799"], texts.SkipWhile(t => t != "Q8 Milano Navigli").Take(6));

        // Cheapest petrol first.
        await phone.TapText("Più economiche");
        // Choosing the fuel decides which price the cheapest-first order compares.
        await phone.Tap(await Find(phone, panel, "Benzina"));
        Assert.Equal(["Brianza Petroli Sesto", "IP Milano Lambrate", "Q8 Milano Navigli", "Esso Milano Fiera", "Veltalix Milano Centrale"],
            await Shown(phone, panel, MilanStations));

        // Switching back to nearest-first restores the starting order, so the sort is applied to
        // the same results without a new search.
        await phone.TapText("Più vicine");
        Assert.Equal(MilanStations, await Shown(phone, panel, MilanStations));

        // Where there is none.
        await world.Restart(settings => settings.Location = new Location(41.9028, 12.4964));
        // After the restart the device sits where the seed data has no station, and the empty
        // message replaces the list.
        Assert.Contains("Nessuna stazione di servizio trovata", await world.Phone.DescribeScreen());
    }

    [Fact]
    public async Task ABackendThatDoesNotAnswerIsToldAndRetriedOnceItAnswers()
    {
        // Without the location permission the start waits on the disclosure popup, with the
        // configuration already read; the stations are searched once it is closed.
        await using var world = await World.Start(settings => settings.IsLocationPermissionGranted = false);
        var phone = world.Phone;
        // The backend goes down after the configuration is read but before the stations are
        // searched, so the failure comes from the stations request.
        await world.StopBackend();
        await phone.TapText("No grazie");
        // The failure message appears only after the popup is dismissed, because the search starts
        // then.
        Assert.Contains("Caricamento non riuscito", await phone.DescribeScreen());

        await world.StartBackend();
        // The retry icon repeats the stations search against the backend, which is running again
        // on the same port.
        await TapIcon(phone, "retry_icon.png");

        var screen = await phone.DescribeScreen();
        Assert.DoesNotContain("Caricamento non riuscito", screen);
        Assert.Contains("Q8 Milano Navigli", screen);
    }

    [Fact]
    public async Task FiltersSearchAgainAndAreKeptForTheNextStart()
    {
        await using var world = await World.Start();
        var phone = world.Phone;

        // This selects GPL, opens the distance option and picks 5 km. Only one seeded station
        // matches both.
        await ApplyFilters(phone, "GPL", "Distanza", "5 km");
        var panel = await phone.Read(() => phone.Find<NearbyPagePanel>());
        Assert.Equal(["Q8 Milano Navigli"], await Shown(phone, panel, MilanStations));

        // Restart keeps the data folder, so the stored filters apply to the first search of the
        // new start.
        await world.Restart();
        phone = world.Phone;
        panel = await phone.Read(() => phone.Find<NearbyPagePanel>());
        Assert.Equal(["Q8 Milano Navigli"], await Shown(phone, panel, MilanStations));

        // Every fuel and brand again, within the 5 km kept.
        await ApplyFilters(phone, "AZZERA FILTRI");
        Assert.Equal(["Q8 Milano Navigli", "Veltalix Milano Centrale", "Esso Milano Fiera"], await Shown(phone, panel, MilanStations));
    }

    [Fact]
    public async Task TheEvToggleListsChargingStationsWithTheirPrices()
    {
        await using var world = await World.Start();
        var phone = world.Phone;
        var panel = await phone.Read(() => phone.Find<NearbyPagePanel>());

        // The fuel-mode icon switches the panel to charging stations, whose rows are keyed here by
        // address.
        await TapIcon(phone, "nearby_page_fuel_mode.png");
        var texts = await Texts(phone, panel);
        // Each charging row shows, after its address, the status, the charging-speed class, the
        // price and its unit per kWh.
        Assert.Equal(["Corso Lodi 15, Milano", "GUASTO", "STANDARD", "0,500", "€/kWh"], texts.SkipWhile(t => t != "Corso Lodi 15, Milano").Take(5));
        Assert.Equal(["Via Vittor Pisani 10, Milano", "LIBERO", "ULTRA RAPIDA", "0,690", "€/kWh"], texts.SkipWhile(t => t != "Via Vittor Pisani 10, Milano").Take(5));
        Assert.Equal(["Viale Scarampo 30, Milano", "OCCUPATO", "RAPIDA", "0,550", "€/kWh"], texts.SkipWhile(t => t != "Viale Scarampo 30, Milano").Take(5));

        // The charging type and the connector filter the charging stations.
        await ApplyFilters(phone, "Rapida");
        // Choosing a charging type leaves only the station of that class.
        Assert.Equal(["Viale Scarampo 30, Milano"], await Shown(phone, panel, "Corso Lodi 15, Milano", "Via Vittor Pisani 10, Milano", "Viale Scarampo 30, Milano"));
        // Filters are reset first so the connector choice is not combined with the earlier
        // charging type.
        await ApplyFilters(phone, "AZZERA FILTRI", "Presa", "CCS Combo 2");
        Assert.Equal(["Via Vittor Pisani 10, Milano"], await Shown(phone, panel, "Corso Lodi 15, Milano", "Via Vittor Pisani 10, Milano", "Viale Scarampo 30, Milano"));

        await phone.TapText("Via Vittor Pisani 10, Milano");
        // The detail panel's texts are joined with spaces so whole phrases can be matched across
        // separate labels.
        var detail = string.Join(" ", await Texts(phone, await phone.Read(() => phone.Find<NearbyPageServiceStation>())));
        // For each connector the detail lists its kind, its count and the word for socket, then
        // the status, class and energy price.
        Assert.Contains("LIBERO Type 2 1 Presa CCS Combo 2 1 Presa ULTRA RAPIDA 0,690 €/kWh", detail);
        // Parking time and the per-session fee are shown as separate price lines with their own
        // units.
        Assert.Contains("SOSTA 0,10 €/min", detail);
        Assert.Contains("SESSIONE 1,00 €", detail);
    }

    [Fact]
    public async Task TheDetailPanelShowsThePricesAndItsAddressOpensTheMapsApp()
    {
        await using var world = await World.Start();
        var phone = world.Phone;
        var map = await phone.Read(() => phone.Find<NearbyPageMap>());
        var detail = await phone.Read(() => phone.Find<NearbyPageServiceStation>());

        // Clicking the pin is sent on the looper and then settled, so the detail panel has been
        // filled before it is read.
        await phone.Looper.Run(() => map.SendPinClicked(map.Pins.First(p => (string)p.Tag! == "102")));
        await phone.Settle();
        var italian = new CultureInfo("it-IT");
        // The expected update date is two days before today in the Italian short date format, so
        // it matches the seed data on any day.
        var twoDaysAgo = DateTime.Today.AddDays(-2).ToString("d", italian);
        // The detail opens on the serviced prices. Each fuel shows a price, a unit and an update
        // date, while the HVO fuel is listed with no price at all.
        Assert.Equal(["Q8 Milano Navigli", "1,8 Km", "Q8", "Viale Gorizia 20, Milano", "Servito", "Self",
                "BENZINA", "1,949", "€/l", twoDaysAgo, "DIESEL", "1,849", "€/l", twoDaysAgo, "CARBURANTE HVO"],
            await Texts(phone, detail));

        // The self-service GPL price is 20 days old.
        await phone.Tap(await Find(phone, detail, "Self"));
        // On the self-service prices the GPL entry shows ND in place of a price and date, while
        // the two-day-old prices still show.
        Assert.Equal(["BENZINA", "1,799", "€/l", twoDaysAgo, "DIESEL", "1,699", "€/l", twoDaysAgo, "GPL", "ND", "CARBURANTE HVO"],
            (await Texts(phone, detail)).SkipWhile(t => t != "BENZINA"));

        await phone.Tap(await Find(phone, detail, "Viale Gorizia 20, Milano"));
        // Tapping the address asks the launcher for maps with the coordinates at three decimals
        // and the station name.
        Assert.Contains("maps 45.452,9.174 Q8 Milano Navigli", phone.Launchers.Opened);
    }

    [Fact]
    public async Task TheSearchBarFindsPlacesAndStationsByName()
    {
        await using var world = await World.Start();
        var phone = world.Phone;
        var search = await phone.Read(() => phone.Find<NearbyPageSearch>());
        var panel = await phone.Read(() => phone.Find<NearbyPagePanel>());
        var map = await phone.Read(() => phone.Find<NearbyPageMap>());
        var entry = await phone.Read(() => phone.Find<Entry>());

        // A place query returns the typed text, the place suggestion, its area with its distance
        // from the device, and then every station whose name contains the text, each followed by
        // its address.
        await phone.Type(entry, "Milano");
        Assert.Equal(["Milano", "Milano, Città Metropolitana di Milano, Italia", "Città Metropolitana di Milano 0,0 km",
                "Q8 Milano Navigli", "Viale Gorizia 20, Milano", "Veltalix Milano Centrale", "Via Vittor Pisani 10, Milano",
                "Esso Milano Fiera", "Viale Scarampo 30, Milano", "IP Milano Lambrate", "Via Rombon 50, Milano"],
            await Texts(phone, search));

        await phone.Type(entry, "Mi");
        // A two-letter query shows nothing but the typed text itself.
        Assert.Equal(["Mi"], await Texts(phone, search));

        await phone.Type(entry, "Bolo");
        Assert.Equal(["Bolo", "Bologna, Città Metropolitana di Bologna, Italia", "Città Metropolitana di Bologna 200,7 km"],
            await Texts(phone, search));
        await phone.Tap(await Find(phone, search, "Bologna, Città Metropolitana di Bologna, Italia"));
        // Picking the place centers the map exactly on its coordinates, and the stations are
        // searched around it.
        Assert.Equal(new Position(44.4949, 11.3426), await phone.Read(() => map.VisibleRegion!.Center));
        Assert.Equal(BolognaStations, await Shown(phone, panel, BolognaStations));

        await phone.Type(entry, "Lambrate");
        await phone.Tap(await Find(phone, search, "IP Milano Lambrate"));
        // Picking a station from the search narrows the panel to that station alone, out of both
        // the Milan and the Bologna names.
        Assert.Equal(["IP Milano Lambrate"], await Shown(phone, panel, [.. MilanStations, .. BolognaStations]));
        // The station's pin becomes the selected one, and the detail panel opens on it.
        Assert.Equal("103", await phone.Read(() => map.SelectedPin?.Tag));
        Assert.Equal("IP Milano Lambrate", await phone.Read(() => Phone.VisibleTexts(phone.Find<NearbyPageServiceStation>()).First()));
    }

    [Fact]
    public async Task SearchInThisAreaAppearsOnceTheMapLeavesTheSearchRadius()
    {
        await using var world = await World.Start();
        var phone = world.Phone;
        var panel = await phone.Read(() => phone.Find<NearbyPagePanel>());

        // A drag that stays near the searched area does not offer a new search.
        await phone.DragMap(new Position(45.5, 9.19));
        Assert.DoesNotContain("CERCA IN QUEST'AREA", await phone.DescribeScreen());

        await phone.DragMap(new Position(44.49, 11.34));
        // Only when the map center leaves the search radius does the button appear; tapping it
        // searches around the new center.
        await phone.TapText("CERCA IN QUEST'AREA");
        // The order differs from BolognaStations because distances are now measured from the
        // dragged map center.
        Assert.Equal(["Q8 Bologna Borgo Panigale", "Veltalix Bologna Stalingrado", "IP Bologna San Lazzaro"],
            await Shown(phone, panel, BolognaStations));
    }

    [Fact]
    public async Task WithoutLocationTheTabSaysSoAndOpensTheAppSettings()
    {
        await using var world = await World.Start(settings => settings.IsLocationPermissionGranted = false);
        var phone = world.Phone;
        // Without the permission, the start shows the location disclosure first.
        Assert.Contains("Accesso alla tua posizione", await phone.DescribeScreen());

        await phone.TapText("No grazie");
        Assert.Contains("Localizzazione non disponibile, cerca per nome negozio o indirizzo", await phone.DescribeScreen());

        // The first tap opens a prompt and the second confirms it; the phone records the intent
        // that would open the app's settings page.
        await phone.TapText("Attiva localizzazione");
        await phone.TapText("ATTIVA LOCALIZZAZIONE");
        // The last started intent is the one just sent; its action and data name the app-details
        // settings screen for this package.
        var intent = Android.Content.Context.StartedIntents.Last();
        Assert.Equal("android.settings.APPLICATION_DETAILS_SETTINGS package:MelteZo", $"{intent.Action} {intent.Data}");

        // Addresses are still found.
        await phone.Type(await phone.Read(() => phone.Find<Entry>()), "Bolo");
        await phone.TapText("Bologna, Città Metropolitana di Bologna, Italia");
        Assert.Contains("Veltalix Bologna Stalingrado", await phone.DescribeScreen());

        // The permission is granted but no position is available. The message still shows, and
        // Milan stations are listed even though the device has no position.
        await world.Restart(settings => { settings.IsLocationPermissionGranted = true; settings.Location = null; });
        var screen = await world.Phone.DescribeScreen();
        Assert.Contains("Localizzazione non disponibile, cerca per nome negozio o indirizzo", screen);
        Assert.Contains("Q8 Milano Navigli", screen);
    }

    [Fact]
    public async Task TheDisclaimerShowsAtStartUntilTheUserAsksNotTo()
    {
        const string message = "I prezzi mostrati sono indicativi e possono differire da quelli praticati alla stazione.";
        await using var world = await World.Start();
        // The disclaimer appears on a fresh data folder.
        Assert.Contains(message, await world.Phone.DescribeScreen());
        await world.Phone.TapText("PROCEDI");
        // PROCEDI alone hides it only for this run.
        Assert.DoesNotContain(message, await world.Phone.DescribeScreen());

        await world.Restart();
        // After restarting, the disclaimer shows again, because nothing was stored.
        Assert.Contains(message, await world.Phone.DescribeScreen());
        // Checking the box before PROCEDI stores the choice in the data folder, so the next start
        // skips the disclaimer.
        await world.Phone.Tap(await world.Phone.Read(() => world.Phone.Find<CheckBox>()));
        await world.Phone.TapText("PROCEDI");

        await world.Restart();
        Assert.DoesNotContain(message, await world.Phone.DescribeScreen());
    }

    /// <summary>
    /// Opens the filters from the stations panel, taps each text in turn on them, and applies.
    /// </summary>
    internal static async Task ApplyFilters(Phone phone, params string[] taps)
    {
        // The filters panel is found in the whole screen before the icon is tapped, so it is
        // already part of the view tree while closed.
        var filters = await phone.Read(() => Ui.Descendants(phone.Screen()).OfType<MapFiltersPanel>().First());
        await TapIcon(phone, "filter_actionable_icon.png");
        foreach (var text in taps)
            await phone.Tap(await Find(phone, filters, text));
        // Without this tap the selections are not applied.
        await phone.Tap(await Find(phone, filters, "APPLICA"));
    }

    /// <summary>
    /// FindIcon locates the view showing the given image file; it is read inside phone.Read and
    /// then tapped.
    /// </summary>
    static async Task TapIcon(Phone phone, string file) => await phone.Tap(await phone.Read(() => phone.FindIcon(file)));

    /// <summary>
    /// Which of the names the element shows, in the order shown.
    /// </summary>
    static async Task<string[]> Shown(Phone phone, Element element, params string[] names) =>
        (await Texts(phone, element)).Where(names.Contains).ToArray();

    static Task<string[]> Texts(Phone phone, Element element) => phone.Read(() => Phone.VisibleTexts(element).ToArray());

    /// <summary>
    /// The match is the first descendant whose text is exactly the given one; First throws if none
    /// matches.
    /// </summary>
    static Task<Element> Find(Phone phone, Element element, string text) =>
        phone.Read(() => Ui.Descendants(element).First(e => Ui.TextOf(e) == text));
}
