// Stand-in for TemplateEngine.Docx's FileFormat (TemplateEngine.Docx), which no registry here serves.
namespace TemplateEngine.Docx.Helpers
{
    /// <summary>
    /// The formats a filled document can be saved as.
    /// </summary>
    public enum FileFormat
    {
        docx,
        pdf
    }
}
