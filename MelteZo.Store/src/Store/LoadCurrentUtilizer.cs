using System.Threading.Tasks;
using MelteZo.Provider.Core;
using VuexSharp;

namespace MelteZo.Store;

public class LoadCurrentUtilizer : VuexSharp.Action<ProfileState, MelteZoState>
{
    private UtilizerProvider UtilizerProvider { get; }

    public LoadCurrentUtilizer(UtilizerProvider utilizerProvider)
    {
        UtilizerProvider = utilizerProvider;
    }

    /// <summary>
    /// Restores the utilizer and the customer credentials kept on the device; the payload is not
    /// read. With nothing kept, the utilizer is an Anonymous and the credentials are null.
    /// </summary>
    public async Task Execute(ActionContext<ProfileState, MelteZoState> context, object payload)
    {
        context.Commit(nameof(SetCurrentUtilizer), await UtilizerProvider.GetUtilizer());
        context.Commit(nameof(SetCurrentCustomerCredentials), await UtilizerProvider.GetCustomerCredentials());
    }
}
