namespace BriveMex.DataModel.Models
{
    /// <summary>
    /// A unit's report category, as the Fusion catalogue gives it (a byte); 0 is none.
    /// </summary>
    public enum ReportCategory : byte
    {
        None = 0,
        Category = 1,
    }
}
