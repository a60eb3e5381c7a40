/*
 * Stand-in for the maker's application framework (Atheros.Toolkit), written from Wcct's calls:
 * the base class that starts an application in a fixed order of steps.
 */
using System.Linq;
using System.Reflection;

using Atheros.Toolkit.Logging;
using Atheros.Toolkit.Modularity;
using Atheros.Toolkit.Navigability;

namespace Atheros.Toolkit
{
    /// <summary>
    /// Starts an application: logger, module catalog, application services, the navigation
    /// service over the views of the application and its modules, then the first view.
    /// </summary>
    public abstract class Bootstrapper
    {
        public virtual void Run()
        {
            InitializeLogger(CreateLogger());
            IModuleCatalog moduleCatalog = CreateModuleCatalog();
            InitializeApplicationServices();

            // The views are looked for in the application's own assembly and in each module's.
            Assembly[] viewAssemblies = new[] { GetType().Assembly }
                .Concat(moduleCatalog.ModuleFiles.Select(Assembly.LoadFrom))
                .ToArray();
            ServiceKit.Register<INavigationService>(new NavigationService(viewAssemblies));

            CreateView();
        }

        protected abstract ILogger CreateLogger();

        /// <summary>
        /// Registers the logger as the application's <see cref="ILogger"/>; null registers none.
        /// </summary>
        protected virtual void InitializeLogger(ILogger logger)
        {
            if (logger != null)
            {
                ServiceKit.Register(logger);
            }
        }

        protected abstract IModuleCatalog CreateModuleCatalog();

        protected abstract void InitializeApplicationServices();

        protected abstract void CreateView();
    }
}
