// Stand-in for TemplateEngine.Docx's ContentControl (TemplateEngine.Docx), which no registry here serves.
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace TemplateEngine.Docx.ReportProcessor
{
    /// <summary>
    /// A Word content control of a template. Its key is the control's tag, or its title when it
    /// has no tag.
    /// </summary>
    public class ContentControl
    {
        internal SdtElement Element { get; }

        public string Key { get; }

        internal ContentControl(SdtElement element)
        {
            Element = element;
            var properties = element.SdtProperties;
            Key = properties?.GetFirstChild<Tag>()?.Val?.Value
                  ?? properties?.GetFirstChild<SdtAlias>()?.Val?.Value
                  ?? string.Empty;
        }

        /// <summary>
        /// The element holding the control's content (sdtContent).
        /// </summary>
        internal OpenXmlCompositeElement Content =>
            Element.ChildElements.OfType<OpenXmlCompositeElement>().FirstOrDefault(x => x.LocalName == "sdtContent");
    }
}
