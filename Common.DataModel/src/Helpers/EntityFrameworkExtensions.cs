/*
 * Extension helpers for Entity Framework Core that map decimal properties to a SQL decimal column
 * type, insert or update an entity by matching key values, and detect lazy-loading proxies. Both
 * AddOrUpdate overloads read the key property names from the EF model. They load the whole set
 * untracked into memory and narrow it key by key with LINQ to Objects. A match gets the new values
 * and is marked Modified, and no match means the entity is added. Nothing is written until the
 * caller saves the context.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Proxies.Internal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;
using Common.DataModel.Models;

namespace Common.DataModel.Helpers
{
    public static class EntityFrameworkExtensions
    {
        public static PropertyBuilder<Nullable<Decimal>> HasPrecision(this PropertyBuilder<Nullable<Decimal>> builder,
            int precision,
            int scale)
        {
            // Builds the store type text, so precision 18 and scale 2 give "decimal(18,2)".
            return builder.HasColumnType<Nullable<Decimal>>(string.Format("decimal({0},{1})", (object)precision, (object)scale));
        }

        public static PropertyBuilder<Decimal> HasPrecision(this PropertyBuilder<Decimal> builder,
            int precision,
            int scale)
        {
            return builder.HasColumnType<Decimal>(string.Format("decimal({0},{1})", (object)precision, (object)scale));
        }

        public static void AddOrUpdate<T>(this DbSet<T> dbSet, DbContext context, T data)
    where T : class
        {
            // Key names come from the EF model's primary key, so keys configured fluently count as
            // well as attribute-marked ones.
            var ids = context.Model.FindEntityType(typeof(T)).FindPrimaryKey().Properties.Select(x => x.Name);

            var t = typeof(T);
            List<System.Reflection.PropertyInfo> keyFields = new List<System.Reflection.PropertyInfo>();
            foreach (PropertyInfo p in t.GetProperties())
            {
                if (ids.Contains(p.Name))
                    keyFields.Add(p);
            }
            // Throws when none of T's public properties carries a primary key name.
            if (keyFields.Count <= 0)
                throw new Exception(t.FullName + " does not have a KeyAttribute field. Unable to exec AddOrUpdate call.");

            // Reads every row of the set, untracked, and all key matching below runs in memory.
            var query = dbSet.AsNoTracking().ToList();

            foreach (var keyField in keyFields)
            {
                var keyVal = keyField.GetValue(data);

                // Each pass keeps only rows whose property equals the value in data, so for a key
                // (A, B) the list is first cut to matching A, then to matching B.
                query = query.Where(p => p.GetType().GetProperty(keyField.Name).GetValue(p).Equals(keyVal)).ToList();
            }

            var obj = query.FirstOrDefault();
            if (obj != null)
            {
                // The match was loaded with AsNoTracking, so setting its state to Modified
                // attaches it and flags every property for update.
                context.Entry(obj).CurrentValues.SetValues(data);
                context.Entry(obj).State = EntityState.Modified;
            }
            else
                dbSet.Add(data);
        }

        /// <summary>
        /// Matches on the properties of whatever object the expression returns, for example x =&gt;
        /// new { x.Code }, instead of on the primary key.
        /// </summary>
        public static void AddOrUpdate<T>(this DbSet<T> dbSet, DbContext context, Expression<Func<T, object>> key, T data)
    where T : class
        {
            var ids = context.Model.FindEntityType(typeof(T)).FindPrimaryKey().Properties.Select(x => x.Name);

            var t = typeof(T);
            var pk = key.Compile()(data);

            // Each property of the returned object is paired by name with the property of T that
            // has the same name.
            var keyFields = pk.GetType().GetProperties().Select(p => t.GetProperty(p.Name)).ToArray();

            if (keyFields == null)
                throw new Exception(t.FullName + " does not have a KeyAttribute field. Unable to exec AddOrUpdate call.");

            var keyVals = keyFields.Select(p => p.GetValue(data));

            var query = dbSet.AsNoTracking().ToList();


            var i = 0; // this PropertyInfo keyField will be used for getting key value in lambda where clause dynamic query
            foreach (var keyVal in keyVals)
            {
                // ToList runs the filter right away, so the captured i still holds the index that
                // belongs to this keyVal.
                query = query.Where(p => p.GetType().GetProperty(keyFields[i].Name).GetValue(p).Equals(keyVal)).ToList();
                i++;
            }

            // Find existing entity with the same key. 
            if (query.Any())
            {
                var existingObj = query.FirstOrDefault();

                // Take all Key attributes of new value and copy to retrieved obj
                var keyAttrs = data.GetType().GetProperties().Where(p => ids.Contains(p.Name)).ToList();
                // Copies the stored primary key values onto data, so matching by another key such
                // as Code keeps the existing Id when SetValues runs.
                if (keyAttrs.Any())
                {
                    foreach (var keyAttr in keyAttrs)
                        // Get matching key from existing
                        keyAttr.SetValue(data, existingObj.GetType().GetProperties().FirstOrDefault(p => p.Name == keyAttr.Name).GetValue(existingObj));
                }

                context.Entry(existingObj).CurrentValues.SetValues(data);
                context.Entry(existingObj).State = EntityState.Modified;

            }
            else
                dbSet.Add(data);
        }

        /// <summary>
        /// Returns true when the entity's runtime type implements the lazy-loader interface of the
        /// EF Core proxies package.
        /// </summary>
        public static bool IsProxyObject(this EntityBase entity)
        {
            var proxyInterface = typeof(IProxyLazyLoader);
            var interfaces = entity.GetType().GetInterfaces();
            return interfaces.Contains(proxyInterface);
        }
    }
}
