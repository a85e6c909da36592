/*
 * Action that accepts only a Customer payload, commits it through the SetCurrentUtilizer mutation,
 * then hands it to the utilizer provider; any other payload is ignored.
 */
using System.Threading.Tasks;
using MelteZo.Model;
using MelteZo.Provider.Core;
using VuexSharp;

namespace MelteZo.Store;

public class StoreCurrentCustomer : VuexSharp.Action<ProfileState, MelteZoState>
{
    private UtilizerProvider UtilizerProvider { get; }
    
    public StoreCurrentCustomer(UtilizerProvider utilizerProvider)
    {
        UtilizerProvider = utilizerProvider;
    }
    
    public Task Execute(ActionContext<ProfileState, MelteZoState> context, object payload)
    {
        if (payload != null && payload is Customer customer)
        {
            // Using nameof keeps the mutation key in step with the class name if that class is
            // renamed.
            context.Commit(nameof(SetCurrentUtilizer), customer);
            UtilizerProvider.SetCustomer(customer);
        }
        // Nothing here is awaited, so the task returned is already complete.
        return Task.CompletedTask;
    }
}
