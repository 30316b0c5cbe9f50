/*
 * Holds the custom field definitions for one entity table and one entity's stored values, and
 * converts the stored strings into typed values on read. A constructor selects the definitions,
 * then InitializeTypes builds lookups keyed by field key or id: definitions, current value rows
 * and enum choices. Reads go through GetDatabaseValueObject, which may create and save a default
 * value, then GetValue dispatches on the field's ValueType, resolving enum fields through the enum
 * lookup before ConvertStringValue parses the text. Writes go through SetDatabaseValueObject,
 * which edits the tracked row in place or swaps it, and touches the context at once unless manual
 * saving is on; SaveChanges later reconciles every key with the database.
 */
using Microsoft.EntityFrameworkCore;

using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Runtime.CompilerServices;
using Common.DataModel.Helpers;
using Common.DataModel.Interfaces;
using Common.DataModel.Models;
using BriveMex.DataModel.Entities;

namespace BriveMex.DataModel.Helpers
{
    public class CustomFieldContainer
    {
        public Dictionary<string, CustomField> TypeDictionary { get; private set; }
        public Dictionary<string, CustomFieldValue> ValueDictionary => _valueDictionary;
        public int EntityId { get; }

        readonly IDataContext _context;
        readonly bool _manualSaving;

        /// <summary>
        /// Maps every defined field key to its value row, or to null when the entity has none, so
        /// indexing by a defined key never misses while an unknown key throws.
        /// </summary>
        Dictionary<string, CustomFieldValue> _valueDictionary;
        /// <summary>
        /// Maps a field key to its choices keyed by choice Id; an enum field stores that Id as its
        /// value text.
        /// </summary>
        Dictionary<string, Dictionary<int, CustomFieldEnumValue>> _enumDictionary;
        Dictionary<int, CustomField> _typeDictionaryById;

        /// <summary>
        /// Untyped access by field key: reads convert in safe mode, and writes pass the key to
        /// SetValue explicitly instead of relying on the caller's member name.
        /// </summary>
        public object this[string key]
        {
            get { return GetValue(key); }
            set { SetValue(value, key); }
        }

        public CustomFieldContainer(EntityBase entity, IDataContext context, bool manualSaving)
        {
            EntityId = entity.Id;
            _context = context;
            _manualSaving = manualSaving;

            var entityType = entity.GetType();
            // Lazy-loading proxies subclass the entity, so the base type's name is the one that
            // can match TableTypeText.
            if (entity.IsProxyObject())
            {
                entityType = entityType.BaseType;
            }

            var tableType = entityType.Name;
            // Only the part before the first underscore is compared; for example, a type named
            // Order_Archive matches fields whose TableTypeText is Order.
            tableType = tableType.Split('_')[0];

            // EnumValues are included because InitializeTypes builds the enum lookup from them
            // when no separate choices are passed.
            var customFields = context.GetQuery<CustomField>
                    ()
                .Include(x => x.EnumValues)
                .Where(x => x.TableTypeText == tableType)
                .OrderBy(x => x.Order)
                .ToArray();
            var customFieldIds = customFields.Select(x => x.Id).ToList();

            var customFieldValues = context.GetQuery<CustomFieldValue>().Where(x => customFieldIds.Contains(x.CustomFieldId) &&
                x.ReferenceId == entity.Id).ToList();

            InitializeTypes(customFields);
        }

        /// <summary>
        /// Builds definitions for a type alone: no entity id or context is set, so a default value
        /// is stored in memory but never saved automatically.
        /// </summary>
        public CustomFieldContainer(Type entityType, IDataContext context)
        {
            var tableType = entityType.Name;
            tableType = tableType.Split('_')[0];

            _manualSaving = true;

            var CustomFields = context.GetQuery<CustomField>
                    ()
                .Include(x => x.EnumValues)
                .Where(x => x.TableTypeText == tableType)
                .OrderBy(x => x.Order)
                .ToArray();

            InitializeTypes(CustomFields);
        }

        /// <summary>
        /// Wraps a single field; enumValues supplies its choices when they are not attached to the
        /// field itself.
        /// </summary>
        public CustomFieldContainer(CustomField customField, ICollection<CustomFieldEnumValue> enumValues = null)
        {
            _manualSaving = true;

            var customFields = new[] { customField };
            InitializeTypes(customFields, enumValues);
        }

