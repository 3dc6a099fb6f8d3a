// Stand-in for the SpreadsheetGear spreadsheet engine (outside code, not served): workbook set, workbooks,
// worksheets and ranges backed by EPPlus 4.5.3.3, which opens (password-protected) .xlsx files, recalculates
// their formulas and saves them.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using OfficeOpenXml;

namespace SpreadsheetGear
{
    public static class Factory
    {
        public static IWorkbookSet GetWorkbookSet()
        {
            return new WorkbookSet();
        }
    }

    internal class WorkbookSet : IWorkbookSet, IWorkbooks
    {
        internal readonly List<ExcelPackage> Packages = new List<ExcelPackage>();

        public IWorkbooks Workbooks => this;

        public IWorkbook Open(string filename)
        {
            return Add(new ExcelPackage(new FileInfo(filename)));
        }

        public IWorkbook Open(string filename, string password)
        {
            return Add(new ExcelPackage(new FileInfo(filename), password));
        }

        private IWorkbook Add(ExcelPackage package)
        {
            Packages.Add(package);
            return new Workbook(this, package);
        }

        public void GetLock()
        {
            Monitor.Enter(this);
        }

        public void ReleaseLock()
        {
            Monitor.Exit(this);
        }

        public void CalculateFullRebuild()
        {
            foreach (ExcelPackage package in Packages)
                package.Workbook.Calculate();
        }
    }

    internal class Workbook : IWorkbook, IWorksheets
    {
        private readonly WorkbookSet mSet;
        internal readonly ExcelPackage Package;

        internal Workbook(WorkbookSet set, ExcelPackage package)
        {
            mSet = set;
            Package = package;
        }

        public IWorksheets Worksheets => this;

        public int Count => Package.Workbook.Worksheets.Count;

        public IWorksheet this[int index] => Wrap(Package.Workbook.Worksheets.ElementAt(index));

        public IWorksheet this[string name] => Wrap(Package.Workbook.Worksheets[name]);

        private IWorksheet Wrap(ExcelWorksheet sheet)
        {
            return sheet == null ? null : new Worksheet(mSet, this, sheet);
        }
    }

    internal class Worksheet : IWorksheet
    {
        private readonly WorkbookSet mSet;
        private readonly Workbook mBook;
        private readonly ExcelWorksheet mSheet;

        internal Worksheet(WorkbookSet set, Workbook book, ExcelWorksheet sheet)
        {
            mSet = set;
            mBook = book;
            mSheet = sheet;
        }

        public string Name => mSheet.Name;

        public IWorkbookSet WorkbookSet => mSet;

        public IRange Cells => new Range(mSheet, 1, 1, ExcelPackage.MaxRows, ExcelPackage.MaxColumns);

        public IRange Range => Cells;

        public IRange UsedRange
        {
            get
            {
                ExcelAddressBase dim = mSheet.Dimension;
                return dim == null ? new Range(mSheet, 1, 1, 1, 1) : new Range(mSheet, dim.Start.Row, dim.Start.Column, dim.End.Row, dim.End.Column);
            }
        }

        public void SaveAs(string filename, FileFormat fileFormat)
        {
            mBook.Package.SaveAs(new FileInfo(filename));
        }
    }

    internal class Range : IRange
    {
        private readonly ExcelWorksheet mSheet;
        private readonly int mRow1, mCol1, mRow2, mCol2;   // 1-based, as EPPlus counts

        internal Range(ExcelWorksheet sheet, int row1, int col1, int row2, int col2)
        {
            mSheet = sheet;
            mRow1 = row1;
            mCol1 = col1;
            mRow2 = row2;
            mCol2 = col2;
        }

        public IRange this[string address]
        {
            get
            {
                var a = new ExcelAddressBase(address);
                return new Range(mSheet, mRow1 + a.Start.Row - 1, mCol1 + a.Start.Column - 1, mRow1 + a.End.Row - 1, mCol1 + a.End.Column - 1);
            }
        }

        public IRange this[int row, int column] => new Range(mSheet, mRow1 + row, mCol1 + column, mRow1 + row, mCol1 + column);

        public IRange Cells => this;

        public int RowCount => mRow2 - mRow1 + 1;

        /// <summary>Numbers come back as double, as the engine reads them; empty cells as null.</summary>
        public object Value
        {
            get { return Normalize(mSheet.Cells[mRow1, mCol1].Value); }
            set { mSheet.Cells[mRow1, mCol1].Value = value; }
        }

        public ValueType ValueType
        {
            get
            {
                object v = mSheet.Cells[mRow1, mCol1].Value;
                if (v == null || v as string == "") return ValueType.Empty;
                if (v is ExcelErrorValue) return ValueType.Error;
                if (v is string) return ValueType.Text;
                if (v is bool) return ValueType.Logical;
                return ValueType.Number;
            }
        }

        /// <summary>
        /// The first row gives the column names, the rows below it the data; each column takes the
        /// type of its first non-empty value (text when it has none).
        /// </summary>
        public DataTable GetDataTable(Data.GetDataFlags flags)
        {
            var dt = new DataTable();
            for (int c = mCol1; c <= mCol2; c++)
            {
                System.Type type = typeof(string);
                for (int r = mRow1 + 1; r <= mRow2; r++)
                {
                    object v = Normalize(mSheet.Cells[r, c].Value);
                    if (v != null)
                    {
                        type = v is ExcelErrorValue ? typeof(string) : v.GetType();
                        break;
                    }
                }
                dt.Columns.Add(Convert.ToString(mSheet.Cells[mRow1, c].Value), type);
            }
            for (int r = mRow1 + 1; r <= mRow2; r++)
            {
                DataRow row = dt.NewRow();
                for (int c = mCol1; c <= mCol2; c++)
                {
                    object v = Normalize(mSheet.Cells[r, c].Value);
                    row[c - mCol1] = v == null ? DBNull.Value : (dt.Columns[c - mCol1].DataType == typeof(string) ? Convert.ToString(v) : v);
                }
                dt.Rows.Add(row);
            }
            return dt;
        }

        private static object Normalize(object v)
        {
            if (v == null || v is string || v is bool || v is DateTime || v is ExcelErrorValue) return v;
            return v is IConvertible ? Convert.ToDouble(v) : v;
        }
    }
}
