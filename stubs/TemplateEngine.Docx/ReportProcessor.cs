// Stand-in for TemplateEngine.Docx's ReportProcessor (TemplateEngine.Docx), which no registry here serves.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using TemplateEngine.Docx.Helpers;

namespace TemplateEngine.Docx.ReportProcessor
{
    /// <summary>
    /// A Word document whose content controls are filled with values. The document is edited in
    /// place and saved when the processor is disposed.
    /// </summary>
    public class ReportProcessor : IDisposable
    {
        private readonly WordprocessingDocument _document;

        public ReportProcessorCache Cache { get; set; }

        private ReportProcessor(WordprocessingDocument document)
        {
            _document = document;
        }

        /// <summary>
        /// Opens an existing .docx for filling.
        /// </summary>
        public static ReportProcessor Open(string path)
        {
            return new ReportProcessor(WordprocessingDocument.Open(path, true));
        }

        /// <summary>
        /// Creates an empty .docx (one empty paragraph) at path, replacing any file there.
        /// </summary>
        public static ReportProcessor Create(string path)
        {
            var document = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document);
            var mainPart = document.AddMainDocumentPart();
            mainPart.Document = new Document(new Body(new Paragraph()));
            return new ReportProcessor(document);
        }

        /// <summary>
        /// Every content control of the body, headers and footers, outer ones before the ones
        /// inside them.
        /// </summary>
        public IEnumerable<ContentControl> GetContentControls()
        {
            return GetRoots().SelectMany(x => x.Descendants<SdtElement>()).Select(x => new ContentControl(x)).ToList();
        }

        /// <summary>
        /// Fills the content controls. Each control's value comes from getValue, given the control,
        /// the parent and current objects, and param. A control holding other controls opens a
        /// scope: for a list value (not a string) its content is repeated once per item, with the
        /// item as the current object of the controls inside and the outer current object as their
        /// parent; for any other value that value becomes their current object. A control without
        /// controls inside shows its value as text (empty for null). An error while filling a
        /// control goes to showException and the control is left as it was.
        /// </summary>
        public void Modify<TParam>(Func<ContentControl, object, object, TParam, object> getValue, Action<Exception, TParam> showException, TParam param)
        {
            foreach (var root in GetRoots())
            {
                FillInside(root, null, null, getValue, showException, param);
            }
        }

        /// <summary>
        /// Saves the document as it is now under path, as a .docx or as a PDF of its text.
        /// </summary>
        public void SaveAs(string path, FileFormat format)
        {
            switch (format)
            {
                case FileFormat.docx:
                    _document.Clone(path).Dispose();
                    break;
                case FileFormat.pdf:
                    PdfWriter.Write(path, GetTextLines());
                    break;
                default:
                    throw new NotSupportedException($"File format {format} is not supported");
            }
        }

        public void Dispose()
        {
            _document.Dispose();
        }

        private IEnumerable<OpenXmlElement> GetRoots()
        {
            var mainPart = _document.MainDocumentPart;
            if (mainPart == null)
            {
                yield break;
            }
            foreach (var header in mainPart.HeaderParts)
            {
                yield return header.Header;
            }
            yield return mainPart.Document.Body;
            foreach (var footer in mainPart.FooterParts)
            {
                yield return footer.Footer;
            }
        }

        /// <summary>
        /// The content controls inside element that no other control inside it encloses.
        /// </summary>
        private static IEnumerable<SdtElement> OuterControls(OpenXmlElement element)
        {
            foreach (var child in element.ChildElements)
            {
                if (child is SdtElement sdt)
                {
                    yield return sdt;
                }
                else
                {
                    foreach (var inner in OuterControls(child))
                    {
                        yield return inner;
                    }
                }
            }
        }

        private void FillInside<TParam>(OpenXmlElement element, object parent, object current,
            Func<ContentControl, object, object, TParam, object> getValue, Action<Exception, TParam> showException, TParam param)
        {
            foreach (var sdt in OuterControls(element).ToList())
            {
                Fill(new ContentControl(sdt), parent, current, getValue, showException, param);
            }
        }

