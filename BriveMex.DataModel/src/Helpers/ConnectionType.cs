/*
 * Database kinds for a connection, with Undefined as the zero default.
 */
namespace BriveMex.DataModel.Helpers
{
    public enum ConnectionType
    {
        Undefined,
        MsSql,
        MySql
    }
}
