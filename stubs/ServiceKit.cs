/*
 * Stand-in for the maker's application framework (Atheros.Toolkit), written from Wcct's calls:
 * the process-wide service registry. ServiceKit holds one instance per service type, and
 * ServiceLocator looks them up.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Atheros.Toolkit
{
    /// <summary>
    /// Holds the application's services, one instance for each type they are registered under.
    /// </summary>
    public static class ServiceKit
    {
        private static readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        /// <summary>
        /// Registers the instance under T, replacing any instance registered under T before.
        /// </summary>
        public static void Register<T>(T instance)
        {
            lock (_services)
            {
                _services[typeof(T)] = instance;
            }
        }

        /// <summary>
        /// Takes the instance registered under T out of the kit; default(T) when there is none.
        /// </summary>
        public static T TryPopInstance<T>()
        {
            lock (_services)
            {
                T instance;
                if (TryGetInstance(out instance))
                {
                    _services.Remove(typeof(T));
                }
                return instance;
            }
        }

        /// <summary>
        /// Empties the kit and disposes each disposable service it held, once.
        /// </summary>
        public static void Close()
        {
            List<IDisposable> disposables;
            lock (_services)
            {
                disposables = _services.Values.OfType<IDisposable>().Distinct().ToList();
                _services.Clear();
            }

            foreach (IDisposable disposable in disposables)
            {
                disposable.Dispose();
            }
        }

        internal static bool TryGetInstance<T>(out T instance)
        {
            lock (_services)
            {
                object service;
                bool found = _services.TryGetValue(typeof(T), out service);
                instance = found ? (T)service : default(T);
                return found;
            }
        }
    }

    /// <summary>
    /// Looks up the services registered in <see cref="ServiceKit"/>.
    /// </summary>
    public static class ServiceLocator
    {
        /// <summary>
        /// Gets the instance registered under T; throws when there is none.
        /// </summary>
        public static T GetInstance<T>()
        {
            T instance;
            if (!ServiceKit.TryGetInstance(out instance))
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "No {0} is registered.", typeof(T)));
            }
            return instance;
        }

        /// <summary>
        /// Gets the instance registered under T, or fallback when there is none.
        /// </summary>
        public static T GetInstance<T>(T fallback)
        {
            T instance;
            return ServiceKit.TryGetInstance(out instance) ? instance : fallback;
        }
    }
}
