/*
 * A factory is obtained through the static CreateDataContextFactory methods, which construct it
 * from ConnectionStringSettings and hand it out only after TestConnection reaches the server. The
 * constructor parses the connection string once to fill DataSource and InitialCatalog. GetContext
 * builds fresh provider options on each call and passes them, with the factory's log callback, to
 * the caller's delegate, which creates the concrete context. ConnectionString is the only mutable
 * state: TestConnection swaps it for a while, and GetContext and NewConnectionStringBuilder read
 * it when they are called.
 */
using System;
using System.Configuration;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Common.DataModel.Models;
using Common.DataModel.Interfaces;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using System.Data.Common;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;

namespace Common.DataModel
{
    /// <summary>
    /// Builds contexts for SQL Server or MySQL, chosen by the provider name from configuration. The
    /// concrete context is created by the supplied delegate.
    /// </summary>
    public class DataContextFactory<TDataContext> : IDataContextFactory where TDataContext : BaseDataContext
    {
        /// <summary>
        /// The factory passes its own log callback and the caller's startTransaction and
        /// lazyLoadEnabled flags straight through, so the delegate only has to call the
        /// TDataContext constructor.
        /// </summary>
        public delegate TDataContext CreateNewContextDelegate(DbContextOptionsBuilder<TDataContext> optionsBuilder, BaseDataContext.WriteToLog log, bool startTransaction, bool lazyLoadEnabled);

        /// <summary>
        /// These are matched against ConnectionStringSettings.ProviderName. With any other value,
        /// GetContext returns null.
        /// </summary>
        private const string MsSqlProviderName = "System.Data.SqlClient";
        private const string MySqlProviderName = "MySql.Data.MySqlClient";

        /// <summary>
        /// Null when no callback was given; every use goes through ?.Invoke, so logging is simply
        /// skipped then.
        /// </summary>
        private readonly BaseDataContext.WriteToLog _writeToLog;
        private readonly CreateNewContextDelegate _createNewContext;
        public string DataSource { get; }
        public string InitialCatalog { get; }

        public string ProviderName { get; }
        /// <summary>
        /// The private setter exists for TestConnection, which points it at a string without a
        /// catalog and then restores it.
        /// </summary>
        public string ConnectionString { get; private set; }


        private DataContextFactory(string providerName, string connectionString, CreateNewContextDelegate createNewContext, BaseDataContext.WriteToLog writeToLog = null)
        {
            ProviderName = providerName ?? throw new ArgumentNullException(nameof(providerName));
            ConnectionString = connectionString ?? throw new ArgumentNullException(nameof(connectionString));
            _createNewContext = createNewContext ?? throw new ArgumentNullException(nameof(createNewContext));
            // Every provider other than MySQL, including an unknown one, is parsed with
            // SqlConnectionStringBuilder here, even though GetContext returns null for unknown
            // providers.
            if (ProviderName == MySqlProviderName)
            {
                var msb = NewConnectionStringBuilder();
                // MySQL accepts several aliases, so the first present one wins. For
                // "Host=db1;Database=app", Server is missing and Host gives "db1".
                DataSource = GetConnectionValue(msb, "Server", "Host", "Data Source");
                InitialCatalog = GetConnectionValue(msb, "Database", "Initial Catalog");
            }
            else
            {
                var sb = new SqlConnectionStringBuilder(ConnectionString);
                DataSource =sb.DataSource;
                InitialCatalog = sb.InitialCatalog;
            }
            _writeToLog = writeToLog;
        }

