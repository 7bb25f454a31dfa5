// Stand-in for Spire.Xls (commercial): a workbook read from the xlsx parts with DotNetZip, an .xls with NPOI.

using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Ionic.Zip;
using NPOI.HSSF.Record;
using NPOI.HSSF.UserModel;
using Spire.Xls.Core.Spreadsheet.PivotTables;

namespace Spire.Xls
{
    /// <summary>A workbook: its version, calculation mode and sheets.</summary>
    public class Workbook
    {
        private static readonly byte[] CompoundFileSignature = { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 };

        private IReadOnlyList<Worksheet> _worksheets = new List<Worksheet>();

        /// <summary>The Excel version that wrote the file.</summary>
        public ExcelVersion Version { get; private set; }

        /// <summary>The workbook's calculation mode.</summary>
        public ExcelCalculationMode CalculationMode { get; private set; }

        /// <summary>The workbook's sheets, in workbook order (none for a 97-2003 file).</summary>
        public IReadOnlyList<Worksheet> Worksheets => _worksheets;

        /// <summary>
        /// Reads an xlsx file, or the calculation mode of a 97-2003 (.xls) file; throws if the file
        /// cannot be read.
        /// The flag is accepted for the callers' signature and not used.
        /// </summary>
        public void LoadFromFile(string fileName, bool flag)
        {
            var header = new byte[8];
            using (var stream = File.OpenRead(fileName))
            {
                stream.Read(header, 0, header.Length);
            }

            // Spire.Xls itself also loads the sheets, cells and pivot tables of a 97-2003
            // workbook, while this stub stops here with only the version and calculation mode set.
            if (header.SequenceEqual(CompoundFileSignature))
            {
                Version = ExcelVersion.Version97to2003;
                CalculationMode = ReadXlsCalculationMode(fileName);
                return;
            }

            using (var zip = ZipFile.Read(fileName))
            {
                Version = ReadVersion(zip);
                var workbook = ReadPart(zip, "xl/workbook.xml")
                    ?? throw new InvalidDataException("No xl/workbook.xml in " + fileName);
                CalculationMode = ReadCalculationMode(workbook);
                _worksheets = ReadWorksheets(zip, workbook);
            }
        }

        private static ExcelVersion ReadVersion(ZipFile zip)
        {
            var appVersion = Elements(ReadPart(zip, "docProps/app.xml"), "AppVersion").FirstOrDefault()?.Value ?? "";
            switch (appVersion.Split('.')[0].Trim())
            {
                case "14":
                    return ExcelVersion.Version2010;
                case "15":
                    return ExcelVersion.Version2013;
                case "16":
                    return ExcelVersion.Version2016;
                // 12, and an xlsx without a known AppVersion, is the first xlsx version.
                default:
                    return ExcelVersion.Version2007;
            }
        }

        /// <summary>The CALCMODE of the .xls's first sheet.</summary>
        private static ExcelCalculationMode ReadXlsCalculationMode(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
            {
                var sheet = (HSSFSheet)new HSSFWorkbook(stream).GetSheetAt(0);
                switch (((CalcModeRecord)sheet.Sheet.FindFirstRecordBySid(CalcModeRecord.sid)).GetCalcMode())
                {
                    case CalcModeRecord.MANUAL:
                        return ExcelCalculationMode.Manual;
                    case CalcModeRecord.AUTOMATIC_EXCEPT_TABLES:
                        return ExcelCalculationMode.AutomaticNoDataTables;
                    default:
                        return ExcelCalculationMode.Automatic;
                }
            }
        }

        private static ExcelCalculationMode ReadCalculationMode(XDocument workbook)
        {
            switch ((string)Elements(workbook, "calcPr").FirstOrDefault()?.Attribute("calcMode"))
            {
                case "manual":
                    return ExcelCalculationMode.Manual;
                case "autoNoTable":
                    return ExcelCalculationMode.AutomaticNoDataTables;
                default:
                    return ExcelCalculationMode.Automatic;
            }
        }

        private static List<Worksheet> ReadWorksheets(ZipFile zip, XDocument workbook)
        {
            var sheetParts = Relationships(zip, "xl/workbook.xml");
            var worksheets = new List<Worksheet>();
            foreach (var sheet in Elements(workbook, "sheet"))
            {
                var relationshipId = (string)sheet.Attributes().FirstOrDefault(a => a.Name.LocalName == "id");
                var sheetPart = sheetParts.FirstOrDefault(r => r.Id == relationshipId).Target;
                var pivotTables = sheetPart == null
                    ? new List<XlsPivotTable>()
                    : Relationships(zip, sheetPart)
                        .Where(r => r.Type.EndsWith("/pivotTable"))
                        .Select(r => new XlsPivotTable(ReadPivotCache(zip, r.Target)))
                        .ToList();
                worksheets.Add(new Worksheet((string)sheet.Attribute("name"), new PivotTableCollection(pivotTables)));
            }

            return worksheets;
        }

        private static XlsPivotCache ReadPivotCache(ZipFile zip, string pivotTablePart)
        {
            var cachePart = Relationships(zip, pivotTablePart).FirstOrDefault(r => r.Type.EndsWith("/pivotCacheDefinition")).Target;
            var refreshOnLoad = (string)ReadPart(zip, cachePart)?.Root.Attribute("refreshOnLoad");
            return new XlsPivotCache(refreshOnLoad == "1" || refreshOnLoad == "true");
        }

        /// <summary>The relationships of a part: id, type and the target's full part name.</summary>
        private static List<(string Id, string Type, string Target)> Relationships(ZipFile zip, string part)
        {
            var folder = part.Contains("/") ? part.Substring(0, part.LastIndexOf('/')) : "";
            var relsPart = (folder.Length > 0 ? folder + "/" : "") + "_rels/" + part.Substring(part.LastIndexOf('/') + 1) + ".rels";
            return Elements(ReadPart(zip, relsPart), "Relationship")
                .Select(r => ((string)r.Attribute("Id"), (string)r.Attribute("Type") ?? "", ResolveTarget(folder, (string)r.Attribute("Target"))))
                .ToList();
        }

        private static string ResolveTarget(string folder, string target)
        {
            if (target == null)
            {
                return null;
            }

            var segments = new List<string>();
            var path = target.StartsWith("/") ? target.Substring(1) : folder + "/" + target;
            foreach (var segment in path.Split('/'))
            {
                if (segment == "..")
                {
                    segments.RemoveAt(segments.Count - 1);
                }
                else if (segment != "." && segment != "")
                {
                    segments.Add(segment);
                }
            }

            return string.Join("/", segments);
        }

        private static IEnumerable<XElement> Elements(XDocument document, string localName)
        {
            return document?.Descendants().Where(e => e.Name.LocalName == localName) ?? Enumerable.Empty<XElement>();
        }

        /// <summary>The part's XML, or null when the package has no such part.</summary>
        private static XDocument ReadPart(ZipFile zip, string part)
        {
            var entry = part == null ? null : zip[part];
            if (entry == null)
            {
                return null;
            }

            using (var stream = entry.OpenReader())
            {
                return XDocument.Load(stream);
            }
        }
    }
}
