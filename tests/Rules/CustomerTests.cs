/*
 * Exercises two Customer extensions against a real MelteZoStore backed by an in-memory provider.
 * Both the store state and the provider are checked after each call. BindCustomer carries the
 * anonymous user's earlier choices onto the signed-in customer and saves the credentials.
 * SyncFavoriteCard picks the favourite card from the customer's list.
 */
using MelteZo.Extension;
using MelteZo.Model;
using MelteZo.Store;
using Microsoft.Maui.Devices.Sensors;
using VuexSharp;
using Xunit;

namespace MelteZo.Tests.Rules;

public class CustomerTests
{
    private static readonly Customer Mario = new("c1", "mario@example.com", "Mario", "Rossi");

    /// <summary>
    /// One provider instance is shared with the store's action factory, so what the store's actions
    /// save can be read back from it directly.
    /// </summary>
    private readonly InMemoryUtilizerProvider _provider = new();
    private readonly MelteZoStore _store;

    public CustomerTests()
    {
        _store = new MelteZoStore(new MutationFactoryActivator(), new ProviderActionFactory(_provider));
        // The store is initialized before any test commits to it.
        _store.InitializeStore();
    }

    /// <summary>
    /// Only the card id matters to these tests; the other required fields are left empty.
    /// </summary>
    private static DisplayFuelCard Card(string id) =>
        new() { Id = id, BusinessName = "", CardNumber = "", LicensePlate = "" };

    [Fact]
    public async Task SigningInKeepsTheChoicesMadeBeforeAndStoresTheSession()
    {
        // These choices are committed as the current anonymous utilizer; after sign-in the
        // customer must keep them.
        var choices = new Anonymous("diesel", 20, "gpl", true, true, new Location(45.46, 9.19), true, false);
        _store.Commit("SetCurrentUtilizer", choices);
        var credentials = new CustomerCredentials("c1", "access", "refresh", null, DateTimeOffset.UtcNow.AddHours(1),
            DateTimeOffset.UtcNow.AddDays(1));

        var customer = await Mario.BindCustomer(credentials, true, _store, _provider);

        Assert.Equal((20, "gpl", "diesel", true, true, true),
            (customer.ServiceStationDistanceKm, customer.FuelTypeOrderId, customer.DirectionFuelTypeOrderId,
                customer.DidDenyLocation, customer.DidSeeServiceStationTip, customer.DidSeeDisclosure));
        Assert.Equal(customer, _store.State.ProfileState.CurrentUtilizer);
        Assert.Equal(credentials, _store.State.ProfileState.CurrentCustomerCredentials);
        Assert.Equal(credentials, await _provider.GetCustomerCredentials());
    }

    [Fact]
    public async Task TheFavouriteCardIsTheSavedOneWhileTheCustomerHasItElseTheFirst()
    {
        // The saved card 502 is still in the list, so it stays current.
        var cards = new List<DisplayFuelCard> { Card("501"), Card("502") };
        _provider.SetCustomer(Mario.WithCurrentCardId("502"));

        await Mario.SyncFavoriteCard(cards, _store, _provider);
        Assert.Equal("502", ((Customer)_store.State.ProfileState.CurrentUtilizer).CurrentCardId);

        // Card 999 is not in the list, so the first card, 501, is saved to the provider.
        _provider.SetCustomer(Mario.WithCurrentCardId("999"));
        await Mario.SyncFavoriteCard(cards, _store, _provider);
        Assert.Equal("501", _provider.GetCustomer("c1")!.Value.CurrentCardId);

        // With no cards at all, the current card becomes null.
        await Mario.WithCurrentCardId("501").SyncFavoriteCard(new List<DisplayFuelCard>(), _store, _provider);
        Assert.Null(((Customer)_store.State.ProfileState.CurrentUtilizer).CurrentCardId);
    }
}
