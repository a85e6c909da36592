/*
 * Action that commits a direction filter configuration, or null, to the SetDirectionConfiguration
 * mutation by name; other payload types are dropped, and it finishes synchronously.
 */
using MelteZo.Model;
using System.Threading.Tasks;
using VuexSharp;

namespace MelteZo.Store;
public class UpdateDirectionConfiguration : VuexSharp.Action<DirectionState, MelteZoState>
{
    public Task Execute(ActionContext<DirectionState, MelteZoState> context, object payload)
    {
        if (payload is DirectionFilterConfiguration || payload == null) {
            context.Commit("SetDirectionConfiguration", payload);
        }
        return Task.CompletedTask;
    }
}
