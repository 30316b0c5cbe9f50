// Part of the stand-in for TemplateEngine.Docx (TemplateEngine.Docx), which no registry here serves: its PDF output.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace TemplateEngine.Docx.ReportProcessor
{
    /// <summary>
    /// Writes lines of text as a plain PDF: A4 pages, Helvetica 11 pt, long lines wrapped at
    /// word boundaries. Characters outside Latin-1 (other than the euro sign) print as '?'.
    /// </summary>
    internal static class PdfWriter
    {
        private const double PageWidth = 595;
        private const double PageHeight = 842;
        private const double Margin = 56;
        private const double FontSize = 11;
        private const double Leading = 14;
        private const int MaxChars = 90;

        public static void Write(string path, IEnumerable<string> lines)
        {
            var pages = Paginate(Wrap(lines));
            var latin1 = Encoding.Latin1;
            var objects = new List<byte[]>();
            // 1 catalog, 2 page tree, 3 font, then a page and its content stream per page.
            var kids = new StringBuilder();
            for (var i = 0; i < pages.Count; i++)
            {
                kids.Append($"{4 + 2 * i} 0 R ");
            }
            objects.Add(latin1.GetBytes("<< /Type /Catalog /Pages 2 0 R >>"));
            objects.Add(latin1.GetBytes($"<< /Type /Pages /Kids [{kids}] /Count {pages.Count} >>"));
            objects.Add(latin1.GetBytes("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"));
            for (var i = 0; i < pages.Count; i++)
            {
                objects.Add(latin1.GetBytes(string.Format(CultureInfo.InvariantCulture,
                    "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {0} {1}] /Resources << /Font << /F1 3 0 R >> >> /Contents {2} 0 R >>",
                    PageWidth, PageHeight, 5 + 2 * i)));
                var stream = latin1.GetBytes(PageContent(pages[i]));
                var streamObject = new MemoryStream();
                var head = latin1.GetBytes($"<< /Length {stream.Length} >>\nstream\n");
                streamObject.Write(head, 0, head.Length);
                streamObject.Write(stream, 0, stream.Length);
                var tail = latin1.GetBytes("\nendstream");
                streamObject.Write(tail, 0, tail.Length);
                objects.Add(streamObject.ToArray());
            }

            using (var file = File.Create(path))
            {
                var offsets = new List<long>();
                WriteText(file, "%PDF-1.4\n");
                for (var i = 0; i < objects.Count; i++)
                {
                    offsets.Add(file.Position);
                    WriteText(file, $"{i + 1} 0 obj\n");
                    file.Write(objects[i], 0, objects[i].Length);
                    WriteText(file, "\nendobj\n");
                }
                var xref = file.Position;
                var table = new StringBuilder();
                table.Append($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
                foreach (var offset in offsets)
                {
                    table.Append(offset.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
                }
                table.Append($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
                WriteText(file, table.ToString());
            }
        }

        private static void WriteText(Stream stream, string text)
        {
            var bytes = Encoding.Latin1.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        private static List<string> Wrap(IEnumerable<string> lines)
        {
            var result = new List<string>();
            foreach (var raw in lines)
            {
                var line = raw.Replace("\t", "    ");
                while (line.Length > MaxChars)
                {
                    var cut = line.LastIndexOf(' ', MaxChars);
                    if (cut <= 0)
                    {
                        cut = MaxChars;
                    }
                    result.Add(line.Substring(0, cut));
                    line = line.Substring(cut).TrimStart(' ');
                }
                result.Add(line);
            }
            return result;
        }

        private static List<List<string>> Paginate(List<string> lines)
        {
            var perPage = (int)((PageHeight - 2 * Margin) / Leading);
            var pages = new List<List<string>>();
            for (var i = 0; i < lines.Count; i += perPage)
            {
                pages.Add(lines.GetRange(i, System.Math.Min(perPage, lines.Count - i)));
            }
            if (pages.Count == 0)
            {
                pages.Add(new List<string>());
            }
            return pages;
        }

        private static string PageContent(List<string> lines)
        {
            var content = new StringBuilder();
            content.Append(string.Format(CultureInfo.InvariantCulture, "BT\n/F1 {0} Tf\n{1} TL\n{2} {3} Td\n",
                FontSize, Leading, Margin, PageHeight - Margin - FontSize));
            foreach (var line in lines)
            {
                content.Append('(').Append(Escape(line)).Append(") Tj T*\n");
            }
            content.Append("ET");
            return content.ToString();
        }

        private static string Escape(string text)
        {
            var escaped = new StringBuilder();
            foreach (var c in text)
            {
                if (c == '\\' || c == '(' || c == ')')
                {
                    escaped.Append('\\').Append(c);
                }
                else if (c == '\u20AC')
                {
                    // The euro sign's place in WinAnsiEncoding.
                    escaped.Append('\u0080');
                }
                else if (c > 255 || c < 32)
                {
                    escaped.Append('?');
                }
                else
                {
                    escaped.Append(c);
                }
            }
            return escaped.ToString();
        }
    }
}
