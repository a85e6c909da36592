using System;
using Autofac;
using VueSharp;

namespace MelteZo.Ioc
{
    /// <summary>
    /// Builds components through the container, so they get their constructor dependencies.
    /// </summary>
    public class AutofacComponentFactory : ComponentFactory
    {
        public AutofacComponentFactory(ILifetimeScope lifetimeScope)
        {
            LifetimeScope = lifetimeScope;
        }

        private ILifetimeScope LifetimeScope { get; }

        public C CreateComponent<C>() where C : Component => LifetimeScope.Resolve<C>();

        public Component CreateComponent(Type componentType) => (Component)LifetimeScope.Resolve(componentType);

        /// <summary>
        /// Components are container singletons; the container releases them when it is disposed.
        /// </summary>
        public void DisposeComponent(Component component)
        {
        }
    }
}
