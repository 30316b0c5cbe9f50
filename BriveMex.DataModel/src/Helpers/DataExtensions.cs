/*
 * Two extension methods for entities: one copies mapped property values between two instances
 * using cached reflection delegates, the other reads a fresh database copy to decide whether an
 * in-memory entity is stale.
 */
using Common.DataModel.Interfaces;
using Common.DataModel.Models;
using ZALRIRO.Common.Utils.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using System;
using System.Linq;

namespace BriveMex.DataModel.Helpers
{
    public static class DataExtensions
    {
        /// <summary>
        /// This method copies the database fields of the given entity onto the caller. Excluded properties are not copied.
        /// </summary>
        /// <param name="model">The entity whose field values are copied.</param>
        /// <param name="ignoreId">If true, the Id is not copied.</param>
        public static void CopyDatabaseFieldsFrom<T>(this T caller, T model, bool ignoreId = false)
            where T : EntityBase
        {
            // Getters come from the model's runtime type and setters from the caller's, both
            // looked up by the model's property names, so a caller type without one of those
            // properties throws KeyNotFoundException.
            var getValueFunctions = ReflectionHelper.GetCachedGetValueFunctions(model.GetType());
            var setValueFunctions = ReflectionHelper.GetCachedSetValueFunctions(caller.GetType());

            foreach (var propertyName in ReflectionHelper.GetCachedProperties(model.GetType())
                .Where(x => !ExtendedEntityBase<EntityBase>.ExcludeProperty(x)).Select(x => x.Name).ToList())
            {
                if (!(ignoreId && propertyName == "Id"))
                {
                    var getValue = getValueFunctions[propertyName];
                    setValueFunctions[propertyName](caller, getValue(model));
                }
            }
        }

        /// <summary>
        /// Returns true when the stored row is missing or has no ModifiedDate, when its
        /// ModifiedDate is newer, or when the query throws InvalidOperationException; only a stored
        /// date no later than the caller's returns false.
        /// </summary>
        public static bool RefreshNeeded<T>(this T caller, IDataContextFactory _dataContextFactory)
            where T : EntityBase
        {
            // Uses its own context from the factory, disposed on return, rather than any context
            // that tracks the caller.
            using (var _dataContext = _dataContextFactory.GetContext())
            {
                try
                {
                    var dbEntity = _dataContext.GetQuery<T>().FirstOrDefault(x => x.Id == caller.Id);

                    if (dbEntity?.ModifiedDate == null || dbEntity.ModifiedDate > caller.ModifiedDate)
                    {
                        return true;
                    }
                }
                catch (InvalidOperationException)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
