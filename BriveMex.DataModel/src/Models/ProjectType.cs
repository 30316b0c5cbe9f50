namespace BriveMex.DataModel.Models
{
    /// <summary>
    /// Fresh and FreshTarget are one type (a new-build site), Redevelopment and ReDevelopTarget another.
    /// </summary>
    public enum ProjectType
    {
        Fresh = 0,
        FreshTarget = Fresh,
        Redevelopment = 1,
        ReDevelopTarget = Redevelopment,
    }
}
