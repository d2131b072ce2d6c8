// Stand-in for Excel (see Interop.cs): the application, its workbooks and their sheet lists, in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    public class ApplicationClass : Application
    {
        private readonly WorkbooksClass workbooks;
        private bool visible;

        public ApplicationClass() { workbooks = new WorkbooksClass(this); }

        public Workbooks Workbooks => workbooks;
        public ErrorCheckingOptions ErrorCheckingOptions { get; } = new ErrorCheckingOptionsClass();
        public bool DisplayAlerts { get; set; } = true;
        public dynamic Caption { get; set; } = "Microsoft Excel";
        public dynamic ActiveSheet => ActiveWorkbook?.Active;
        public Window ActiveWindow => new WindowClass(this);
        internal WorkbookClass ActiveWorkbook => workbooks.List.LastOrDefault();

        /// <summary>
        /// Showing Excel hands its workbooks to the user, who saves each new one: it is written
        /// as the first free Book&lt;N&gt;.xlsx in the Documents folder.
        /// </summary>
        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                if (!value) { return; }
                foreach (WorkbookClass wb in workbooks.List.Where(w => w.FullName == null))
                {
                    string folder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                    Directory.CreateDirectory(folder);
                    int n = 1;
                    while (File.Exists(Path.Combine(folder, "Book" + n + ".xlsx"))) { n++; }
                    wb.FullName = Path.Combine(folder, "Book" + n + ".xlsx");
                    XlsxFile.Write(wb, wb.FullName);
                    Console.Error.WriteLine("Excel stand-in: workbook saved as " + wb.FullName);
                }
            }
        }

        /// <summary>Closes every workbook; what was not saved is lost (alerts are off).</summary>
        public void Quit()
        {
            workbooks.List.Clear();
            visible = false;
        }
    }

    public class WorkbooksClass : Workbooks
    {
        private readonly ApplicationClass app;
        internal readonly List<WorkbookClass> List = new List<WorkbookClass>();

        internal WorkbooksClass(ApplicationClass application) { app = application; }

        /// <summary>A new workbook holds one sheet, Sheet1.</summary>
        public Workbook Add(object Template = null)
        {
            var wb = new WorkbookClass(app);
            wb.NewSheet(null);
            List.Add(wb);
            return wb;
        }

        public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null, object Password = null,
            object WriteResPassword = null, object IgnoreReadOnlyRecommended = null, object Origin = null, object Delimiter = null,
            object Editable = null, object Notify = null, object Converter = null, object AddToMru = null, object Local = null,
            object CorruptLoad = null)
        {
            var wb = new WorkbookClass(app) { FullName = Path.GetFullPath(Filename) };
            XlsxFile.Read(wb, wb.FullName);
            List.Add(wb);
            return wb;
        }
    }

    public class WorkbookClass : Workbook
    {
        internal readonly ApplicationClass App;
        internal readonly List<WorksheetClass> List = new List<WorksheetClass>();
        internal WorksheetClass Active;
        /// <summary>The file the workbook was read from or saved to; null while never saved.</summary>
        internal string FullName;

        internal WorkbookClass(ApplicationClass app) { App = app; }

        public Sheets Sheets => new SheetsClass(this);
        public Sheets Worksheets => new SheetsClass(this);

        /// <summary>Like Excel, a new sheet goes before the active one and becomes active.</summary>
        internal WorksheetClass NewSheet(string name)
        {
            int n = List.Count + 1;
            while (List.Exists(s => s.Name == "Sheet" + n)) { n++; }
            var ws = new WorksheetClass(this) { Name = name ?? "Sheet" + n };
            List.Insert(Active == null ? List.Count : List.IndexOf(Active), ws);
            Active = ws;
            return ws;
        }
    }

    public class SheetsClass : Sheets
    {
        private readonly WorkbookClass wb;

        internal SheetsClass(WorkbookClass workbook) { wb = workbook; }

        public int Count => wb.List.Count;

        /// <summary>Sheets are numbered from 1, or found by name.</summary>
        public dynamic this[object Index]
        {
            get
            {
                if (Index is string name) { return wb.List.First(s => s.Name == name); }
                return wb.List[Convert.ToInt32(Index) - 1];
            }
        }

        public dynamic Add(object Before = null, object After = null, object Count = null, object Type = null) => wb.NewSheet(null);
    }

    public class ErrorCheckingOptionsClass : ErrorCheckingOptions
    {
        public bool BackgroundChecking { get; set; } = true;
    }

    /// <summary>The window of the active workbook: freezing keeps the rows above the selection.</summary>
    public class WindowClass : Window
    {
        private readonly ApplicationClass app;

        internal WindowClass(ApplicationClass application) { app = application; }

        public bool FreezePanes
        {
            get { return app.ActiveWorkbook?.Active?.FreezeRow > 0; }
            set
            {
                WorksheetClass ws = app.ActiveWorkbook?.Active;
                if (ws != null) { ws.FreezeRow = value ? ws.SelectedRow : 0; }
            }
        }
    }
}
