/*
 * Builds one data context factory for the whole test run on MariaDB, through the program's MySQL
 * code path. The schema is wiped and created once, under a lock, before any caller receives the
 * factory.
 */
using System;
using System.Configuration;
using BriveMex.DataModel;
using Common.DataModel;
using Common.DataModel.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging.Abstractions;

namespace BriveMex.Tests.DataModel
{
    /// <summary>
    /// The MariaDB test database, reached through the program's own factory on its MySQL path.
    /// The connection string comes from BRIVEMEX_TEST_DB, with a loopback default. The schema is
    /// made anew once per test run.
    /// </summary>
    public static class TestDatabase
    {
        public const string DefaultConnectionString = "Data Source=127.0.0.1;Initial Catalog=brivemex_test;User ID=brivemex;Password=brivemex";

        private static readonly object _lock = new object();
        private static IDataContextFactory _factory;

        /// <summary>
        /// Builds new settings on every read, using the BRIVEMEX_TEST_DB variable when it is set.
        /// </summary>
        public static ConnectionStringSettings ConnectionStringSettings =>
            new ConnectionStringSettings("DataContext", Environment.GetEnvironmentVariable("BRIVEMEX_TEST_DB") ?? DefaultConnectionString, "MySql.Data.MySqlClient");

        /// <summary>
        /// Passed to the factory to build each context. It uses the options, the log delegate and
        /// the flags the factory gives it.
        /// </summary>
        public static DataContext CreateContext(DbContextOptionsBuilder<DataContext> optionsBuilder, BaseDataContext.WriteToLog log, bool startTransaction, bool lazyLoadingEnabled)
        {
            return new DataContext(optionsBuilder.Options, log, NullLoggerFactory.Instance, startTransaction) { LazyLoadingEnabled = lazyLoadingEnabled };
        }

        public static IDataContextFactory Factory
        {
            get
            {
                // The lock makes tests that start in parallel share a single factory and a single
                // schema build.
                lock (_lock)
                {
                    if (_factory == null)
                    {
                        // Blocks on the asynchronous factory creation, because a property getter
                        // cannot await.
                        var factory = DataContextFactory<DataContext>.CreateDataContextFactory(NullLoggerFactory.Instance, CreateContext, ConnectionStringSettings).GetAwaiter().GetResult();
                        using (var context = factory.GetContext())
                        {
                            // EnsureDeleted drops what an earlier run left, and EnsureCreated then
                            // builds the schema from the model without running migrations.
                            context.Database.EnsureDeleted();
                            context.Database.EnsureCreated();
                        }
                        // Stored only after the schema exists, so no caller sees a factory over a
                        // half-built database.
                        _factory = factory;
                    }
                    return _factory;
                }
            }
        }
    }
}
