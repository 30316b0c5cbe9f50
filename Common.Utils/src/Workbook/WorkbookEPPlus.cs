/*
 * Describes an Excel workbook as plain objects and writes it out with EPPlus. Callers fill
 * WorkbookSheet instances through SetValue, which returns the SheetCell so its style, width and
 * autofit flag can be set. WorkbookEPPlus.Save then copies every sheet, cell value and style into
 * a new ExcelPackage, applies column widths and autofit, and returns the package as a
 * MemoryStream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OfficeOpenXml;
using System.Drawing;

namespace Common.Utils.Workbook
{

    /// <summary>
    /// Row and Col go straight to EPPlus, which numbers rows and columns from 1. Each cell starts
    /// with its own WorkbookStyle, so Style is not null unless it is replaced.
    /// </summary>
    public class SheetCell
    {
        public SheetCell(int row, int col, object value)
        {
            Row = row;
            Col = col;
            Value = value;
            Style = new WorkbookStyle();
        }

        public int Row { get; set; }
        public int Col { get; set; }
        public object Value { get; set; }

        /// <summary>
        /// AutoFitColumn and a Width above 0 act on the whole column, not just this cell.
        /// </summary>
        public bool AutoFitColumn { get; set; }
        public int Width { get; set; }
        public WorkbookStyle Style { get; set; }
    }

    public class WorkbookEPPlus : IWorkbook
    {
        public WorkbookEPPlus()
        {
            this.Sheets = new List<WorkbookSheet>();
        }

        /// <summary>
        /// Fallback font for cells whose style has no Font; when both are null, EPPlus keeps its
        /// default font.
        /// </summary>
        public Font Font { get; set; }

        public List<WorkbookSheet> Sheets { get; set; }

        /// <summary>
        /// Save Excel workbook data to MemoryStream
        /// </summary>
        /// <returns></returns>
        public MemoryStream Save()
        {
            // Any failure while building or saving, whether in a sheet or a single cell, is
            // replaced by an InvalidOperationException with a fixed message. The returned
            // MemoryStream belongs to the caller, who disposes it.
            try
            {
                using (var excelPackage = new ExcelPackage())
                {
                    this.AddSheetsToPackage(excelPackage);

                    var workbookStream = new MemoryStream();
                    excelPackage.SaveAs(workbookStream);
                    return workbookStream;
                }
            }
            catch (Exception)
            {
                throw new InvalidOperationException("Failed to save Excel sheet to MemoryStream");
            }
        }

        /// <summary>
        /// Cells are written in list order, each receiving its value first and then its style.
        /// NumberFormat, both alignments and WrapText are copied for every cell, while borders are
        /// set only when Border is not null.
        /// </summary>
        private void AddSheetsToPackage(ExcelPackage excelPackage)
        {
            foreach (var sheet in this.Sheets)
            {
                var excelSheet = excelPackage.Workbook.Worksheets.Add(sheet.Name);
                foreach (var cell in sheet.Cells)
                {
                    excelSheet.SetValue(cell.Row, cell.Col, cell.Value);
                    var excelCell = excelSheet.Cells[cell.Row, cell.Col];

                    if (cell.Style.Font != null)
                        excelCell.Style.Font.SetFromFont(cell.Style.Font);
                    else if (this.Font != null)
                        excelCell.Style.Font.SetFromFont(this.Font);

                    excelCell.Style.WrapText = cell.Style.WrapText;
                    excelCell.Style.Numberformat.Format = cell.Style.NumberFormat;
                    excelCell.Style.HorizontalAlignment = cell.Style.HorizontalAlignment;
                    excelCell.Style.VerticalAlignment = cell.Style.VerticalAlignment;
                    if (cell.Style.Border != null)
                    {
                        excelCell.Style.Border.Top.Style = cell.Style.Border.Top;
                        excelCell.Style.Border.Bottom.Style = cell.Style.Border.Bottom;
                        excelCell.Style.Border.Left.Style = cell.Style.Border.Left;
                        excelCell.Style.Border.Right.Style = cell.Style.Border.Right;
                    }
                        
                }
                
                //Set specific column width
                var cols = sheet.Cells.Where(o => o.Width > 0).GroupBy(o => o.Col).Select(o => o.FirstOrDefault()).Distinct();
                // For each column, the first cell in Cells order with Width above 0 decides the
                // width: widths 0, 15 and 20 in column 2 give 15.
                foreach (var col in cols)
                {
                    excelSheet.Column(col.Col).Width = col.Width;
                }

                //Autofit Columns: those of cells marked AutoFitColumn and those the sheet lists
                var autofitCols = sheet.Cells.Where(o => o.AutoFitColumn).Select(o => o.Col).Union(sheet.AutoFitColumns);
                // Union drops duplicates, so each column is autofitted once. Because this runs
                // after the fixed widths, autofit wins for a column that has both.
                foreach (var autofitCol in autofitCols)
                {
                    excelSheet.Column(autofitCol).AutoFit();
                }
            }
        }
    }

    public class WorkbookSheet
    {
        public string Name { get; set; }
        public List<SheetCell> Cells { get; private set; }
        public List<int> AutoFitColumns { get; private set; }

        public WorkbookSheet()
        {
            this.Cells = new List<SheetCell>();
            this.AutoFitColumns = new List<int>();
        }

        /// <summary>
        /// Linear search for a cell with the same row and column. An existing cell keeps its style
        /// and only gets the new value, so repeated calls add no duplicates. The returned cell lets
        /// the caller style it in place.
        /// </summary>
        public SheetCell SetValue(int row, int col, object value)
        {
            var cell = this.Cells.Where(o => o.Row == row && o.Col == col).FirstOrDefault();
            if (cell == null)
            {
                cell = new SheetCell(row, col, value);
                this.Cells.Add(cell);
            }
            else
            {
                cell.Value = value;
            }

            return cell;
        }
    }

    public class WorkbookBorder
    {
        public WorkbookBorderStyle Left { get; set; }
        public WorkbookBorderStyle Right { get; set; }
        public WorkbookBorderStyle Top { get; set; }
        public WorkbookBorderStyle Bottom { get; set; }
    }

    /// <summary>
    /// A null Border writes no border settings, and a null Font falls back to WorkbookEPPlus.Font.
    /// </summary>
    public class WorkbookStyle
    {
        public string NumberFormat { get; set; }
        public Font Font { get; set; }
        public WorkbookHorizontalAlignment HorizontalAlignment { get; set; }
        public WorkbookVerticalAlignment VerticalAlignment { get; set; }
        public bool WrapText { get; set; }
        public WorkbookBorder Border { get; set; }
    }
}
