/*
 * Contract for creating IDataContext instances and reporting connection details. It can also test
 * the connection and check whether the database exists.
 */
using System.Threading.Tasks;

namespace Common.DataModel.Interfaces
{
    public interface IDataContextFactory
    {

        #region Properties

        string DataSource { get; }

        string InitialCatalog { get; }

        string ProviderName { get; }

        string ConnectionString { get; }

        #endregion


        #region Methods

        /// <summary>
        /// By default the context starts no transaction and has lazy loading off.
        /// </summary>
        IDataContext GetContext(bool startTransaction = false, bool lazyLoadingEnabled = false);

        System.Threading.Tasks.Task TestConnection();

        bool DatabaseExists();

        #endregion Methods

    }
}
