using System.Linq;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Common.Utils.Misc
{
    public static class Serializer
    {
        /// <summary>
        /// A deep copy of obj through serialization: its public read/write properties, except those
        /// marked [IgnoreDataMember], are copied with everything they reach. An object reached
        /// twice is copied once, so back-references and cycles are kept.
        /// </summary>
        public static T DeepCloneObject<T>(T obj)
        {
            return obj.DeepCloneObject<T>(true);
        }

        /// <summary>
        /// A deep copy of obj as T. With preserveReferences an object reached twice is copied once
        /// (cycles allowed); without it each reference is copied on its own and a cycle fails.
        /// </summary>
        public static T DeepCloneObject<T>(this object obj, bool preserveReferences)
        {
            if (obj == null)
            {
                return default(T);
            }
            var options = new JsonSerializerOptions
            {
                ReferenceHandler = preserveReferences ? ReferenceHandler.Preserve : null,
                TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { KeepDataMembers } }
            };
            var json = JsonSerializer.Serialize(obj, typeof(T), options);
            return (T)JsonSerializer.Deserialize(json, typeof(T), options);
        }

        private static void KeepDataMembers(JsonTypeInfo typeInfo)
        {
            if (typeInfo.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }
            foreach (var property in typeInfo.Properties.ToList())
            {
                var ignored = property.AttributeProvider?.IsDefined(typeof(IgnoreDataMemberAttribute), true) == true;
                if (ignored || property.Get == null || property.Set == null)
                {
                    typeInfo.Properties.Remove(property);
                }
            }
        }
    }
}
