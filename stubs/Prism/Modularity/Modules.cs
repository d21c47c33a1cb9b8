// Stands in for Prism (Prism.Core modularity): a plain stand-in written from the callers.
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Ioc;

namespace Prism.Modularity
{
    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);

        void OnInitialized(IContainerProvider containerProvider);
    }

    public enum InitializationMode
    {
        WhenAvailable,
        OnDemand
    }

    public interface IModuleInfo
    {
        string ModuleName { get; }

        Type ModuleType { get; }

        InitializationMode InitializationMode { get; }
    }

    public class ModuleInfo : IModuleInfo
    {
        public ModuleInfo(Type moduleType, InitializationMode initializationMode)
        {
            ModuleType = moduleType;
            ModuleName = moduleType.Name;
            InitializationMode = initializationMode;
        }

        public string ModuleName { get; }

        public Type ModuleType { get; }

        public InitializationMode InitializationMode { get; }
    }

    public interface IModuleCatalog
    {
        IEnumerable<IModuleInfo> Modules { get; }

        IModuleCatalog AddModule(IModuleInfo moduleInfo);
    }

    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<IModuleInfo> _modules = new List<IModuleInfo>();

        public IEnumerable<IModuleInfo> Modules => _modules;

        public IModuleCatalog AddModule(IModuleInfo moduleInfo)
        {
            _modules.Add(moduleInfo);
            return this;
        }
    }

    public static class ModuleCatalogExtensions
    {
        public static IModuleCatalog AddModule<T>(this IModuleCatalog catalog, InitializationMode mode = InitializationMode.WhenAvailable)
            where T : IModule
        {
            return catalog.AddModule(new ModuleInfo(typeof(T), mode));
        }
    }

    public interface IModuleManager
    {
        /// <summary>
        /// Loads every module of the catalog that is to load when available.
        /// </summary>
        void Run();
    }

    /// <summary>
    /// Loads a module: creates it through the container, lets it register its types, then
    /// initializes it.
    /// </summary>
    public class ModuleManager : IModuleManager
    {
        private readonly IModuleCatalog _catalog;
        private readonly IContainerExtension _container;
        private readonly HashSet<Type> _loaded = new HashSet<Type>();

        public ModuleManager(IModuleCatalog catalog, IContainerExtension container)
        {
            _catalog = catalog;
            _container = container;
        }

        public void Run()
        {
            foreach (var info in _catalog.Modules.Where(m => m.InitializationMode == InitializationMode.WhenAvailable).ToList())
            {
                Load(info);
            }
        }

        /// <summary>
        /// Loads each module type once, in catalog order. Unlike Prism's ModuleManager, it does not
        /// order modules by their dependencies, reject duplicate module names, or raise
        /// LoadModuleCompleted.
        /// </summary>
        private void Load(IModuleInfo info)
        {
            if (!_loaded.Add(info.ModuleType))
            {
                return;
            }
            var module = (IModule)_container.Resolve(info.ModuleType);
            module.RegisterTypes(_container);
            module.OnInitialized(_container);
        }
    }
}
