using System.Threading.Tasks;
using MelteZo.Model;
using MelteZo.Provider.Core;
using VuexSharp;

namespace MelteZo.Store;

public class Signout : VuexSharp.Action<ProfileState, MelteZoState>
{
    private UtilizerProvider UtilizerProvider { get; }

    public Signout(UtilizerProvider utilizerProvider)
    {
        UtilizerProvider = utilizerProvider;
    }

    /// <summary>
    /// Forgets the kept credentials, empties the cards and makes an Anonymous the current utilizer,
    /// with the device preferences of the utilizer kept on the device. The payload is not read.
    /// </summary>
    public async Task Execute(ActionContext<ProfileState, MelteZoState> context, object payload)
    {
        await UtilizerProvider.DeleteCustomerCredentials();
        context.Commit(nameof(SetCurrentCustomerCredentials), null);

        context.Commit(nameof(SetFuelCards), null);
        context.Commit(nameof(SetFavoriteFuelCardBalance), null);

        var utilizer = await UtilizerProvider.GetUtilizer();
        var anonymous = new Anonymous(utilizer.DirectionFuelTypeOrderId, utilizer.ServiceStationDistanceKm,
            utilizer.FuelTypeOrderId, utilizer.DidDenyLocation, utilizer.DidSeeServiceStationTip,
            utilizer.LastKnownLocation, utilizer.DidSeeDisclosure, utilizer.DidAskNotToSeeDisclaimer);

        UtilizerProvider.SetUtilizer(anonymous);
        context.Commit(nameof(SetCurrentUtilizer), anonymous);
    }
}
