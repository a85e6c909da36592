/*
 * Checks what the app reports to push and analytics services when it starts or resumes, when the
 * search is focused and when a station detail opens. Airship's recorded events, its contact tags
 * and the analytics event list outlive any single World, so each test counts from a baseline or
 * clears the state first. The phone's service provider gives access to the app's stored state and
 * to the embedded station list. The class at the end adds Find<T>, which returns the first
 * descendant of a type.
 */
using AirshipDotNet;
using MelteZo.Push.Service;
using MelteZo.Ux;
using Microsoft.AppCenter.Analytics;
using Microsoft.Maui.Controls;
using Xunit;

namespace MelteZo.Tests.App;

/// <summary>
/// What the app reports to Airship (push-registration and marketing triggers) and to analytics.
/// </summary>
public class TriggerTests
{
    /// <summary>
    /// Counts the custom events with this name recorded by Airship so far, including those from
    /// earlier tests.
    /// </summary>
    private static int Count(string eventName) => Airship.Instance.CustomEvents.Count(e => e.EventName == eventName);

    [Fact]
    public async Task EveryStartAndResumeSendsThePushRegistrationWithItsStateKeptOnTheDevice()
    {
        var before = Count("push_registration");
        // Taken before the start so the stored last-open time can be range-checked against it.
        var started = DateTime.Now;
        await using var world = await World.Start();
        Assert.Equal(before + 1, Count("push_registration"));
        // The state comes from the phone's own services, so it reflects what the app keeps on the
        // device.
        var state = (IStateProvider)world.Phone.Services.GetService(typeof(IStateProvider))!;
        var lastOpenAtStart = state.GetState().PushRegistrationState.CurrentLastOpenApp;
        Assert.InRange(lastOpenAtStart, started, DateTime.Now);

        // Resuming sends one more registration and moves the stored last-open time forward.
        await world.Phone.Resume();
        Assert.Equal(before + 2, Count("push_registration"));
        Assert.True(state.GetState().PushRegistrationState.CurrentLastOpenApp > lastOpenAtStart);
    }

    [Fact]
    public async Task EnteringTheSearchTagsTheContactAsADailyUser()
    {
        await using var world = await World.Start();
        // Only what this run adds: earlier runs of the app may have tagged the contact already.
        Airship.Instance.EditContactTagGroups().RemoveTags(["daily_user"], "daily_user").Apply();
        var search = await world.Phone.Read(() => world.Phone.Find<NearbyPageSearch>().Find<Entry>());

        // Focus is set through IView on the looper and then settled, as a tap into the entry would
        // do.
        await world.Phone.Looper.Run(() => ((Microsoft.Maui.IView)search).IsFocused = true);
        await world.Phone.Settle();

        Assert.True(Airship.Instance.ContactTagGroups.TryGetValue("daily_user", out var tags), "no daily_user tag group");
        Assert.Contains("daily_user", tags);
    }

    [Fact]
    public async Task OpeningAStationsDetailTracksItWithTheStation()
    {
        // Analytics events also accumulate across tests, so only those after this count are
        // checked.
        var before = Analytics.TrackedEvents.Count;
        await using var world = await World.Start();
        var map = await world.Phone.Read(() => world.Phone.Find<NearbyPageMap>());
        // The embedded provider gives the station's id independently of the map, so the pin can be
        // found by that id.
        var stations = (MelteZo.Provider.Core.EmbeddedServiceStationProvider)world.Phone.Services.GetService(typeof(MelteZo.Provider.Core.EmbeddedServiceStationProvider))!;
        var station = stations.ServiceStations.First(s => s.Name == "Q8 Milano Navigli");
        var pin = await world.Phone.Read(() => map.Pins.OfType<ServiceStationPin>().First(p => (string)p.Tag == station.Id));

        await world.Phone.Looper.Run(() => map.SendPinClicked(pin));
        await world.Phone.Settle();

        // Exactly one new event must name the station; a second one or none makes Assert.Single
        // fail.
        var detail = Assert.Single(Analytics.TrackedEvents.Skip(before), e => e.Name == "ServiceStationDetailRequested" &&
                                                                  e.Properties["ServiceStationName"] == "Q8 Milano Navigli");
        Assert.Equal(station.Id, detail.Properties["Id"]);
    }
}

internal static class ElementSearch
{
    /// <summary>
    /// First throws if the element has no descendant of type T.
    /// </summary>
    public static T Find<T>(this Element element) where T : Element => Ui.Descendants(element).OfType<T>().First();
}
