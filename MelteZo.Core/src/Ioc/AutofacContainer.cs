/*
 * Base class for Autofac-backed containers: Build creates a ContainerBuilder and passes it to the
 * subclass's BuildInternal for registrations. Build does not assign NativeContainer, so Resolve
 * returns default until a subclass sets it.
 */
using Autofac;
using MelteZo.Ioc.Core;

namespace MelteZo.Ioc;

public abstract class AutofacContainer : Container
{
    protected IContainer? NativeContainer { get; set; }

    protected abstract void BuildInternal(ContainerBuilder builder);

    public T? Resolve<T>()
    {
        if (NativeContainer is null)
        {
            return default;
        }

        return NativeContainer.Resolve<T>();
    }

    public void Build()
    {
        var builder = new ContainerBuilder();

        Build(builder);
    }

    public void Build(ContainerBuilder builder) =>
        BuildInternal(builder);
}
