/*
 * Wraps an Entity Framework Core DbContext behind IDataContext, adding an optional transaction
 * opened at construction, retry logic around saving, and automatic stamping of creation and
 * modification times on EntityBase entries. A save goes from SaveChanges through a retry loop into
 * InnerSaveChanges, which calls the OnSaveChanges hook, stamps the dates and then runs the base
 * save. AfterSaveChanges runs once, after the loop succeeds. The constructor, Commit and Dispose
 * share the transaction fields: a transaction begun in the constructor is rolled back on Dispose
 * unless Commit ran first.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using Common.DataModel.Helpers;
using Common.DataModel.Interfaces;
using Common.DataModel.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;
using Microsoft.Data.SqlClient;

namespace Common.DataModel
{
    public class BaseDataContext : DbContext, IDataContext
    {
        /// <summary>
        /// Callback that receives save errors and SQL exceptions as text. It may be null, in which
        /// case logging is skipped.
        /// </summary>
        public delegate void WriteToLog(LogLevel logLevel, string message);

        private readonly WriteToLog _log;

        /// <summary>
        /// Set only when the constructor is asked to start a transaction. Dispose rolls it back
        /// unless Commit has set _transactionCommited.
        /// </summary>
        private IDbContextTransaction _transaction;
        private bool _transactionCommited;

        public string ProviderName => Database.ProviderName;
        public DatabaseFacade Database => base.Database;

        public bool LazyLoadingEnabled
        {
            get
            {
                return ChangeTracker.LazyLoadingEnabled;
            }
            set
            {
                ChangeTracker.LazyLoadingEnabled = value;
            }
        }

        public bool AutoDetectChangesEnabled
        {
            get
            {
                return ChangeTracker.AutoDetectChangesEnabled;
            }
            set
            {
                ChangeTracker.AutoDetectChangesEnabled = value;
            }
        }

        public int? CommandTimeout
        {
            get => Database.GetCommandTimeout();
            set => Database.SetCommandTimeout(value);
        }

        /// <summary>
        /// The transaction begins immediately, so it wraps every save made through this instance
        /// until Commit or Dispose.
        /// </summary>
        public BaseDataContext(DbContextOptions dbContextOptions, WriteToLog writeToLog, bool startTransaction = false, bool lazyLoadingEnabled = false) : base(dbContextOptions)
        {
            _log = writeToLog;
            LazyLoadingEnabled = lazyLoadingEnabled;
            if (startTransaction)
            {
                _transactionCommited = false;
                _transaction = Database.BeginTransaction();
            }
        }

        /// <summary>
        /// Routes the EF Core entry point through the retrying overload with concurrency retries
        /// on, missing entities ignored, error retries off and a limit of 10.
        /// </summary>
        public override int SaveChanges()
        {
            return SaveChanges(true, true, false, 10);
        }

        /// <summary>
        /// Loops until a save succeeds or a retry condition fails. On a concurrency conflict, each
        /// entry whose row still exists takes the database values as its original values, so the
        /// next attempt passes the check and overwrites the stored row. Each such entry uses one
        /// retry: with maxRetries 10 and three such entries, 7 remain. If every conflicting entry
        /// is missing and ignored, no retry happens and -1 is returned.
        /// </summary>
        public int SaveChanges(bool retryOnConcurrencyException = true, bool ignoreMissingEntities = true, bool retryOnErrors = false, int maxRetries = 10)
        {
            var insertedRecords = -1;
            bool tryAgain;
            do
            {
                tryAgain = false;
                try
                {
                    insertedRecords = InnerSaveChanges();
                }
                catch (DbUpdateConcurrencyException dce)
                {
                    if (!retryOnConcurrencyException || maxRetries < 1) throw;
                    foreach (var entry in dce.Entries)
                    {
                        var dbValues = entry.GetDatabaseValues();
                        if (dbValues != null)
                        {
                            entry.OriginalValues.SetValues(dbValues);
                            tryAgain = true;
                            maxRetries--;
                        }
                        else
                        {
                            // A row deleted in the database can only be reported, not retried, so
                            // it throws EntityDeletedException when ignoreMissingEntities is
                            // false.
                            if (!ignoreMissingEntities)
                            {
                                throw new EntityDeletedException(entry);
                            }
                        }
                    }
                }
                catch (DbUpdateException ex)
                {
                    _log?.Invoke(LogLevel.Error, ex.ToString());
                    // Only an update failure whose third-level inner exception is a Win32Exception
                    // with native error code 258 may be retried, and only when retryOnErrors is
                    // set. Any other DbUpdateException is rethrown after logging.
                    var ex2 = ex?.InnerException?.InnerException?.InnerException as Win32Exception;
                    if (ex2 != null
                        && ex2.NativeErrorCode == 258
                        )
                    {
                        if (!retryOnErrors || maxRetries < 0) throw;

                        tryAgain = true;
                        maxRetries--;
                        // continue jumps to the while test, where tryAgain being true repeats the
                        // save.
                        continue;
                    }
                    throw;
                }
                catch(Exception ex)
                {
                    _log?.Invoke(LogLevel.Error, ex.ToString());
                    throw;
                }
            } while (tryAgain);

            // Runs once, after the whole retry loop, not after each attempt.
            AfterSaveChanges();                       

            return insertedRecords;
        }

        private int InnerSaveChanges()
        {
            var insertedRecords = -1;
            try
            {
                Stopwatch.StartNew();

                // Runs before the stamping loop below, so entities the hook adds are stamped as
                // well.
                OnSaveChanges();

                foreach (var entry in ChangeTracker.Entries())
                {
                    var entity = entry.Entity as EntityBase;
                    if (entity != null)
                    {
                        if (entry.State == EntityState.Added)
                        {
                            // Both dates get the local time at save, replacing the values set by
                            // the EntityBase constructor.
                            entity.CreatedDate = DateTime.Now;
                            entity.ModifiedDate = DateTime.Now;
                        }
                        else if (entry.State == EntityState.Modified)
                        {
                            // ModifiedDate is a concurrency token, so the update is checked
                            // against its previous stored value while this new one is written.
                            entity.ModifiedDate = DateTime.Now;
                        }
                    }
                }

                insertedRecords = base.SaveChanges();
            }
            catch (Microsoft.Data.SqlClient.SqlException ex)
            {
                _log?.Invoke(LogLevel.Information, ex.ToString());
                throw;
            }

            return insertedRecords;
        }

        protected virtual void OnSaveChanges() { }
        protected virtual void AfterSaveChanges() { }

        /// <summary>
        /// Discards local edits by copying the original values back into the current ones, then
        /// reloads the row from the database.
        /// </summary>
        void IDataContext.RefreshStoreWins(EntityBase entity)
        {
            var entityEntry = Entry(entity);
            entityEntry.CurrentValues.SetValues(entityEntry.OriginalValues);
            entityEntry.Reload();
        }

        public IQueryable<T> GetQuery<T>() where T : EntityBase
        {
            return Set<T>();
        }

        public IQueryable<T> GetNonEntityQuery<T>() where T : class, IQueryBase
        {
            return Set<T>();
        }

        public EntityEntry Entry(EntityBase entity)
        {
            return base.Entry(entity);
        }

        public EntityState GetState(EntityBase entity)
        {
            return Entry(entity).State;
        }

        public void SetState(EntityBase entity, EntityState newState)
        {
            var currentState = Entry(entity).State;
            if (currentState != newState)
                base.Entry(entity).State = newState;
        }

        public void DetectChanges()
        {
            ChangeTracker.DetectChanges();
        }

        /// <summary>
        /// Attaches only detached entities. Null is ignored, and an entity that is already tracked
        /// keeps its current state.
        /// </summary>
        public void AttachIfNeeded<T>(T entity) where T : EntityBase
        {
            if (entity != null)
            {
                var currentState = GetState(entity);
                if (currentState == EntityState.Detached)
                    Set<T>().Attach(entity);
            }
        }

        public void Attach<T>(T entity) where T : EntityBase
        {
            Set<T>().Attach(entity);
        }

        public void AddOrUpdate<T>(T entity) where T : EntityBase
        {
            Set<T>().AddOrUpdate(this, entity);
        }

        public void Detach<T>(T entity) where T : EntityBase
        {
            base.Entry(entity).State = EntityState.Detached;
        }

        public void Add<T>(T entity) where T : EntityBase
        {
            Set<T>().Add(entity);
        }

        /// <summary>
        /// Detaches the instance, clears Id so the database issues a new identity, and adds it
        /// back, so the same object is inserted as a new row on the next save.
        /// </summary>
        public void CloneEntity<T>(T entity) where T : EntityBase
        {
            Detach(entity);
            entity.Id = 0;
            Add(entity);
        }

        void IDataContext.Delete<T>(T entity)
        {
            Set<T>().Remove(entity);
        }

        public void DetachAllEntities()
        {
            // Copied to a list first, because changing State while the tracker is being enumerated
            // would alter the sequence being read.
            var changedEntriesCopy = ChangeTracker.Entries().ToList();

            foreach (var entry in changedEntriesCopy)
            {
                if (entry.State != EntityState.Detached && entry.Entity != null)
                    entry.State = EntityState.Detached;
            }
        }

        public void Commit()
        {
            if (_transaction != null)
            {
                _transaction.Commit();
                _transactionCommited = true;
            }
        }

        public IQueryable GetQuery(Type type)
        {
            // Calls the generic Set<TEntity>() for a type known only at run time; the overload
            // without parameters, since Set<TEntity>(string name) exists too.
            var method = typeof(DbContext).GetMethod(nameof(DbContext.Set), System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, Type.EmptyTypes);
            var generic = method.MakeGenericMethod(type);
            return generic.Invoke(this, null) as IQueryable;
        }

        /// <summary>
        /// Searches the assembly of the runtime context type for non-interface types assignable to
        /// T and queries each one through GetQuery(Type). The outer from runs over an in-memory
        /// type list, so the per-type results are combined in memory when the query is enumerated.
        /// </summary>
        public IQueryable<T> GetDynamicQuery<T>() where T : class
        {
            var types = GetType().Assembly.GetTypes().Where(type => typeof(T).IsAssignableFrom(type) && !type.IsInterface);
            var query = from type in types
                        from entity in GetQuery(type).Cast<T>()
                        select entity;
            return query.AsQueryable();
        }

        /// <summary>
        /// Rolls back a transaction started in the constructor unless Commit ran, then releases it
        /// before disposing the context.
        /// </summary>
        public override void Dispose()
        {
            if (_transaction != null)
            {
                if (!_transactionCommited)
                    _transaction.Rollback();
                _transaction.Dispose();
                _transaction = null;
            }

            base.Dispose();
        }
    }
}