        protected void InitializeTypes(CustomField[] types, ICollection<CustomFieldEnumValue> enumValues = null)
        {
            // Keys and ids must be unique among the given fields, or ToDictionary throws
            // ArgumentException.
            TypeDictionary = types.ToDictionary(x => x.Key, x => x);
            _typeDictionaryById = types.ToDictionary(x => x.Id, x => x);

            // Takes the first row in each field's Values whose ReferenceId is this entity; a field
            // with no Values collection or no matching row maps to null.
            _valueDictionary = types.ToDictionary(x => x.Key, x => x.Values?.FirstOrDefault(y => y.ReferenceId == EntityId));

            if (enumValues == null)
            {
                // Every field must have EnumValues loaded here, since ToDictionary is called on
                // each collection.
                _enumDictionary = types.ToDictionary(x => x.Key, x => x.EnumValues.ToDictionary(y => y.Id, y => y));
            }
            else
            {
                // Choices linked only through the navigation get their foreign key copied first,
                // so the grouping below places them under the right field.
                foreach (var enumValue in enumValues)
                {
                    if (enumValue.CustomField != null)
                    {
                        enumValue.CustomFieldId = enumValue.CustomField.Id;
                    }
                }
                // Each group's field id must belong to the given fields or the lookup throws
                // KeyNotFoundException; fields without choices get no entry.
                _enumDictionary = enumValues.GroupBy(x => x.CustomFieldId).ToDictionary(x => _typeDictionaryById[x.Key].Key,
                    x => x.ToDictionary(y => y.Id, y => y));
            }
        }

        /// <summary>
        /// A row with an Id above zero is attached and marked modified, a new row is added, and a
        /// field with no value has any stored row deleted; one SaveChanges commits them all.
        /// GetDatabaseValueObject can itself create a default row and, with a context held, call
        /// back into this method.
        /// </summary>
        public void SaveChanges(IDataContext context)
        {
            foreach (var key in TypeDictionary.Keys)
            {
                var type = TypeDictionary[key];

                var value = GetDatabaseValueObject(key);

                if (value != null)
                {
                    if (value.Id > 0)
                    {
                        context.Attach(value);
                        context.SetState(value, EntityState.Modified);
                    }
                    else
                    {
                        context.Add(value);
                    }
                }
                else
                {
                    var dbValue = context.GetQuery<CustomFieldValue>().FirstOrDefault(x =>
                        x.CustomFieldId == type.Id && x.ReferenceId == EntityId);
                    if (dbValue != null)
                    {
                        context.Delete(dbValue);
                    }
                }
            }

            context.SaveChanges();
        }

        /// <summary>
        /// Runs the conversion in unsafe mode, so text that cannot become the field's ValueType
        /// throws.
        /// </summary>
        public void ValidateValue(CustomFieldValue value)
        {
            GetValue(value, false);
        }

