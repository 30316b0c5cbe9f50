/*
 * Builds sheets with WorkbookSheet, saves them through WorkbookEPPlus into a stream, and opens
 * that stream with EPPlus's ExcelPackage to check what reached the file. The first test covers
 * values, number format, alignment, border and column width. The second covers auto-fitting of
 * listed columns, which needs the Windows desktop runtime.
 */
using System.Linq;
using Common.Utils.Workbook;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using OfficeOpenXml;

namespace BriveMex.Tests.CommonUtils
{
    [TestClass]
    public class WorkbookEPPlusTests
    {
        [TestMethod]
        public void SavedSheetReadsBackWithValuesAndStyles()
        {
            var workbook = new WorkbookEPPlus();
            var sheet = new WorkbookSheet { Name = "Prices" };
            sheet.SetValue(1, 1, "Cabinet");
            // SetValue takes the row and then the column, matching the Cells[row, column] reads
            // below. It returns the cell so its style can be set.
            var price = sheet.SetValue(1, 2, 1234.5);
            price.Style.NumberFormat = "#,##0.00";
            price.Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;
            price.Style.Border = new WorkbookBorder { Bottom = OfficeOpenXml.Style.ExcelBorderStyle.Thin };
            // Width is set on a cell but read back as the width of its column, column 2.
            price.Width = 30;
            // Setting a cell again replaces its value rather than adding a second cell.
            sheet.SetValue(1, 1, "Wall cabinet");
            workbook.Sheets.Add(sheet);

            using (var stream = workbook.Save())
            using (var package = new ExcelPackage(stream))
            {
                var excelSheet = package.Workbook.Worksheets.Single();
                Assert.AreEqual("Prices", excelSheet.Name);
                Assert.AreEqual("Wall cabinet", excelSheet.Cells[1, 1].Value);
                Assert.AreEqual(1234.5, excelSheet.Cells[1, 2].Value);
                Assert.AreEqual("#,##0.00", excelSheet.Cells[1, 2].Style.Numberformat.Format);
                Assert.AreEqual(OfficeOpenXml.Style.ExcelHorizontalAlignment.Right, excelSheet.Cells[1, 2].Style.HorizontalAlignment);
                Assert.AreEqual(OfficeOpenXml.Style.ExcelBorderStyle.Thin, excelSheet.Cells[1, 2].Style.Border.Bottom.Style);
                // Column width is a double, so it is compared within 0.01.
                Assert.AreEqual(30, excelSheet.Column(2).Width, 0.01);
            }
        }

        [TestMethod]
        [TestCategory("WindowsDesktop")]
        public void ColumnsListedOnTheSheetAreAutoFitted()
        {
            // AutoFit measures text with System.Drawing, which needs the Windows desktop runtime.
            var workbook = new WorkbookEPPlus();
            var sheet = new WorkbookSheet { Name = "Rooms" };
            sheet.SetValue(1, 1, "A long description of a kitchen wall cabinet");
            sheet.SetValue(1, 2, "Short");
            // Columns are listed by number. Column 2 is left out, so the comparison shows that
            // only column 1 was fitted to its long text.
            sheet.AutoFitColumns.Add(1);
            workbook.Sheets.Add(sheet);

            using (var stream = workbook.Save())
            using (var package = new ExcelPackage(stream))
            {
                var excelSheet = package.Workbook.Worksheets.Single();
                Assert.IsTrue(excelSheet.Column(1).Width > excelSheet.Column(2).Width);
            }
        }
    }
}