        /// <summary>
        /// Tries the keys in order and returns the first non-null value as text, or an empty string
        /// when no key is present.
        /// </summary>
        private static string GetConnectionValue(DbConnectionStringBuilder sb, params string[] keys)
        {
            foreach (var key in keys)
            {
                if (sb.TryGetValue(key, out var value) && value != null)
                    return value.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// A new builder is made from the current ConnectionString on every call, so callers can
        /// edit it without touching the stored string.
        /// </summary>
        private DbConnectionStringBuilder NewConnectionStringBuilder() => ProviderName == MySqlProviderName
            ? new DbConnectionStringBuilder { ConnectionString = ConnectionString }
            : new SqlConnectionStringBuilder(ConnectionString);

        /// <summary>
        /// The factory is returned only after its connection test passes. Any failure is logged and
        /// rethrown.
        /// </summary>
        public static async Task<IDataContextFactory> CreateDataContextFactory(ILoggerFactory loggerFactory, CreateNewContextDelegate createNewContext, ConnectionStringSettings connectionStringSetting)
        {
            // The log category is the TDataContext type.
            var logger = loggerFactory.CreateLogger(typeof(TDataContext));
            try
            {
                // The lambda adapts the ILogger to WriteToLog, so contexts created later by this
                // factory log to the same category.
                IDataContextFactory newFactory = new DataContextFactory<TDataContext>(connectionStringSetting.ProviderName, connectionStringSetting.ConnectionString, createNewContext, writeToLog: (level, msg) => logger.Log(level, msg));
                await newFactory.TestConnection();
                return newFactory;
            }
            catch(Exception e)
            {
                logger.LogError(e, "Error when creating data context factory");
                throw;
            }
        }

        /// <summary>
        /// Same as the ILoggerFactory overload, but logs through the given callback. With a null
        /// callback, a failure is rethrown without being logged.
        /// </summary>
        public static async Task<IDataContextFactory> CreateDataContextFactory(BaseDataContext.WriteToLog writeToLog, CreateNewContextDelegate createNewContext, ConnectionStringSettings connectionStringSetting)
        {
            try
            {
                IDataContextFactory newFactory = new DataContextFactory<TDataContext>(connectionStringSetting.ProviderName, connectionStringSetting.ConnectionString, createNewContext, writeToLog);
                await newFactory.TestConnection();
                return newFactory;
            }
            catch (Exception e)
            {
                writeToLog?.Invoke(LogLevel.Error, $"Error when creating data context factory: {e}");
                throw;
            }
        }

        /// <summary>
        /// Each call returns a new context, which the caller must dispose. Returns null for an
        /// unknown provider. Only a context asked for lazy loading gets lazy-loading proxies, since
        /// DataExtensions.CopyDatabaseFieldsFrom can't clone a proxy.
        /// </summary>
        public IDataContext GetContext(bool startTransaction = false, bool lazyLoadingEnabled = false)
        {
            IDataContext dataContext = null;

            switch (ProviderName)
            {
                case MsSqlProviderName:
                    // A new options builder per call, so no options are shared between contexts.
                    var optionsBuilder1 = new DbContextOptionsBuilder<TDataContext>();
                    optionsBuilder1.UseSqlServer(ConnectionString);
                    if (lazyLoadingEnabled)
                        optionsBuilder1.UseLazyLoadingProxies();
                    // The delegate's result is returned as is; the factory neither tracks nor
                    // disposes it.
                    dataContext = _createNewContext(optionsBuilder1, _writeToLog, startTransaction, lazyLoadingEnabled);
                    break;
                case MySqlProviderName:
                    var optionsBuilder2 = new DbContextOptionsBuilder<TDataContext>();
                    optionsBuilder2.UseMySQL(ConnectionString);
                    if (lazyLoadingEnabled)
                        optionsBuilder2.UseLazyLoadingProxies();
                    dataContext = _createNewContext(optionsBuilder2, _writeToLog, startTransaction, lazyLoadingEnabled);
                    break;
            }
            return dataContext;
        }

        /// <summary>
        /// Reached through the interface by both CreateDataContextFactory overloads before the
        /// factory is returned.
        /// </summary>
        public async Task TestConnection()
        {
            _writeToLog?.Invoke(LogLevel.Information, "Testing SQL connection...");
            // This builder is only for the logged text, so masking the password here leaves the
            // working string intact.
            var logSb = NewConnectionStringBuilder();
            // The password is masked only in this logged copy. ConnectionString itself is
            // untouched.
            foreach (var key in new[] { "Password", "Pwd" })
                if (logSb.TryGetValue(key, out var password) && !string.IsNullOrEmpty(password as string))
                    logSb[key] = "*****";
            _writeToLog?.Invoke(LogLevel.Information, $"Connection string is '{logSb.ConnectionString}'");
            // The test runs with InitialCatalog cleared, so it reaches the server even when the
            // database does not exist yet. The original string is put back in finally, including
            // when the test throws.
            var originalConnectionString = ConnectionString;
            var sb = NewConnectionStringBuilder();
            // Both keys are removed because SQL Server uses Initial Catalog and MySQL may use
            // Database.
            sb.Remove("Initial Catalog");
            sb.Remove("Database");
            // GetContext reads this property, so the context created below connects without a
            // catalog. Until finally runs, any other GetContext call on this instance does the
            // same.
            ConnectionString = sb.ConnectionString;
            try
            {
                // The defaults apply here: no transaction and no lazy-loading proxies.
                using (var dataContext = GetContext())
                {
                    _writeToLog?.Invoke(LogLevel.Information, "Opening database connection...");
                    await dataContext.Database.CanConnectAsync();
                    _writeToLog?.Invoke(LogLevel.Information, "SQL connection OK");
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                ConnectionString = originalConnectionString;
            }
        }

        /// <summary>
        /// Unlike TestConnection, this uses the configured catalog.
        /// </summary>
        public bool DatabaseExists()
        {
            // This uses the restored ConnectionString, so the context targets the configured
            // database.
            using (var dataContext = GetContext())
            {
                // The creator service checks whether the named database exists on the server; the
                // context is disposed when the using block ends.
                return (dataContext.Database.GetService<IDatabaseCreator>() as RelationalDatabaseCreator).Exists();
            }
        }
    }
}
