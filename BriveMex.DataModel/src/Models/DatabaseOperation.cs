namespace BriveMex.DataModel.Models
{
    /// <summary>
    /// The kind of change a change-history row records.
    /// </summary>
    public enum DatabaseOperation
    {
        Insert = 0,
        Update = 1,
        Delete = 2,
    }
}
