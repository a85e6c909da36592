/*
 * Declares creation of components by generic type or runtime Type, and their disposal.
 */
namespace VueSharp;

public interface ComponentFactory
{
    public C CreateComponent<C>() where C : Component;
    public Component CreateComponent(Type componentType);
    public void DisposeComponent(Component component);
}
