using System;
using Autofac;
using VuexSharp;

namespace MelteZo.Ioc
{
    /// <summary>
    /// Builds store actions through the container, so they get their constructor dependencies.
    /// </summary>
    public class AutofacActionFactory : ActionFactory
    {
        public AutofacActionFactory(ILifetimeScope lifetimeScope)
        {
            LifetimeScope = lifetimeScope;
        }

        private ILifetimeScope LifetimeScope { get; }

        public object CreateAction(Type actionType) => LifetimeScope.Resolve(actionType);
    }
}
