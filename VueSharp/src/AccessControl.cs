/*
 * Declares sign-in state plus synchronous and asynchronous checks on whether a mountable component
 * may be shown.
 */
namespace VueSharp;

public interface AccessControl
{
    public bool IsUserSignedIn { get; }
    
    public bool CanShowComponent(MountableComponent component);
    public Task<bool> ComponentRequested(MountableComponent component);
    public Task<bool> ForcePerformSignin();
    public Task ChanceToQuickSignin();
}
