/*
 * Checks XlsConverter's conversion to .xlsx and ExcelWriter's -output copy. Each test builds a
 * workbook with SheetBuilder, runs the converter or writer, then reopens the result with NPOI to
 * inspect sheet names, cells and file format.
 */
using System.IO;
using System.Runtime.InteropServices;
using Fenravio.BellaTro.SmellAnalyzer;
using Fenravio.Converter;
using GemBox.Spreadsheet;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace BellaTroTests
{
    /// <summary>Converting .xls and .xlsb workbooks to .xlsx and writing the -output copy of a workbook.</summary>
    public class FileConversionTests
    {
        [Fact]
        public void ConvertsAnXlsToAnXlsxNextToIt()
        {
            // SheetBuilder(true) builds the legacy binary format. Two sheets let the test check
            // that sheet order survives conversion.
            var path = new SheetBuilder(true).Set("Data", "A1", 2).Set("Notes", "A1", "x").Save("book.xls");

            var converted = XlsConverter.ConvertToXlsx(path);

            // The converted file sits beside the source with only the extension changed, and the
            // source stays in place.
            Assert.Equal(Path.ChangeExtension(path, ".xlsx"), converted);
            Assert.True(File.Exists(path));
            XSSFWorkbook workbook;
            using (var stream = File.OpenRead(converted))
                workbook = new XSSFWorkbook(stream);
            Assert.Equal(new[] { "Data", "Notes" }, new[] { workbook.GetSheetName(0), workbook.GetSheetName(1) });
        }

        [Fact]
        public void ConvertingAnXlsbFailsWithoutExcel()
        {
            // The .xlsb case goes through Excel over COM. Without Excel the call is expected to
            // throw COMException and leave no .xlsx behind.
            var path = new SheetBuilder().Set("Data", "A1", 2).Save("book.xlsb");

            Assert.Throws<COMException>(() => XlsConverter.ConvertToXlsx(path));
            Assert.False(File.Exists(Path.ChangeExtension(path, ".xlsx")));
        }

        [Theory]
        [InlineData("book.xls", true)]
        [InlineData("book.xlsx", false)]
        public void WritesAnOutputCopyInTheFormatOfItsName(string name, bool xls)
        {
            var path = new SheetBuilder(xls).Set("Data", "A1", 2).Set("Data", "B1", "=A1*3").Save(name);

            // The copy's name is the input name with -output before the extension, in the same
            // folder: book.xls gives book-output.xls.
            var output = new ExcelWriter().WriteExcel(ExcelFile.Load(path), path);

            Assert.Equal(Path.Combine(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(name) + "-output" + Path.GetExtension(name)), output);
            IWorkbook workbook;
            using (var stream = File.OpenRead(output))
                workbook = WorkbookFactory.Create(stream);
            // HSSFWorkbook is NPOI's .xls model, so this checks that the copy keeps the format
            // named by its extension.
            Assert.Equal(xls, workbook is HSSFWorkbook);
            Assert.Equal(2, workbook.GetSheet("Data").GetRow(0).GetCell(0).NumericCellValue);
            // The formula written as '=A1*3' reads back from NPOI without its leading '='.
            Assert.Equal("A1*3", workbook.GetSheet("Data").GetRow(0).GetCell(1).CellFormula);
        }
    }
}
