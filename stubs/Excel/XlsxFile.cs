// Stand-in for Excel (see Interop.cs): writes a workbook as an .xlsx file (Office Open XML:
// values, formulas with their results, number formats, column widths, merged cells) and reads one
// back, also one saved by Excel itself (shared strings, built-in formats).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Excel
{
    internal static class XlsxFile
    {
        private static readonly XNamespace M = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        private static readonly XNamespace R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        private static readonly XNamespace P = "http://schemas.openxmlformats.org/package/2006/relationships";
        private const string Rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/";
        private const string Ct = "application/vnd.openxmlformats-officedocument.spreadsheetml.";

        private static readonly Dictionary<int, string> BuiltIn = new Dictionary<int, string>
        {
            { 0, "General" }, { 1, "0" }, { 2, "0.00" }, { 3, "#,##0" }, { 4, "#,##0.00" }, { 9, "0%" }, { 10, "0.00%" },
            { 14, "mm-dd-yy" }, { 15, "d-mmm-yy" }, { 16, "d-mmm" }, { 17, "mmm-yy" }, { 22, "m/d/yy h:mm" }, { 49, "@" },
        };

        internal static void Write(WorkbookClass wb, string path)
        {
            var formats = new List<string> { "General" };
            int Style(string f) { if (!formats.Contains(f)) { formats.Add(f); } return formats.IndexOf(f); }

            using (var zip = new ZipArchive(File.Create(path), ZipArchiveMode.Create))
            {
                var sheets = new XElement(M + "sheets");
                var rels = new XElement(P + "Relationships");
                var types = new XElement((XNamespace)"http://schemas.openxmlformats.org/package/2006/content-types" + "Types");
                XNamespace T = types.Name.Namespace;
                types.Add(new XElement(T + "Default", new XAttribute("Extension", "rels"), new XAttribute("ContentType", "application/vnd.openxmlformats-package.relationships+xml")),
                    new XElement(T + "Default", new XAttribute("Extension", "xml"), new XAttribute("ContentType", "application/xml")),
                    new XElement(T + "Override", new XAttribute("PartName", "/xl/workbook.xml"), new XAttribute("ContentType", Ct + "sheet.main+xml")),
                    new XElement(T + "Override", new XAttribute("PartName", "/xl/styles.xml"), new XAttribute("ContentType", Ct + "styles+xml")));
                for (int i = 0; i < wb.List.Count; i++)
                {
                    WorksheetClass ws = wb.List[i];
                    string id = "rId" + (i + 1);
                    sheets.Add(new XElement(M + "sheet", new XAttribute("name", ws.Name), new XAttribute("sheetId", i + 1), new XAttribute(R + "id", id)));
                    rels.Add(new XElement(P + "Relationship", new XAttribute("Id", id), new XAttribute("Type", Rel + "worksheet"), new XAttribute("Target", "worksheets/sheet" + (i + 1) + ".xml")));
                    types.Add(new XElement(T + "Override", new XAttribute("PartName", "/xl/worksheets/sheet" + (i + 1) + ".xml"), new XAttribute("ContentType", Ct + "worksheet+xml")));

                    var cols = new XElement(M + "cols");
                    foreach (int c in ws.ColumnFormats.Keys.Union(ws.ColumnWidths.Keys).OrderBy(c => c))
                    {
                        var col = new XElement(M + "col", new XAttribute("min", c), new XAttribute("max", c),
                            new XAttribute("width", ws.ColumnWidths.TryGetValue(c, out double w) ? w : 9.140625));
                        if (ws.ColumnWidths.ContainsKey(c)) { col.Add(new XAttribute("customWidth", 1)); }
                        if (ws.ColumnFormats.TryGetValue(c, out string cf)) { col.Add(new XAttribute("style", Style(cf))); }
                        cols.Add(col);
                    }
                    var data = new XElement(M + "sheetData");
                    foreach (var line in ws.CellMap.GroupBy(k => k.Key.row))
                    {
                        var xrow = new XElement(M + "row", new XAttribute("r", line.Key));
                        foreach (var kv in line)
                        {
                            Cell cell = kv.Value;
                            object v = ws.ValueOf(kv.Key.row, kv.Key.col);
                            // Cell comments and list validations are not written, so they are lost
                            // when the workbook is saved and opened again, unlike in Excel, which
                            // keeps both in the file.
                            if (v == null && cell.Formula == null && cell.NumberFormat == null) { continue; }
                            var xc = new XElement(M + "c", new XAttribute("r", WorksheetClass.ColumnName(kv.Key.col) + kv.Key.row));
                            if (cell.NumberFormat != null) { xc.Add(new XAttribute("s", Style(cell.NumberFormat))); }
                            else if (ws.ColumnFormats.TryGetValue(kv.Key.col, out string cf)) { xc.Add(new XAttribute("s", Style(cf))); }
                            if (cell.Formula != null) { xc.Add(new XElement(M + "f", cell.Formula.Substring(1))); }
                            switch (v)
                            {
                                case null: break;
                                case string s when cell.Formula != null: xc.Add(new XAttribute("t", "str"), new XElement(M + "v", s)); break;
                                // Text is written as inline strings, whereas Excel writes text to
                                // a shared-string table when it saves, though it also reads inline
                                // strings.
                                case string s: xc.Add(new XAttribute("t", "inlineStr"), new XElement(M + "is", new XElement(M + "t", s))); break;
                                case bool b: xc.Add(new XAttribute("t", "b"), new XElement(M + "v", b ? 1 : 0)); break;
                                case DateTime d: xc.Add(new XElement(M + "v", d.ToOADate().ToString("R", CultureInfo.InvariantCulture))); break;
                                default: xc.Add(new XElement(M + "v", Convert.ToDouble(v).ToString("R", CultureInfo.InvariantCulture))); break;
                            }
                            xrow.Add(xc);
                        }
                        data.Add(xrow);
                    }
                    // No sheet view is written, so FreezeRow and SelectedRow are lost on saving,
                    // whereas Excel saves the frozen panes and the selection.
                    var sheet = new XElement(M + "worksheet", new XAttribute(XNamespace.Xmlns + "r", R.NamespaceName));
                    if (cols.HasElements) { sheet.Add(cols); }
                    sheet.Add(data);
                    if (ws.Merges.Count > 0) { sheet.Add(new XElement(M + "mergeCells", ws.Merges.Select(m => new XElement(M + "mergeCell", new XAttribute("ref", m))))); }
                    Save(zip, "xl/worksheets/sheet" + (i + 1) + ".xml", sheet);
                }
                rels.Add(new XElement(P + "Relationship", new XAttribute("Id", "rId" + (wb.List.Count + 1)), new XAttribute("Type", Rel + "styles"), new XAttribute("Target", "styles.xml")));
                Save(zip, "xl/workbook.xml", new XElement(M + "workbook", new XAttribute(XNamespace.Xmlns + "r", R.NamespaceName), sheets));
                Save(zip, "xl/_rels/workbook.xml.rels", rels);
                // Every format but General is written as a custom one (ids from 164).
                Save(zip, "xl/styles.xml", new XElement(M + "styleSheet",
                    new XElement(M + "numFmts", formats.Skip(1).Select((f, i) => new XElement(M + "numFmt", new XAttribute("numFmtId", 164 + i), new XAttribute("formatCode", f)))),
                    new XElement(M + "fonts", new XElement(M + "font", new XElement(M + "sz", new XAttribute("val", 11)), new XElement(M + "name", new XAttribute("val", "Calibri")))),
                    new XElement(M + "fills", new XElement(M + "fill", new XElement(M + "patternFill", new XAttribute("patternType", "none"))),
                        new XElement(M + "fill", new XElement(M + "patternFill", new XAttribute("patternType", "gray125")))),
                    new XElement(M + "borders", new XElement(M + "border")),
                    new XElement(M + "cellStyleXfs", new XElement(M + "xf")),
                    new XElement(M + "cellXfs", formats.Select((f, i) => new XElement(M + "xf", new XAttribute("numFmtId", i == 0 ? 0 : 163 + i), new XAttribute("applyNumberFormat", i == 0 ? 0 : 1))))));
                Save(zip, "_rels/.rels", new XElement(P + "Relationships", new XElement(P + "Relationship", new XAttribute("Id", "rId1"),
                    new XAttribute("Type", Rel + "officeDocument"), new XAttribute("Target", "xl/workbook.xml"))));
                Save(zip, "[Content_Types].xml", types);
            }
        }

        internal static void Read(WorkbookClass wb, string path)
        {
            using (var zip = ZipFile.OpenRead(path))
            {
                XElement Load(string name) { var e = zip.GetEntry(name); if (e == null) { return null; } using (var s = e.Open()) { return XElement.Load(s); } }

                var custom = Load("xl/styles.xml")?.Element(M + "numFmts")?.Elements(M + "numFmt")
                    .ToDictionary(n => (int)n.Attribute("numFmtId"), n => (string)n.Attribute("formatCode")) ?? new Dictionary<int, string>();
                var styles = Load("xl/styles.xml")?.Element(M + "cellXfs")?.Elements(M + "xf")
                    .Select(x => (int?)x.Attribute("numFmtId") ?? 0).Select(id => custom.TryGetValue(id, out string f) ? f : BuiltIn.TryGetValue(id, out f) ? f : "General").ToList() ?? new List<string>();
                string FormatOf(XAttribute s) => s != null && (int)s < styles.Count ? WorksheetClass.NormalizeFormat(styles[(int)s]) : null;
                var shared = Load("xl/sharedStrings.xml")?.Elements(M + "si").Select(si => string.Concat(si.Descendants(M + "t").Select(t => t.Value))).ToList();
                var targets = Load("xl/_rels/workbook.xml.rels").Elements(P + "Relationship").ToDictionary(x => (string)x.Attribute("Id"), x => (string)x.Attribute("Target"));

                foreach (XElement s in Load("xl/workbook.xml").Element(M + "sheets").Elements(M + "sheet"))
                {
                    var ws = new WorksheetClass(wb) { Name = (string)s.Attribute("name") };
                    wb.List.Add(ws);
                    string target = targets[(string)s.Attribute(R + "id")].TrimStart('/');
                    XElement sheet = Load(target.StartsWith("xl/") ? target : "xl/" + target);
                    foreach (XElement col in sheet.Element(M + "cols")?.Elements(M + "col") ?? Enumerable.Empty<XElement>())
                    {
                        for (int c = (int)col.Attribute("min"); c <= Math.Min((int)col.Attribute("max"), WorksheetClass.MaxColumn - 1); c++)
                        {
                            if ((string)col.Attribute("customWidth") == "1") { ws.ColumnWidths[c] = (double)col.Attribute("width"); }
                            string f = FormatOf(col.Attribute("style"));
                            if (f != null && f != "General") { ws.ColumnFormats[c] = f; }
                        }
                    }
                    foreach (XElement xc in sheet.Descendants(M + "c"))
                    {
                        var at = WorksheetClass.ParseCell((string)xc.Attribute("r"));
                        Cell cell = ws.Get(at.row, at.col, true);
                        cell.NumberFormat = FormatOf(xc.Attribute("s"));
                        string f = (string)xc.Element(M + "f");
                        if (!string.IsNullOrEmpty(f)) { cell.Formula = "=" + f; continue; }
                        string v = (string)xc.Element(M + "v");
                        switch ((string)xc.Attribute("t"))
                        {
                            case "inlineStr": cell.Value = string.Concat(xc.Descendants(M + "t").Select(t => t.Value)); break;
                            case "s": cell.Value = shared[int.Parse(v)]; break;
                            case "str": cell.Value = v; break;
                            case "b": cell.Value = v == "1"; break;
                            default:
                                if (v == null) { break; }
                                double d = double.Parse(v, CultureInfo.InvariantCulture);
                                // A number in a date format reads back as a date, as from Excel.
                                string fmt = ws.FormatOf(at.row, at.col);
                                cell.Value = WorksheetClass.IsDateFormat(fmt) ? (object)DateTime.FromOADate(d) : d;
                                break;
                        }
                    }
                    ws.Merges.AddRange(sheet.Element(M + "mergeCells")?.Elements(M + "mergeCell").Select(m => (string)m.Attribute("ref")) ?? Enumerable.Empty<string>());
                }
                // The first sheet becomes active whichever tab was active when the file was saved,
                // whereas Excel opens on the active tab stored in the file.
                wb.Active = wb.List.FirstOrDefault();
            }
        }

        private static void Save(ZipArchive zip, string name, XElement root)
        {
            using (var s = zip.CreateEntry(name).Open()) { new XDocument(new XDeclaration("1.0", "UTF-8", "yes"), root).Save(s); }
        }
    }
}
