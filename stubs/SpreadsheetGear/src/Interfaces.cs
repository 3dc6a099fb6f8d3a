// Stand-in for the SpreadsheetGear spreadsheet engine (outside code, not served): only the types and
// members that braretiaEngRenrorix calls. The work is done by EPPlus 4.5.3.3 (see Workbook.cs).
using System.Data;

namespace SpreadsheetGear
{
    public enum ValueType { Empty, Number, Text, Logical, Error }

    public enum FileFormat { OpenXMLWorkbook }

    public interface IWorkbookSet
    {
        IWorkbooks Workbooks { get; }
        void GetLock();
        void ReleaseLock();
        void CalculateFullRebuild();
    }

    public interface IWorkbooks
    {
        IWorkbook Open(string filename);
        IWorkbook Open(string filename, string password);
    }

    public interface IWorkbook
    {
        IWorksheets Worksheets { get; }
    }

    public interface IWorksheets
    {
        int Count { get; }
        IWorksheet this[int index] { get; }
        IWorksheet this[string name] { get; }
    }

    public interface IWorksheet
    {
        string Name { get; }
        IWorkbookSet WorkbookSet { get; }
        IRange Cells { get; }
        IRange Range { get; }
        IRange UsedRange { get; }
        void SaveAs(string filename, FileFormat fileFormat);
    }

    /// <summary>Cell block; row and column indexes are 0-based and relative to its top-left cell.</summary>
    public interface IRange
    {
        IRange this[string address] { get; }
        IRange this[int row, int column] { get; }
        IRange Cells { get; }
        object Value { get; set; }
        ValueType ValueType { get; }
        int RowCount { get; }
        DataTable GetDataTable(Data.GetDataFlags flags);
    }
}

namespace SpreadsheetGear.Data
{
    public enum GetDataFlags { None }
}
