namespace Common.DataModel.Interfaces
{
    /// <summary>
    /// Marks a keyless type that maps only query results, read through GetNonEntityQuery.
    /// </summary>
    public interface IQueryBase
    {
    }
}
