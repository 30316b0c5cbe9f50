/*
 * Keeps entities in memory lists keyed by type and implements IDataContext without a database.
 * Saving, committing, change detection and state changes do nothing, and GetState reports every
 * entity as detached. Add places an entity in the list for T and in the lists for each
 * non-abstract base type of its runtime type, and GetQuery and GetQuery(Type) read those lists
 * back. The attach, clone and add-or-update calls all route to Add, and Detach routes to Delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.DataModel.Models;
using Common.DataModel.Interfaces;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore;

namespace Common.DataModel
{
    public sealed class DummyContext : IDataContext
    {
        /// <summary>
        /// Each list holds distinct entities as judged by Contains, which for EntityBase means
        /// equal Id when either Id is positive.
        /// </summary>
        private readonly Dictionary<Type, List<object>> _sets = new Dictionary<Type, List<object>>();

        public DatabaseFacade Database { get; }
        public bool LazyLoadingEnabled { get; set; }
        public bool AutoDetectChangesEnabled { get; set; }
        public int? CommandTimeout { get; set; }

        public void Add<T>(T entity) where T : EntityBase
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }
            var entityType = entity.GetType();
            var dbSetList = GetDbSet<T>();
            if (!dbSetList.Contains(entity))
            {
                dbSetList.Add(entity);
            }

            var baseType = entityType.BaseType;
            // The walk stops at the first abstract base. For an entity of class B deriving from A,
            // which derives from EntityBase, added as B, the entity is listed under B and A but
            // never under EntityBase.
            while (baseType != null && !baseType.IsAbstract)
            {
                dbSetList = GetDbSet(baseType);
                if (!dbSetList.Contains(entity))
                {
                    dbSetList.Add(entity);
                }
                baseType = baseType.BaseType;
            }
        }

        public void AddOrUpdate<T>(T entity) where T : EntityBase
        {
            Add(entity);
        }

        public void Attach<T>(T entity) where T : EntityBase
        {
            Add(entity);
        }

        public void AttachIfNeeded<T>(T entity) where T : EntityBase
        {
            Add(entity);
        }

        public void CloneEntity<T>(T entity) where T : EntityBase
        {
            Add(entity);
        }

        public void Commit()
        {
        }

        public void Delete<T>(T entity) where T : EntityBase
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }
            var entityType = entity.GetType();
            // Removes only from the list keyed by the runtime type, so entries added under base
            // types remain.
            var dbSetList = GetDbSet(entityType);
            if (dbSetList.Contains(entity))
            {
                dbSetList.Remove(entity);
            }
        }

        public void Detach<T>(T entity) where T : EntityBase
        {
            Delete(entity);
        }

        public void DetachAllEntities()
        {
            // Drops every list, not only the entries, so later queries start from freshly created
            // empty lists.
            _sets.Clear();
        }

        public void DetectChanges()
        {
        }

        public void Dispose()
        {
        }

        public EntityEntry Entry(EntityBase entity)
        {
            return null;
        }

        public IQueryable<T> GetQuery<T>() where T : EntityBase
        {
            var sets = GetDbSet<T>();
            return sets.Cast<T>().AsQueryable();
        }

        public EntityState GetState(EntityBase entity)
        {
            return EntityState.Detached;
        }

        public void RefreshStoreWins(EntityBase entity)
        {
        }

        public int SaveChanges(bool retryOnConcurrencyException = true, bool ignoreMissingEntities = true, bool retryOnErrors = false, int maxRetries = 10)
        {
            // Reports one written row without doing anything, whatever the arguments.
            return 1;
        }

        public void SetState(EntityBase entity, EntityState newState)
        {
        }

        /// <summary>
        /// Creates an empty list on first request, so querying a type never added returns an empty
        /// result rather than failing.
        /// </summary>
        private List<object> GetDbSet<T>() where T : class
        {
            var type = typeof(T);
            if (!_sets.ContainsKey(type))
            {
                _sets.Add(type, new List<object>());
            }
            return _sets[type];
        }

        private List<object> GetDbSet(Type type)
        {
            if (!_sets.ContainsKey(type))
            {
                _sets.Add(type, new List<object>());
            }
            return _sets[type];
        }

        public IQueryable<T> GetDynamicQuery<T>() where T : class
        {
            var sets = GetDbSet<T>();
            return sets.Cast<T>().AsQueryable();
        }
        IQueryable<T> IDataContext.GetNonEntityQuery<T>()
        {
            throw new NotSupportedException();
        }

        public IQueryable GetQuery(Type type)
        {
            var sets = GetDbSet(type);
            return sets.AsQueryable();
        }
    }
}
