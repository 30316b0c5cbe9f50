using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace ZALRIRO.Common.Utils.Helpers
{
    /// <summary>
    /// Reflection lookups with per-type caches: the public instance properties of a type and
    /// compiled delegates that read or write them by name.
    /// </summary>
    public static class ReflectionHelper
    {
        private static readonly ConcurrentDictionary<Type, PropertyInfo[]> _properties = new ConcurrentDictionary<Type, PropertyInfo[]>();
        private static readonly ConcurrentDictionary<Type, IReadOnlyDictionary<string, Func<object, object>>> _getters = new ConcurrentDictionary<Type, IReadOnlyDictionary<string, Func<object, object>>>();
        private static readonly ConcurrentDictionary<Type, IReadOnlyDictionary<string, Action<object, object>>> _setters = new ConcurrentDictionary<Type, IReadOnlyDictionary<string, Action<object, object>>>();

        /// <summary>
        /// The public instance properties of the type, indexers included.
        /// </summary>
        public static PropertyInfo[] GetCachedProperties(Type type)
        {
            return _properties.GetOrAdd(type, t => t.GetProperties(BindingFlags.Public | BindingFlags.Instance));
        }

        /// <summary>
        /// A getter for every readable, non-indexed public property, keyed by property name. A
        /// property hidden with "new" in a derived type is read through the most derived one.
        /// </summary>
        public static IReadOnlyDictionary<string, Func<object, object>> GetCachedGetValueFunctions(Type type)
        {
            return _getters.GetOrAdd(type, t =>
            {
                var result = new Dictionary<string, Func<object, object>>();
                foreach (var property in MostDerived(t).Where(x => x.CanRead && x.GetGetMethod() != null))
                {
                    result[property.Name] = GetPropertyValueFunc(t, property);
                }
                return result;
            });
        }

        /// <summary>
        /// A setter for every writable, non-indexed public property, keyed by property name.
        /// </summary>
        public static IReadOnlyDictionary<string, Action<object, object>> GetCachedSetValueFunctions(Type type)
        {
            return _setters.GetOrAdd(type, t =>
            {
                var result = new Dictionary<string, Action<object, object>>();
                foreach (var property in MostDerived(t).Where(x => x.CanWrite && x.GetSetMethod() != null))
                {
                    result[property.Name] = GetPropertyValueAction(t, property);
                }
                return result;
            });
        }

        /// <summary>
        /// Reads the named property of obj; null when obj is null or has no such readable property.
        /// </summary>
        public static object GetCachedValue(object obj, string propertyName)
        {
            if (obj == null || propertyName == null)
            {
                return null;
            }
            return GetCachedGetValueFunctions(obj.GetType()).TryGetValue(propertyName, out var getter) ? getter(obj) : null;
        }

        /// <summary>
        /// Sets a named value on obj: the entry of a dictionary, else the public property.
        /// </summary>
        public static void SetValue(object obj, string name, object value)
        {
            if (obj is System.Collections.IDictionary dictionary)
            {
                dictionary[name] = value;
                return;
            }
            if (!GetCachedSetValueFunctions(obj.GetType()).TryGetValue(name, out var setter))
            {
                throw new ArgumentException($"{obj.GetType().FullName} has no writable property {name}.", nameof(name));
            }
            setter(obj, value);
        }

        /// <summary>
        /// The assembly's GuidAttribute value, or null when it has none.
        /// </summary>
        public static Guid? GetAssemblyGuid(Assembly assembly)
        {
            var attribute = assembly?.GetCustomAttribute<System.Runtime.InteropServices.GuidAttribute>();
            return attribute != null && Guid.TryParse(attribute.Value, out var guid) ? guid : (Guid?)null;
        }

        /// <summary>
        /// The type's name as an identifier: no namespace and no generic arity, e.g. "Dictionary".
        /// </summary>
        public static string GetCodeName(Type type)
        {
            var name = type.Name;
            var tick = name.IndexOf('`');
            return tick >= 0 ? name.Substring(0, tick) : name;
        }

        /// <summary>
        /// The type as C# source names it, e.g.
        /// "System.Collections.Generic.Dictionary&lt;System.String, System.Object&gt;".
        /// </summary>
        public static string GetCodeFullName(Type type)
        {
            if (type.IsArray)
            {
                return GetCodeFullName(type.GetElementType()) + "[" + new string(',', type.GetArrayRank() - 1) + "]";
            }
            if (type.IsGenericParameter)
            {
                return type.Name;
            }

            var arguments = type.GetGenericArguments();
            var name = type.IsNested
                ? GetCodeFullName(type.DeclaringType.IsGenericTypeDefinition && arguments.Length > 0
                    ? type.DeclaringType.MakeGenericType(arguments.Take(type.DeclaringType.GetGenericArguments().Length).ToArray())
                    : type.DeclaringType) + "." + GetCodeName(type)
                : (string.IsNullOrEmpty(type.Namespace) ? "" : type.Namespace + ".") + GetCodeName(type);

            // A nested type's own arguments are those past its declaring type's.
            var ownArguments = type.IsNested ? arguments.Skip(type.DeclaringType.GetGenericArguments().Length).ToArray() : arguments;
            if (ownArguments.Length > 0)
            {
                name += "<" + string.Join(", ", ownArguments.Select(GetCodeFullName)) + ">";
            }
            return name;
        }

        /// <summary>
        /// A compiled getter of the property for instances of objectType.
        /// </summary>
        public static Func<object, object> GetPropertyValueFunc(Type objectType, PropertyInfo property)
        {
            var instance = Expression.Parameter(typeof(object), "instance");
            var body = Expression.Convert(Expression.Property(Expression.Convert(instance, objectType), property), typeof(object));
            return Expression.Lambda<Func<object, object>>(body, instance).Compile();
        }

        /// <summary>
        /// A compiled setter of the property for instances of objectType. The value is converted
        /// with a cast, so a null value for a value type throws.
        /// </summary>
        public static Action<object, object> GetPropertyValueAction(Type objectType, PropertyInfo property)
        {
            var instance = Expression.Parameter(typeof(object), "instance");
            var value = Expression.Parameter(typeof(object), "value");
            var body = Expression.Assign(Expression.Property(Expression.Convert(instance, objectType), property), Expression.Convert(value, property.PropertyType));
            return Expression.Lambda<Action<object, object>>(body, instance, value).Compile();
        }

        /// <summary>
        /// Non-indexed properties, one per name: the one declared on the most derived type.
        /// </summary>
        private static IEnumerable<PropertyInfo> MostDerived(Type type)
        {
            return GetCachedProperties(type)
                .Where(x => x.GetIndexParameters().Length == 0)
                .GroupBy(x => x.Name)
                .Select(g => g.OrderByDescending(x => Depth(x.DeclaringType)).First());
        }

        private static int Depth(Type type)
        {
            var depth = 0;
            for (var t = type; t != null; t = t.BaseType)
            {
                depth++;
            }
            return depth;
        }
    }
}
