using MelteZo.Model;
using MelteZo.Store;
using MelteZo.Store.Core;
using VuexSharp;
using Xunit;

namespace MelteZo.Tests.Store;

public class MelteZoStoreTests
{
    private static readonly Customer Mario = new("c1", "mario@example.com", "Mario", "Rossi");

    private static readonly CustomerCredentials MarioCredentials = new("c1", "access", "refresh", "cookie",
        DateTimeOffset.UtcNow.AddHours(1), DateTimeOffset.UtcNow.AddDays(30));

    private readonly InMemoryUtilizerProvider _provider = new();
    private readonly MelteZoStore _store;

    public MelteZoStoreTests()
    {
        _store = new MelteZoStore(new MutationFactoryActivator(), new ProviderActionFactory(_provider));
        _store.InitializeStore();
    }

    [Fact]
    public void CommitChangesTheStateOfTheMutationsModuleAndRaisesItsChange()
    {
        var changes = new List<string?>();
        _store.State.ProfileState!.PropertyChanged += (_, e) => changes.Add("Profile." + e.PropertyName);
        _store.State.CardState!.PropertyChanged += (_, e) => changes.Add("Card." + e.PropertyName);

        _store.Commit("SetCurrentUtilizer", Mario);
        _store.Commit("SetFuelCards", new List<DisplayFuelCard>());

        Assert.Equal(Mario, Assert.IsType<Customer>(_store.State.ProfileState.CurrentUtilizer));
        Assert.Empty(_store.State.CardState.Cards!);
        Assert.Equal(["Profile.CurrentUtilizer", "Card.Cards"], changes);
    }

    [Fact]
    public void CommitConvertsNullAndBoxedPayloadsToTheMutationsPayloadType()
    {
        _store.Commit<CustomerCredentials>(MelteZoMutations.SetCurrentCustomerCredentials, MarioCredentials);
        Assert.Equal(MarioCredentials, _store.State.ProfileState!.CurrentCustomerCredentials);

        _store.Commit(MelteZoMutations.SetCurrentCustomerCredentials, null);
        Assert.Null(_store.State.ProfileState.CurrentCustomerCredentials);
    }

    [Fact]
    public async Task StoreCurrentCustomerCommitsTheCustomerAndKeepsItOnTheDevice()
    {
        await _store.Dispatch(nameof(UtilizerAction.StoreCurrentCustomer), Mario);

        Assert.Equal(Mario, Assert.IsType<Customer>(_store.State.ProfileState!.CurrentUtilizer));
        Assert.Equal<Customer?>(Mario, _provider.GetCustomer(Mario.Id));
        Assert.Equal(Mario, Assert.IsType<Customer>(await _provider.GetUtilizer()));
    }

    [Fact]
    public async Task LoadCurrentUtilizerRestoresTheKeptCustomerAndCredentials()
    {
        _provider.SetCustomer(Mario);
        await _provider.SetCustomerCredentials(MarioCredentials);

        await _store.Dispatch("LoadCurrentUtilizer");

        Assert.Equal(Mario, Assert.IsType<Customer>(_store.State.ProfileState!.CurrentUtilizer));
        Assert.Equal(MarioCredentials, _store.State.ProfileState.CurrentCustomerCredentials);
    }

    [Fact]
    public async Task SignoutForgetsCredentialsAndCardsAndReturnsToAnAnonymousWithTheSamePreferences()
    {
        _provider.SetCustomer((Customer)Mario.WithFilterRelatedPreferences(25, "diesel"));
        await _provider.SetCustomerCredentials(MarioCredentials);
        await _store.Dispatch("LoadCurrentUtilizer");
        _store.Commit("SetFuelCards", new List<DisplayFuelCard>());

        await _store.Dispatch<EmptyArgument>(MelteZoActions.Signout);

        var anonymous = Assert.IsType<Anonymous>(_store.State.ProfileState!.CurrentUtilizer);
        Assert.Equal((25, "diesel"), (anonymous.ServiceStationDistanceKm, anonymous.FuelTypeOrderId));
        Assert.Null(_store.State.ProfileState.CurrentCustomerCredentials);
        Assert.Null(_store.State.CardState!.Cards);
        Assert.IsType<Anonymous>(await _provider.GetUtilizer());
        Assert.Null(await _provider.GetCustomerCredentials());
    }

    [Fact]
    public async Task AnUnknownMutationOrActionNameFails()
    {
        Assert.Throws<ArgumentException>(() => _store.Commit("SetNothing", null));
        await Assert.ThrowsAsync<ArgumentException>(() => _store.Dispatch("DoNothing"));
    }
}