        /// <summary>
        /// Same check as ValidateValue, but any exception becomes false.
        /// </summary>
        public bool IsValid(CustomFieldValue value)
        {
            try
            {
                GetValue(value, false);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// When no row exists and the field has a DefaultValue, a row with that text is created and
        /// stored and, if a context was given, saved immediately, so a first read can write to the
        /// database.
        /// </summary>
        protected CustomFieldValue GetDatabaseValueObject(string key)
        {
            CustomFieldValue customFieldValueObject = null;
            if (_valueDictionary.ContainsKey(key))
            {
                customFieldValueObject = _valueDictionary[key];
            }

            if (customFieldValueObject == null && TypeDictionary.ContainsKey(key))
            {
                var CustomField = TypeDictionary[key];
                if (CustomField.DefaultValue != null)
                {
                    customFieldValueObject = new CustomFieldValue(CustomField.Id, EntityId, CustomField.DefaultValue);
                    SetDatabaseValueObject(key, customFieldValueObject);

                    if (_context != null)
                    {
                        SaveChanges(_context);
                    }
                }
            }

            return customFieldValueObject;
        }

        protected void SetDatabaseValueObject(string key, CustomFieldValue value)
        {
            var currentValue = _valueDictionary[key];
            if (currentValue != null)
            {
                if (value != null)
                {
                    // The existing tracked row is kept and only its fields are overwritten,
                    // skipping Id; validating first means bad text throws before anything changes.
                    ValidateValue(value);

                    currentValue.CopyDatabaseFieldsFrom(value, true);
                }
                else
                {
                    // Clearing drops the row: in automatic mode a stored row (nonzero Id) is
                    // deleted and an unsaved one is only detached.
                    _valueDictionary[key] = value;
                    if (!_manualSaving)
                    {
                        if (currentValue.Id != 0)
                        {
                            _context.Delete(currentValue);
                        }
                        else
                        {
                            _context.Detach(currentValue);
                        }
                    }
                }
            }
            else
            {
                // With no current row, the new one is stored and, in automatic mode, added to the
                // context.
                _valueDictionary[key] = value;
                if (!_manualSaving && value != null)
                {
                    _context.Add(value);
                }
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException when the field has no choice entry; an unknown choice Id
        /// returns null.
        /// </summary>
        public CustomFieldEnumValue GetEnum(string key, int enumIndex)
        {
            var enumValues = _enumDictionary[key];
            if (enumValues.ContainsKey(enumIndex))
            {
                return enumValues[enumIndex];
            }
            return null;
        }

        /// <summary>
        /// The key defaults to the calling member's name, so a property named after a field key can
        /// call SetValue(value) alone.
        /// </summary>
        public void SetValue(object value, [CallerMemberName] string key = null)
        {
            // Strings pass unchanged and other values use ToString, so 42 is stored as "42"; null
            // clears the field.
            var stringValue = value as string ?? value?.ToString();

            var type = TypeDictionary[key];
            SetDatabaseValueObject(key, stringValue == null ? null : new CustomFieldValue(type.Id, EntityId, stringValue));
        }

        public string GetValueAsString(string key, bool safe = true)
        {
            var customFieldValueObject = GetDatabaseValueObject(key);
            var result = GetValue(customFieldValueObject, safe);
            if (result == null)
            {
                return null;
            }

            return result as string ?? result.ToString();
        }

        public object GetValue(string key, bool safe = true)
        {
            var customFieldValueObject = GetDatabaseValueObject(key);

            return GetValue(customFieldValueObject, safe);
        }

        public object GetValue(CustomFieldValue value, bool safe = true)
        {
            if (value != null)
            {
                var CustomField = _typeDictionaryById[value.CustomFieldId];
                // Enum fields return the CustomFieldEnumValue object rather than converted text.
                if (CustomField.ValueType == typeof(Enum))
                {
                    return GetEnumValue(value, safe);
                }
                else
                {
                    return GetValue(CustomField.ValueType, value, safe);
                }
            }
            return null;
        }

        public CustomFieldEnumValue GetEnumValue(bool safe = true, [CallerMemberName] string key = null)
        {
            var value = GetDatabaseValueObject(key);
            return GetEnumValue(value, safe);
        }

        public CustomFieldEnumValue GetEnumValue(CustomFieldValue value, bool safe = true)
        {
            if (value == null)
            {
                return null;
            }

            var CustomField = _typeDictionaryById[value.CustomFieldId];
            // The stored text is the choice Id; in safe mode text that does not parse becomes the
            // int default.
            var enumIndex = ConvertStringValue<int>(value?.Value, safe);
            if (_enumDictionary.ContainsKey(CustomField.Key))
            {
                var enumValues = _enumDictionary[CustomField.Key];
                if (enumValues.ContainsKey(enumIndex))
                {
                    return enumValues[enumIndex];
                }
            }

            return null;
        }

        public TValue GetValue<TValue>(string key)
        {
            var customFieldValueObject = GetDatabaseValueObject(key);

            return GetValue<TValue>(customFieldValueObject);
        }

        public TValue GetValue<TValue>(bool safe = true, [CallerMemberName] string key = null)
        {
            var customFieldValueObject = GetDatabaseValueObject(key);

            return GetValue<TValue>(customFieldValueObject, safe);
        }

        protected TValue GetValue<TValue>(CustomFieldValue value, bool safe = true)
        {
            return (TValue)GetValue(typeof(TValue), value, safe);
        }

        protected object GetValue(Type type, CustomFieldValue customFieldValueObject, bool safe = true)
        {
            string value;

            var CustomField = (customFieldValueObject != null) ? _typeDictionaryById[customFieldValueObject.CustomFieldId] : null;
            // For enum fields the chosen choice's Value text is converted instead of its Id, so
            // GetValue<string> on an enum field returns the choice's text.
            if (CustomField != null && CustomField.ValueType == typeof(System.Enum))
            {
                value = GetEnumValue(customFieldValueObject, safe)?.Value;
            }
            else
            {
                value = customFieldValueObject?.Value;
            }

            return ConvertStringValue(type, value, safe);
        }

        private static TValue ConvertStringValue<TValue>(string value, bool safe = true)
        {
            return (TValue)ConvertStringValue(typeof(TValue), value, safe);
        }

        /// <summary>
        /// Strings return unchanged; other types use Convert.ChangeType on the underlying type of a
        /// Nullable, so "12" requested as int? becomes a boxed 12. In safe mode conversion failures
        /// are swallowed.
        /// </summary>
        private static object ConvertStringValue(Type type, string value, bool safe)
        {
            object result = null;
            if (value != null)
            {
                if (type == typeof(string))
                {
                    return value;
                }

                try
                {
                    result = Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type);
                }
                catch
                {
                    if (!safe)
                    {
                        throw;
                    }
                }
            }

            // A null or failed result for a value type falls back to its default, for example 0
            // for int; for int? Activator.CreateInstance returns null.
            if (result == null && type.IsValueType)
            {
                result = Activator.CreateInstance(type);
            }

            return result;
        }
    }
}