        private void Fill<TParam>(ContentControl control, object parent, object current,
            Func<ContentControl, object, object, TParam, object> getValue, Action<Exception, TParam> showException, TParam param)
        {
            try
            {
                var value = getValue(control, parent, current, param);
                var content = control.Content;
                if (content == null)
                {
                    return;
                }
                control.Element.SdtProperties?.GetFirstChild<ShowingPlaceholder>()?.Remove();

                if (!OuterControls(content).Any())
                {
                    SetText(content, value == null ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture));
                }
                else if (value is IEnumerable items && !(value is string))
                {
                    var template = content.ChildElements.Select(x => x.CloneNode(true)).ToList();
                    content.RemoveAllChildren();
                    foreach (var item in items)
                    {
                        foreach (var part in template)
                        {
                            var copy = content.AppendChild(part.CloneNode(true));
                            if (copy is SdtElement sdt)
                            {
                                Fill(new ContentControl(sdt), current, item, getValue, showException, param);
                            }
                            else
                            {
                                FillInside(copy, current, item, getValue, showException, param);
                            }
                        }
                    }
                    if (!content.HasChildren)
                    {
                        RemoveEmpty(control.Element);
                    }
                }
                else
                {
                    FillInside(content, current, value, getValue, showException, param);
                }
            }
            catch (Exception e)
            {
                showException(e, param);
            }
        }

        /// <summary>
        /// Removes a repeated control that got no items; a table cell keeps the paragraph Word
        /// requires of it.
        /// </summary>
        private static void RemoveEmpty(SdtElement element)
        {
            var parent = element.Parent;
            element.Remove();
            if (parent is TableCell cell && !cell.Elements<Paragraph>().Any())
            {
                cell.AppendChild(new Paragraph());
            }
        }

        /// <summary>
        /// Replaces the content with one run of text, formatted like the content's first run
        /// (without the placeholder style). Line breaks in the text become Word line breaks.
        /// </summary>
        private static void SetText(OpenXmlCompositeElement content, string text)
        {
            var runProperties = (RunProperties)content.Descendants<Run>().FirstOrDefault()?.RunProperties?.CloneNode(true);
            var style = runProperties?.RunStyle;
            if (style?.Val?.Value == "PlaceholderText")
            {
                style.Remove();
            }
            var run = new Run();
            if (runProperties != null)
            {
                run.AppendChild(runProperties);
            }
            var lines = text.Replace("\r\n", "\n").Split('\n');
            for (var i = 0; i < lines.Length; i++)
            {
                if (i > 0)
                {
                    run.AppendChild(new Break());
                }
                run.AppendChild(new Text(lines[i]) { Space = SpaceProcessingModeValues.Preserve });
            }

            switch (content)
            {
                case SdtContentRun _:
                    content.RemoveAllChildren();
                    content.AppendChild(run);
                    break;
                case SdtContentCell _:
                case SdtContentRow _:
                    var cells = content.Descendants<TableCell>().ToList();
                    for (var i = 0; i < cells.Count; i++)
                    {
                        SetCellText(cells[i], i == 0 ? run : null);
                    }
                    break;
                default:
                    var paragraphProperties = content.Descendants<Paragraph>().FirstOrDefault()?.ParagraphProperties?.CloneNode(true);
                    content.RemoveAllChildren();
                    var paragraph = new Paragraph();
                    if (paragraphProperties != null)
                    {
                        paragraph.AppendChild(paragraphProperties);
                    }
                    paragraph.AppendChild(run);
                    content.AppendChild(paragraph);
                    break;
            }
        }

        private static void SetCellText(TableCell cell, Run run)
        {
            var paragraphProperties = cell.Elements<Paragraph>().FirstOrDefault()?.ParagraphProperties?.CloneNode(true);
            foreach (var block in cell.ChildElements.Where(x => !(x is TableCellProperties)).ToList())
            {
                block.Remove();
            }
            var paragraph = new Paragraph();
            if (paragraphProperties != null)
            {
                paragraph.AppendChild(paragraphProperties);
            }
            if (run != null)
            {
                paragraph.AppendChild(run);
            }
            cell.AppendChild(paragraph);
        }

        /// <summary>
        /// The document's text, one entry per paragraph and per table row (cells separated by
        /// tabs), headers first and footers last.
        /// </summary>
        private List<string> GetTextLines()
        {
            var lines = new List<string>();
            foreach (var root in GetRoots())
            {
                AddTextLines(root, lines);
            }
            return lines;
        }

        private static void AddTextLines(OpenXmlElement element, List<string> lines)
        {
            foreach (var child in element.ChildElements)
            {
                switch (child)
                {
                    case Paragraph paragraph:
                        lines.AddRange(GetText(paragraph).Split('\n'));
                        break;
                    case TableRow row:
                        lines.Add(string.Join("\t", row.Descendants<TableCell>().Select(c => string.Join(" ", c.Descendants<Paragraph>().Select(GetText)))));
                        break;
                    default:
                        AddTextLines(child, lines);
                        break;
                }
            }
        }

        private static string GetText(Paragraph paragraph)
        {
            var text = new System.Text.StringBuilder();
            foreach (var element in paragraph.Descendants())
            {
                switch (element)
                {
                    case Text t:
                        text.Append(t.Text);
                        break;
                    case TabChar _:
                        text.Append('\t');
                        break;
                    case Break _:
                        text.Append('\n');
                        break;
                }
            }
            return text.ToString();
        }
    }
}
