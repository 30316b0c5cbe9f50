using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Common.Utils.Workbook
{
    /// <summary>
    /// A spreadsheet built in memory: its sheets, a default font, and Save to an .xlsx stream.
    /// </summary>
    public interface IWorkbook
    {
        Font Font { get; set; }

        List<WorkbookSheet> Sheets { get; set; }

        MemoryStream Save();
    }
}
