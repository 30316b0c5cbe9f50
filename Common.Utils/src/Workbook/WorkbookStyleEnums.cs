// The workbook's style enums are EPPlus's own, under the names the workbook classes use.
global using WorkbookBorderStyle = OfficeOpenXml.Style.ExcelBorderStyle;
global using WorkbookHorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment;
global using WorkbookVerticalAlignment = OfficeOpenXml.Style.ExcelVerticalAlignment;
