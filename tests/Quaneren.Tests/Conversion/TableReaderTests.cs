/*
 * Checks that CsvReader and ExcelReader turn an order table into headers, rows, the rows set aside
 * and the file line of each row. Each test writes its own CSV file or workbook into a temporary
 * folder and reads it back. xUnit builds a new instance of the class for each test, so the
 * constructor gives every test a fresh folder and Dispose deletes it with its contents. The
 * workbook tests build their sheets through the Row helper, which puts values in cells from column
 * 0.
 */
using System;
using System.IO;
using System.Linq;
using NPOI.XSSF.UserModel;
using Quaneren.Conversion.Csv;
using Quaneren.Conversion.Excel;
using Xunit;

namespace Quaneren.Tests.Conversion
{
    /// <summary>
    /// Order tables as Workflow reads them: a CSV file or an Excel workbook the test writes, read
    /// into headers, rows and the numbers of the rows set aside.
    /// </summary>
    public class TableReaderTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps parallel or leftover test folders apart.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "table-" + Guid.NewGuid().ToString("N"));

        public TableReaderTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void CsvSkipsThePreambleAndSetsAsideRowsWithoutRequiredValues()
        {
            string path = Path.Combine(_folder, "order.csv");
            // File lines are 1 preamble, 2 header, 3 Front, 4 Back with an empty Count, 5 Sleeve.
            // The quoted note holds a comma that must stay inside one field.
            File.WriteAllText(path, "Order list\nPattern,Count,Note\nFront,2,\"cut, then fold\"\nBack,,\nSleeve,4,\n");

            var table = CsvReader.Read(path, new[] { "Pattern", "Count" }, new[] { "Count" });

            Assert.Equal(new[] { "Pattern", "Count", "Note" }, table.ColumnHeaderList);
            Assert.Equal(new[] { "Front", "Sleeve" }, table.GetColumnValues("Pattern"));
            Assert.True(table.GetColumnValue("Note", 0, out var note));
            Assert.Equal("cut, then fold", note);
            Assert.Equal(new[] { 4 }, table.UnreadLines);
            Assert.Equal(5, table.GetLineNumber(1));
        }

        [Fact]
        public void CsvColumnsAfterARepeatedHeaderKeepTheirPlace()
        {
            string path = Path.Combine(_folder, "repeated.csv");
            // Note appears twice, so Count is the fourth field. Reading "2" rather than "b" shows
            // the value is taken by position and not shifted by the repeated name.
            File.WriteAllText(path, "Pattern,Note,Note,Count\nFront,a,b,2\n");

            var table = CsvReader.Read(path, new[] { "Pattern", "Count" }, new[] { "Count" });

            Assert.Equal(new[] { "2" }, table.GetColumnValues("Count"));
        }

        [Fact]
        public void ExcelRowsKeepTheirColumnsAndBlankRowsAreSetAside()
        {
            string path = Path.Combine(_folder, "order.xlsx");
            var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet("Orders");
            // Sheet rows 0, 1 and 3 are written. Row 2 is never created, so the sheet has a gap
            // there.
            Row(sheet, 0, "Pattern", "Count", "Note");
            Row(sheet, 1, "Front", "2", "");
            Row(sheet, 3, "Sleeve", "4", " fold ");
            using (var stream = File.Create(path))
                workbook.Write(stream);

            var table = ExcelReader.ReadExcelFile(path);

            Assert.Equal(new[] { "Pattern", "Count", "Note" }, table.ColumnHeaderList);
            Assert.Equal(new[] { "Front", "Sleeve" }, table.GetColumnValues("Pattern"));
            // An empty cell reads as "", and " fold " comes back trimmed.
            Assert.Equal(new[] { "", "fold" }, table.GetColumnValues("Note"));
            Assert.Equal(new[] { 3 }, table.UnreadLines);
            Assert.Equal(4, table.GetLineNumber(1));
        }

        [Fact]
        public void ExcelFileOpenInASpreadsheetProgramIsRead()
        {
            string path = Path.Combine(_folder, "open.xlsx");
            var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet("Orders");
            Row(sheet, 0, "Pattern", "Count");
            Row(sheet, 1, "Front", "2");
            using (var stream = File.Create(path))
                workbook.Write(stream);

            // The spreadsheet program holds the file for writing and lets others read it.
            using (File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
            {
                // The read succeeds only if the reader's own open can share the file with a handle
                // that already has write access.
                var table = ExcelReader.ReadExcelFile(path);

                Assert.Equal(new[] { "Front" }, table.GetColumnValues("Pattern"));
            }
        }

        [Fact]
        public void ExcelRowWithBlankLeadingCellsKeepsItsColumns()
        {
            string path = Path.Combine(_folder, "blank.xlsx");
            var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet("Orders");
            Row(sheet, 0, "Pattern", "Count", "Note");
            Row(sheet, 1, "Front", "2", "");
            // The row has no cell in its first column.
            sheet.CreateRow(2).CreateCell(1).SetCellValue("4");
            using (var stream = File.Create(path))
                workbook.Write(stream);

            var table = ExcelReader.ReadExcelFile(path);

            Assert.Equal(new[] { "Front", "" }, table.GetColumnValues("Pattern"));
            Assert.Equal(new[] { "2", "4" }, table.GetColumnValues("Count"));
        }

        /// <summary>
        /// Writes values[i] into column i of a new row at index, which is also its 0-based sheet
        /// row.
        /// </summary>
        private static void Row(NPOI.SS.UserModel.ISheet sheet, int index, params string[] values)
        {
            var row = sheet.CreateRow(index);
            for (int i = 0; i < values.Length; i++)
                row.CreateCell(i).SetCellValue(values[i]);
        }
    }
}
