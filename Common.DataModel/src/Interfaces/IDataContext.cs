/*
 * Contract for a unit of work over an EF Core database. It covers queries, attaching, detaching,
 * adding, deleting, cloning and refreshing entities, and reading or setting their tracking state.
 * It also exposes change detection and saving with retry options. Most members are limited to
 * EntityBase types, and disposing it is part of the contract.
 */
using System;
using System.Linq;
using Common.DataModel.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Common.DataModel.Interfaces
{
    public interface IDataContext : IDisposable
    {
        #region Properties
        bool LazyLoadingEnabled { get; set; }
        bool AutoDetectChangesEnabled { get; set; }
        int? CommandTimeout { get; set; }

        #endregion
        #region Query

        /// <summary>
        /// Unlike GetQuery&lt;T&gt;, this accepts any reference type, not only EntityBase types.
        /// </summary>
        IQueryable<T> GetDynamicQuery<T>() where T : class;
        IQueryable GetQuery(System.Type type);
        IQueryable<T> GetQuery<T>() where T : EntityBase;
        #endregion

        #region Attach
        void AttachIfNeeded<T>(T entity) where T : EntityBase;
        void Attach<T>(T entity) where T : EntityBase;
        void AddOrUpdate<T>(T entity) where T : EntityBase;
        #endregion

        #region Detach
        void Detach<T>(T entity) where T : EntityBase;
        #endregion

        #region Add
        void Add<T>(T entity) where T : EntityBase;
        #endregion

        #region Delete
        void Delete<T>(T entity) where T : EntityBase;
        #endregion

        #region Entity Methods

        void CloneEntity<T>(T entity) where T : EntityBase;

        /// <summary>
        /// Queries types that implement IQueryBase instead of deriving from EntityBase.
        /// </summary>
        IQueryable<T> GetNonEntityQuery<T>() where T : class, IQueryBase;

        #endregion

        #region Refresh Data Methods
        void RefreshStoreWins(EntityBase entity);
        #endregion

        #region State

        EntityState GetState(EntityBase entity);

        void SetState(EntityBase entity, EntityState newState);

        void DetectChanges();

        EntityEntry Entry(EntityBase entity);
        DatabaseFacade Database { get; }
        #endregion
        #region Detach

        void DetachAllEntities();

        #endregion

        #region SaveChanges
        /// <summary>
        /// A call with no arguments passes true, true, false and 10 for these four options.
        /// </summary>
        int SaveChanges(
          bool retryOnConcurrenryException = true,
          bool ignoreMissingEntities = true,
          bool retryOnErrors = false,
          int maxRetries = 10);
        void Commit();
        #endregion
    }
}
