/*
 * Declares a router that exposes its foremost component, mounts MountableComponents by type or
 * instance with optional props or state, and pushes a PushableComponent, returning a TR.
 */
namespace VueSharp;

public interface Router
{
    public Component ForemostComponent { get; }
    
    public Task MountComponent<Tc>(object? props = null) where Tc : MountableComponent;
    public Task MountComponent(MountableComponent component, object? state = null);
    public Task<TR> PushComponent<TC, TR>(object? state = null) where TC : PushableComponent<TR>;
}
