/*
 * A minimal dependency container contract with one build step and generic resolution.
 */
namespace MelteZo.Ioc.Core;

public interface Container
{
    public void Build();

    /// <summary>
    /// The interface itself does not force Build to come first.
    /// </summary>
    public T Resolve<T>();
}
