/*
 * Resolves a dot-separated property path against an object by reflection, one part at a time, and
 * returns null as soon as a step is missing, null or fails. A part is either a property name, a
 * bracketed key like "[key]" applied to the current value's indexer, or "Name[3]", which reads a
 * property and then indexes it. Both index forms find the indexer through GetIndexerProperty.
 */
using ZALRIRO.Common.Utils.Helpers;
using Common.Utils.Misc;
using ZALRIRO.Common.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace Common.Utils
{
	public static class OldReflectionHelper
	{
		public static object GetSubPropertyValue(object value, string path)
		{
			if (path == null || value == null) {
				return null;
			}

			var valueType = value.GetType();

			foreach (var pathPart in path.Split(new[] { '.' })) {
				PropertyInfo propertyInfo;

				if (pathPart.StartsWith("[")) {
					var indexerProperty = GetIndexerProperty(value.GetType());
					if (indexerProperty == null) {
						return null;
					}
					var parameterInfo = indexerProperty.GetIndexParameters()[0];
					var parameterType = parameterInfo.ParameterType;
					object index = null;
					try {
						// The key text is converted to the indexer's first parameter type, so
						// "[5]" becomes the int 5 when the indexer takes an int.
						index = Convert.ChangeType(pathPart.Trim('[', ']'), parameterType);
					} catch (FormatException ex) {
						Services.Get<ILogWriter>().Warning(ex);
						return null;
					}

					// Dictionaries are checked with Contains first, so a missing key yields null
					// instead of an exception.
					if (value is IDictionary objValues) {
						if (objValues.Contains(index)) {
							value = objValues[index];
						} else {
							return null;
						}
					} else {
						try {
							value = indexerProperty.GetValue(value, new[] { index });
						} catch (TargetInvocationException ex) {
							Services.Get<ILogWriter>().Warning(ex);
							return null;
						}
					}
				} else if (pathPart.Contains('[')) {
					// with array indexing, as in "MachineSettings[14]"
					string[] indexParts = pathPart.Split(new[] { '[' }, 2);

					if (indexParts.Length != 2) {
						return null;
					}

					propertyInfo = valueType.GetProperty(indexParts[0]);

					if (propertyInfo == null || value == null) {
						return null;
					}

					object collectionValue = propertyInfo.GetValue(value, null);

					if (collectionValue == null) {
						return null;
					}

					var indexerProperty = GetIndexerProperty(collectionValue.GetType());

					// For "Items[3]" the split gives "Items" and "3]", and trimming leaves 3.
					if (!int.TryParse(indexParts[1].Trim('[', ']'), out int valueIndex)) {
						return null;
					}

					// Arrays expose no indexer property, so they are read directly, but only when
					// they are one-dimensional and the index is in range.
					if (indexerProperty == null) {
						if (!(collectionValue is Array array) || array.Rank != 1 || valueIndex < 0 || valueIndex >= array.Length) {
							return null;
						}

						value = array.GetValue(valueIndex);
					} else {
						try {
							value = indexerProperty.GetValue(collectionValue, new object[] { valueIndex });
						} catch (TargetInvocationException ex) {
							Services.Get<ILogWriter>().Warning(ex);
							return null;
						}
					}
				} else {
					propertyInfo = valueType.GetProperty(pathPart);

					if (propertyInfo == null || value == null) {
						return null;
					}

					value = propertyInfo.GetValue(value, null);
				}

				if (value == null) {
					return null;
				}

				// The runtime type of each value is used, so the next part can name a property
				// declared on a derived type.
				valueType = value.GetType();
			}

			return value;
		}

		/// <summary>
		/// Returns the first property in the cached list that takes index parameters, or null when
		/// there is none.
		/// </summary>
		private static PropertyInfo GetIndexerProperty(Type type)
		{
            var properties = ReflectionHelper.GetCachedProperties(type);
			{
				foreach (var property in properties) {
					if (property.GetIndexParameters().Length != 0) {
						return property;
					}
				}
			}

			return null;
		}

		public static TypeBuilder CreateTypeBuilder(string typeName)
		{
			var myAsmName = new AssemblyName(typeName);
			var myAsmBuilder = AssemblyBuilder.DefineDynamicAssembly(myAsmName, AssemblyBuilderAccess.Run);
			var myModBldr = myAsmBuilder.DefineDynamicModule(myAsmName.Name);
			return myModBldr.DefineType(typeName, TypeAttributes.Public);
		}
	}
}
