using System;
using System.Collections.Concurrent;

namespace ZALRIRO.Common.Utils
{
    /// <summary>
    /// The process-wide service registry. A service is registered by its type, optionally under a
    /// name; a lookup by name falls back to the service registered without one.
    /// </summary>
    public static class Services
    {
        private static readonly ConcurrentDictionary<(Type Type, string Name), Func<string, object>> _services =
            new ConcurrentDictionary<(Type, string), Func<string, object>>();

        /// <summary>
        /// Registers the instance for T, replacing one registered before under the same name.
        /// </summary>
        public static void Register<T>(T service, string name = null)
        {
            _services[(typeof(T), name ?? string.Empty)] = _ => service;
        }

        /// <summary>
        /// Registers a factory for T; it gets the name asked for (e.g. a log writer's source).
        /// </summary>
        public static void Register<T>(Func<string, T> factory, string name = null)
        {
            _services[(typeof(T), name ?? string.Empty)] = n => factory(n);
        }

        public static void Unregister<T>(string name = null)
        {
            _services.TryRemove((typeof(T), name ?? string.Empty), out _);
        }

        /// <summary>
        /// The registered T; throws InvalidOperationException when none is registered.
        /// </summary>
        public static T Get<T>(string name = null)
        {
            if (!TryGet(name, out T service))
            {
                throw new InvalidOperationException($"No service of type {typeof(T).FullName} is registered.");
            }
            return service;
        }

        /// <summary>
        /// The registered T, or default(T) when none is registered.
        /// </summary>
        public static T TryGet<T>(string name = null)
        {
            TryGet(name, out T service);
            return service;
        }

        private static bool TryGet<T>(string name, out T service)
        {
            if ((name != null && _services.TryGetValue((typeof(T), name), out var factory))
                || _services.TryGetValue((typeof(T), string.Empty), out factory))
            {
                service = (T)factory(name);
                return true;
            }
            service = default(T);
            return false;
        }
    }
}
