namespace BriveMex.DataModel.Models
{
    /// <summary>
    /// The output format of a report; the names are matched against file extensions.
    /// </summary>
    public enum FileFormat
    {
        docx = 0,
        pdf = 1,
    }
}
