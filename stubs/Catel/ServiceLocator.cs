// Stand-in for the service locator of the MVVM library (Catel.IoC), which no registry serves:
// the default locator, pre-populated with the services the program resolves.
using System;
using System.Collections.Generic;
using Catel.Messaging;
using Catel.MVVM.Services;

namespace Catel.IoC
{
    public interface IServiceLocator
    {
        T ResolveType<T>();
    }

    /// <summary>
    /// One instance per service type. The mediator is made at once; the WPF services are made by
    /// factories on their first resolve, so resolving the mediator never loads a WPF type.
    /// Safe to use from any thread.
    /// </summary>
    public class ServiceLocator : IServiceLocator
    {
        private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();
        private readonly Dictionary<Type, Func<object>> factories = new Dictionary<Type, Func<object>>();

        private ServiceLocator()
        {
            instances[typeof(IMessageMediator)] = new MessageMediator();
            factories[typeof(IUIVisualizerService)] = () => new UIVisualizerService();
            factories[typeof(IPleaseWaitService)] = () => new PleaseWaitService();
        }

        public static IServiceLocator Default { get; } = new ServiceLocator();

        /// <summary>The registered instance; default(T) for a type that is not registered.</summary>
        public T ResolveType<T>()
        {
            lock (instances)
            {
                object instance;
                Func<object> factory;
                if (!instances.TryGetValue(typeof(T), out instance) && factories.TryGetValue(typeof(T), out factory))
                {
                    instance = factory();
                    instances[typeof(T)] = instance;
                }
                return (T)instance;
            }
        }
    }
}
