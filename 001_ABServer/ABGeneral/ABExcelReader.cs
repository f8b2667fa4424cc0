/*
 * Reads and writes .xlsx workbooks by handling the zip package and its XML parts directly. Reading
 * finds each sheet's worksheet part through the workbook and its relationships file, then turns
 * the sheet into a DataTable of string columns named by its first row. Writing never edits in
 * place: WriteSheet reads every existing sheet back through the same reader, swaps in or appends
 * the new table, and rebuilds the whole package. The public read methods turn any failure into an
 * empty string or null, while SetDataToExcel turns it into an error result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace ABGeneral
{
    /// <summary>
    /// Excel workbooks (.xlsx, Office Open XML) read and written directly, with no Excel or OLE DB:
    /// a sheet is a table whose first row holds the column names.
    /// </summary>
    public static class ABExcelReader
    {
        /// <summary>
        /// S is the SpreadsheetML element namespace, R qualifies the r:id attribute that links a
        /// sheet to its relationship, and PR is the namespace of the package .rels parts.
        /// </summary>
        private static readonly XNamespace S = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        private static readonly XNamespace R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        private static readonly XNamespace PR = "http://schemas.openxmlformats.org/package/2006/relationships";

        /// <summary>The name of the workbook's first sheet; empty when the file is no workbook.</summary>
        public static string GetFirstSheetName(string file_path)
        {
            try
            {
                using (ZipArchive zip = ZipFile.OpenRead(file_path))
                {
                    // The first sheet is the first one listed in workbook.xml; with no sheets
                    // FirstOrDefault gives null, which becomes an empty string.
                    return SheetParts(zip).Select(s => s.Key).FirstOrDefault() ?? string.Empty;
                }
            }
            catch (Exception)
            {
                // A missing file, a file that is not a zip and malformed XML all end here.
                return string.Empty;
            }
        }

        /// <summary>
        /// The rows of a sheet as a table of text columns named by its first row (a trailing "$"
        /// of an OLE DB sheet name is ignored); null when the file or sheet cannot be read.
        /// </summary>
        public static DataSet GetDataFromExcel(string file_path, string sheet_name)
        {
            try
            {
                using (ZipArchive zip = ZipFile.OpenRead(file_path))
                {
                    // Sheet1$ becomes Sheet1 and surrounding single quotes are dropped; a null
                    // name becomes empty.
                    string name = (sheet_name ?? string.Empty).TrimEnd('$').Trim('\'');
                    List<KeyValuePair<string, string>> sheets = SheetParts(zip);
                    KeyValuePair<string, string> sheet = sheets.FirstOrDefault(s => s.Key.Equals(name, StringComparison.OrdinalIgnoreCase));
                    // A default KeyValuePair has a null Key, which marks that no sheet matched.
                    if (sheet.Key == null)
                    {
                        // A named sheet that is missing gives null; only a blank name falls back
                        // to the first sheet.
                        if (!string.IsNullOrEmpty(name) || sheets.Count == 0) return null;
                        sheet = sheets[0];
                    }
                    DataSet ds = new DataSet();
                    ds.Tables.Add(ReadSheet(zip, sheet.Value, sheet.Key));
                    return ds;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes a table as a sheet named by the table (Sheet1 when it has no name) into the
        /// workbook, made when missing; a sheet of that name is replaced, the other sheets kept.
        /// </summary>
        public static void CreateXlsFromDataTable(DataTable dt, string file_path)
        {
            // A null table or a blank path returns without writing and without any error.
            if (dt == null || string.IsNullOrWhiteSpace(file_path)) return;
            string name = string.IsNullOrWhiteSpace(dt.TableName) ? "Sheet1" : dt.TableName;
            WriteSheet(file_path, name, dt);
        }

        /// <summary>Fills a sheet of the workbook (a copy of a template) with the table, header row first.</summary>
        public static ABServiceRetObject SetDataToExcel(string file_path, string sheet_name, DataTable dt)
        {
            if (dt == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : data");
            }
            try
            {
                string name = (sheet_name ?? string.Empty).TrimEnd('$').Trim('\'');
                WriteSheet(file_path, string.IsNullOrWhiteSpace(name) ? "Sheet1" : name, dt);
                return new ABServiceRetObject(APIReturnCode.OK, dt.Rows.Count + " rows written");
            }
            catch (Exception ex)
            {
                // Errors from reading the existing workbook or from writing the new one are
                // returned rather than thrown, with ex.Message after the file name.
                return new ABServiceRetObject(APIReturnCode.Error, "Unable to write " + Path.GetFileName(file_path) + Environment.NewLine + ex.Message);
            }
        }

        // Sheet name to its part path, in workbook order.
        private static List<KeyValuePair<string, string>> SheetParts(ZipArchive zip)
        {
            XDocument wb = Load(zip, "xl/workbook.xml");
            XDocument rels = Load(zip, "xl/_rels/workbook.xml.rels");
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            if (wb == null) return list;
            foreach (XElement sheet in wb.Descendants(S + "sheet"))
            {
                string rid = (string)sheet.Attribute(R + "id");
                // With no relationships part, rels? gives a null target, so every sheet is
                // skipped.
                string target = rels?.Descendants(PR + "Relationship").Where(r => (string)r.Attribute("Id") == rid).Select(r => (string)r.Attribute("Target")).FirstOrDefault();
                if (target == null) continue;
                target = target.StartsWith("/") ? target.TrimStart('/') : "xl/" + target;
                list.Add(new KeyValuePair<string, string>((string)sheet.Attribute("name"), target));
            }
            return list;
        }

        private static XDocument Load(ZipArchive zip, string part)
        {
            ZipArchiveEntry entry = zip.GetEntry(part);
            // An absent part gives null; malformed XML throws and is left to the caller.
            if (entry == null) return null;
            using (Stream s = entry.Open())
            {
                return XDocument.Load(s);
            }
        }

        private static DataTable ReadSheet(ZipArchive zip, string part, string name)
        {
            List<string> shared = new List<string>();
            XDocument sst = Load(zip, "xl/sharedStrings.xml");
            if (sst != null)
            {
                // A shared string item may be split into rich-text runs, so all of its t texts are
                // joined; the list index is what cells of type s refer to.
                shared = sst.Root.Elements(S + "si").Select(si => string.Concat(si.Descendants(S + "t").Select(t => t.Value))).ToList();
            }

            DataTable dt = new DataTable(name);
            XDocument doc = Load(zip, part);
            if (doc == null) return dt;
            // The first row element in the sheet is the header, whatever its row number; if it has
            // no cells the table gets no columns.
            bool header = true;
            Dictionary<int, int> columnOf = new Dictionary<int, int>();
            foreach (XElement row in doc.Descendants(S + "row"))
            {
                Dictionary<int, string> cells = new Dictionary<int, string>();
                int next = 0;
                foreach (XElement c in row.Elements(S + "c"))
                {
                    string r = (string)c.Attribute("r");
                    // The column comes from the letters of the cell reference, 0-based: C5 gives
                    // C, then 3, then index 2. A cell without a reference takes the column after
                    // the previous cell.
                    int col = string.IsNullOrEmpty(r) ? next : ABConvert.GetExcelColumnNumber(new string(r.TakeWhile(char.IsLetter).ToArray())) - 1;
                    next = col + 1;
                    cells[col] = CellText(c, shared);
                }
                if (header)
                {
                    foreach (KeyValuePair<int, string> cell in cells.OrderBy(k => k.Key))
                    {
                        // A blank header in column C becomes F3; a repeated name gets underscores,
                        // so Qty, Qty gives Qty and Qty_.
                        string colName = string.IsNullOrWhiteSpace(cell.Value) ? "F" + (cell.Key + 1) : cell.Value.Trim();
                        while (dt.Columns.Contains(colName)) colName += "_";
                        dt.Columns.Add(colName, typeof(string));
                        // Maps sheet column to table column, since header cells only in A and C
                        // give table columns 0 and 1.
                        columnOf[cell.Key] = dt.Columns.Count - 1;
                    }
                    header = false;
                    continue;
                }
                // Rows with no cells, or with only blank text, are dropped.
                if (cells.Values.All(string.IsNullOrWhiteSpace)) continue;
                DataRow dr = dt.NewRow();
                foreach (KeyValuePair<int, string> cell in cells)
                {
                    int index;
                    // Values in a column that had no header cell are dropped.
                    if (columnOf.TryGetValue(cell.Key, out index)) dr[index] = cell.Value;
                }
                dt.Rows.Add(dr);
            }
            return dt;
        }

        private static string CellText(XElement c, List<string> shared)
        {
            string type = (string)c.Attribute("t");
            string v = (string)c.Element(S + "v");
            switch (type)
            {
                case "s":
                    int i;
                    // A cell of type s holds a shared string index; a bad or out-of-range index
                    // gives an empty string.
                    return int.TryParse(v, out i) && i >= 0 && i < shared.Count ? shared[i] : string.Empty;
                case "inlineStr":
                    return string.Concat(c.Descendants(S + "t").Select(t => t.Value));
                case "b":
                    return v == "1" ? "TRUE" : "FALSE";
                default:
                    // Numbers, including dates stored as serial numbers, come back as the raw
                    // stored text with no number format applied; str formula results give their
                    // cached value.
                    return v ?? string.Empty;
            }
        }

        private static void WriteSheet(string file_path, string sheet_name, DataTable dt)
        {
            // The sheets already in the workbook are read, and the workbook is written again
            // with the new sheet in place of (or after) them.
            List<DataTable> sheets = new List<DataTable>();
            // An empty file is treated as no workbook, since opening it as a zip would throw.
            if (File.Exists(file_path) && new FileInfo(file_path).Length > 0)
            {
                // This archive is disposed before the FileStream below truncates the same path.
                using (ZipArchive zip = ZipFile.OpenRead(file_path))
                {
                    foreach (KeyValuePair<string, string> sheet in SheetParts(zip))
                    {
                        // Other sheets survive only as the text ReadSheet gives: their first row
                        // becomes column names, blank rows are dropped, and styles and formulas
                        // are not carried over.
                        sheets.Add(ReadSheet(zip, sheet.Value, sheet.Key));
                    }
                }
            }
            // The table is copied so renaming it does not change the caller's table.
            DataTable table = dt.Copy();
            table.TableName = sheet_name;
            int at = sheets.FindIndex(s => s.TableName.Equals(sheet_name, StringComparison.OrdinalIgnoreCase));
            // A sheet of the same name, ignoring case, keeps its position; a new sheet goes last.
            if (at >= 0) sheets[at] = table; else sheets.Add(table);

            string dir = Path.GetDirectoryName(Path.GetFullPath(file_path));
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
            // FileMode.Create truncates the file, so from here the sheets read above exist only in
            // memory.
            using (FileStream fs = new FileStream(file_path, FileMode.Create, FileAccess.Write))
            using (ZipArchive zip = new ZipArchive(fs, ZipArchiveMode.Create))
            {
                XNamespace ct = "http://schemas.openxmlformats.org/package/2006/content-types";
                XElement types = new XElement(ct + "Types",
                    new XElement(ct + "Default", new XAttribute("Extension", "rels"), new XAttribute("ContentType", "application/vnd.openxmlformats-package.relationships+xml")),
                    new XElement(ct + "Default", new XAttribute("Extension", "xml"), new XAttribute("ContentType", "application/xml")),
                    new XElement(ct + "Override", new XAttribute("PartName", "/xl/workbook.xml"), new XAttribute("ContentType", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml")));
                XElement wbRels = new XElement(PR + "Relationships");
                XElement sheetList = new XElement(S + "sheets");
                // Sheet i is written as xl/worksheets/sheet{i+1}.xml with relationship rId{i+1}
                // and sheetId i+1, so content types, relationships and the sheet list stay aligned
                // by index.
                for (int i = 0; i < sheets.Count; i++)
                {
                    string part = "worksheets/sheet" + (i + 1) + ".xml";
                    types.Add(new XElement(ct + "Override", new XAttribute("PartName", "/xl/" + part), new XAttribute("ContentType", "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml")));
                    wbRels.Add(new XElement(PR + "Relationship", new XAttribute("Id", "rId" + (i + 1)), new XAttribute("Type", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet"), new XAttribute("Target", part)));
                    sheetList.Add(new XElement(S + "sheet", new XAttribute("name", SheetName(sheets[i].TableName, i)), new XAttribute("sheetId", i + 1), new XAttribute(R + "id", "rId" + (i + 1))));
                    Save(zip, "xl/" + part, SheetXml(sheets[i]));
                }
                Save(zip, "[Content_Types].xml", types);
                Save(zip, "_rels/.rels", new XElement(PR + "Relationships",
                    new XElement(PR + "Relationship", new XAttribute("Id", "rId1"), new XAttribute("Type", "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument"), new XAttribute("Target", "xl/workbook.xml"))));
                // xmlns:r is declared on the root so each sheet's r:id is written with that
                // prefix; no styles or sharedStrings part is written, as all text is inline.
                Save(zip, "xl/workbook.xml", new XElement(S + "workbook", new XAttribute(XNamespace.Xmlns + "r", R.NamespaceName), sheetList));
                Save(zip, "xl/_rels/workbook.xml.rels", wbRels);
            }
        }

        // Excel takes sheet names of at most 31 characters without : \ / ? * [ ].
        private static string SheetName(string name, int index)
        {
            // Q1/Q2 [draft] becomes Q1Q2 draft; an empty result falls back to Sheet plus the
            // 1-based position.
            string s = new string((name ?? string.Empty).Where(c => ":\\/?*[]".IndexOf(c) < 0).ToArray()).Trim();
            if (s.Length == 0) s = "Sheet" + (index + 1);
            return s.Length > 31 ? s.Substring(0, 31) : s;
        }

        private static XElement SheetXml(DataTable dt)
        {
            XElement data = new XElement(S + "sheetData");
            // Row 1 holds the column names and data starts at row 2.
            data.Add(RowXml(1, dt.Columns.Cast<DataColumn>().Select(c => (object)c.ColumnName).ToList()));
            int r = 2;
            foreach (DataRow dr in dt.Rows)
            {
                data.Add(RowXml(r++, dr.ItemArray.ToList()));
            }
            return new XElement(S + "worksheet", data);
        }

        private static XElement RowXml(int r, List<object> values)
        {
            XElement row = new XElement(S + "row", new XAttribute("r", r));
            for (int i = 0; i < values.Count; i++)
            {
                object v = values[i];
                // Null and DBNull cells are omitted, but later cells keep their column because the
                // reference comes from i.
                if (v == null || v == DBNull.Value) continue;
                string cellRef = ColumnName(i + 1) + r;
                if (v is sbyte || v is byte || v is short || v is ushort || v is int || v is uint || v is long || v is ulong || v is float || v is double || v is decimal)
                {
                    // Numbers are written in invariant culture, so 1234.5 is never written as
                    // 1234,5.
                    row.Add(new XElement(S + "c", new XAttribute("r", cellRef), new XElement(S + "v", Convert.ToString(v, CultureInfo.InvariantCulture))));
                }
                else
                {
                    // Everything else, bool included, is written as inline text; a DateTime goes
                    // through ABConvert.ToDateTimeString, so it lands as text, not as a date
                    // serial.
                    string text = v is DateTime ? ABConvert.ToDateTimeString(v) : ABConvert.ToString(v);
                    row.Add(new XElement(S + "c", new XAttribute("r", cellRef), new XAttribute("t", "inlineStr"),
                        new XElement(S + "is", new XElement(S + "t", new XAttribute(XNamespace.Xml + "space", "preserve"), XmlSafe(text)))));
                }
            }
            return row;
        }

        private static string XmlSafe(string text)
        {
            // XML 1.0 does not allow control characters other than tab, LF and CR, and saving them
            // would throw, so they are removed.
            return new string(text.Where(c => c == '\t' || c == '\n' || c == '\r' || c >= ' ').ToArray());
        }

        private static string ColumnName(int number)
        {
            StringBuilder sb = new StringBuilder();
            // Bijective base 26: 1 gives A, 26 gives Z, 27 gives AA and 28 gives AB; 0 gives an
            // empty string.
            while (number > 0)
            {
                int m = (number - 1) % 26;
                sb.Insert(0, (char)('A' + m));
                number = (number - 1) / 26;
            }
            return sb.ToString();
        }

        private static void Save(ZipArchive zip, string part, XElement root)
        {
            // Each part is opened, written and disposed before the next one, since an archive in
            // Create mode writes entries one at a time.
            ZipArchiveEntry entry = zip.CreateEntry(part, CompressionLevel.Optimal);
            using (Stream s = entry.Open())
            {
                new XDocument(new XDeclaration("1.0", "UTF-8", "yes"), root).Save(s);
            }
        }
    }
}
