/*
 * Extends Component with asynchronous hooks for mounting, for being mounted with a state object,
 * and for destruction.
 */
namespace VueSharp;

public interface MountableComponent : Component
{
    public Task OnMounting();
    public Task OnMounted(object state);
    public Task OnDestroyed();
}
