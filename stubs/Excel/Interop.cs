// Stand-in for the Excel interop assembly (Microsoft.Office.Interop.Excel): Excel is a host
// program that is not on these machines. Only the members FennoLix's Xls/ calls are declared, the
// way an interop assembly declares them (interfaces with [ComImport], `new Application()` through
// the CoClass, `object` results as `dynamic` like embedded interop types). The classes behind them
// (Application.cs, Worksheet.cs) keep workbooks in memory; XlsxFile.cs writes and reads them as
// .xlsx files. A workbook that is shown (Visible = true) is saved the way a user saves it from
// Excel: as the first free Book<N>.xlsx in the Documents folder.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlRgbColor { rgbDarkGreen = 25600, rgbDarkBlue = 9109504, rgbBlue = 16711680, rgbWhite = 16777215 }
    public enum XlHAlign { xlHAlignCenter = -4108 }
    public enum XlVAlign { xlVAlignCenter = -4108 }
    public enum XlLineStyle { xlContinuous = 1 }
    public enum XlDVType { xlValidateList = 3 }
    public enum XlDVAlertStyle { xlValidAlertInformation = 3 }
    public enum XlFormatConditionOperator { xlBetween = 1 }
    public enum XlSearchOrder { xlByRows = 1, xlByColumns = 2 }
    public enum XlSearchDirection { xlNext = 1, xlPrevious = 2 }

    [ComImport, Guid("000208D5-0000-0000-C000-000000000046"), CoClass(typeof(ApplicationClass))]
    public interface Application : _Application { }

    [ComImport, Guid("000208D5-0000-0000-C000-000000000046")]
    public interface _Application
    {
        Workbooks Workbooks { get; }
        ErrorCheckingOptions ErrorCheckingOptions { get; }
        bool DisplayAlerts { get; set; }
        bool Visible { get; set; }
        dynamic Caption { get; set; }
        dynamic ActiveSheet { get; }
        Window ActiveWindow { get; }
        void Quit();
    }

    [ComImport, Guid("000208DB-0000-0000-C000-000000000046")]
    public interface Workbooks
    {
        Workbook Add(object Template = null);
        Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null, object Password = null,
            object WriteResPassword = null, object IgnoreReadOnlyRecommended = null, object Origin = null, object Delimiter = null,
            object Editable = null, object Notify = null, object Converter = null, object AddToMru = null, object Local = null,
            object CorruptLoad = null);
    }

    [ComImport, Guid("000208DA-0000-0000-C000-000000000046")]
    public interface Workbook
    {
        Sheets Sheets { get; }
        Sheets Worksheets { get; }
    }

    [ComImport, Guid("000208D7-0000-0000-C000-000000000046")]
    public interface Sheets
    {
        int Count { get; }
        dynamic this[object Index] { get; }
        dynamic Add(object Before = null, object After = null, object Count = null, object Type = null);
    }

    [ComImport, Guid("000208D8-0000-0000-C000-000000000046")]
    public interface Worksheet : _Worksheet { }

    [ComImport, Guid("000208D8-0000-0000-C000-000000000046")]
    public interface _Worksheet
    {
        string Name { get; set; }
        Application Application { get; }
        Range Cells { get; }
        Range Columns { get; }
        Range Rows { get; }
        /// <summary>ws.Range["A1:B2"]: the sheet's cells, indexed by an address.</summary>
        Range Range { get; }
        void Select(object Replace = null);
    }

    [ComImport, Guid("00020846-0000-0000-C000-000000000046")]
    public interface Range
    {
        dynamic this[object RowIndex, object ColumnIndex = null] { get; set; }
        dynamic Value { get; set; }
        dynamic Formula { get; set; }
        dynamic NumberFormat { get; set; }
        int Row { get; }
        int Column { get; }
        Range Cells { get; }
        Range EntireColumn { get; }
        Validation Validation { get; }
        Range Find(object What, object After = null, object LookIn = null, object LookAt = null, object SearchOrder = null,
            XlSearchDirection SearchDirection = XlSearchDirection.xlNext, object MatchCase = null, object MatchByte = null, object SearchFormat = null);
    }

    [ComImport, Guid("00024470-0000-0000-C000-000000000046")]
    public interface Validation
    {
        bool IgnoreBlank { get; set; }
        bool InCellDropdown { get; set; }
        void Add(XlDVType Type, object AlertStyle = null, object Operator = null, object Formula1 = null, object Formula2 = null);
        void Delete();
    }

    [ComImport, Guid("0002443B-0000-0000-C000-000000000046")]
    public interface ErrorCheckingOptions
    {
        bool BackgroundChecking { get; set; }
    }

    [ComImport, Guid("00020893-0000-0000-C000-000000000046")]
    public interface Window
    {
        bool FreezePanes { get; set; }
    }
}
