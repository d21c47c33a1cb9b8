// Stands in for Prism.DryIoc and DryIoc: a plain stand-in written from the callers. The work is
// handed to the Unity container.
using System;
using System.Linq;
using Prism.Ioc;
using Unity;
using Unity.Lifetime;
using Unity.Resolution;

namespace DryIoc
{
    public interface IContainer
    {
        /// <summary>
        /// Registers the instance as the one answer for TService.
        /// </summary>
        void UseInstance<TService>(TService instance);

        object Resolve(Type serviceType);
    }

    public class Container : IContainer
    {
        internal IUnityContainer Unity { get; } = new UnityContainer();

        public void UseInstance<TService>(TService instance)
        {
            Unity.RegisterInstance(typeof(TService), null, instance, new ContainerControlledLifetimeManager());
        }

        public object Resolve(Type serviceType)
        {
            // A type that can't be resolved throws Unity's ResolutionFailedException here, whereas
            // DryIoc's Resolve throws its own ContainerException.
            return Unity.Resolve(serviceType, null);
        }
    }
}

namespace Prism.DryIoc
{
    using global::DryIoc;

    /// <summary>
    /// The application's container: mutable, and resolves concrete types that were never
    /// registered.
    /// </summary>
    public class DryIocContainerExtension : IContainerExtension<IContainer>
    {
        private readonly Container _container;

        public DryIocContainerExtension() : this(new Container())
        {
        }

        public DryIocContainerExtension(Container container)
        {
            _container = container;
        }

        public IContainer Instance => _container;

        private IUnityContainer Unity => _container.Unity;

        public void FinalizeExtension()
        {
        }

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            Unity.RegisterInstance(type, null, instance, new ContainerControlledLifetimeManager());
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            Unity.RegisterType(from, to, null, new ContainerControlledLifetimeManager());
            return this;
        }

        public IContainerRegistry Register(Type from, Type to)
        {
            Unity.RegisterType(from, to, null, new TransientLifetimeManager());
            return this;
        }

        public IContainerRegistry Register(Type from, Type to, string name)
        {
            Unity.RegisterType(from, to, name, new TransientLifetimeManager());
            return this;
        }

        public bool IsRegistered(Type type)
        {
            return Unity.IsRegistered(type, null);
        }

        public object Resolve(Type type)
        {
            return Unity.Resolve(type, null);
        }

        public object Resolve(Type type, string name)
        {
            return Unity.Resolve(type, name);
        }

        public object Resolve(Type type, params (Type Type, object Instance)[] parameters)
        {
            var overrides = parameters.Select(p => new DependencyOverride(p.Type, p.Instance).OnType(type)).ToArray();
            return Unity.Resolve(type, null, overrides);
        }
    }
}
