/*
 * Reads the first sheet of an .xls workbook (HSSF) or an .xlsx workbook (XSSF) into TableData
 * through NPOI. Both public methods share ReadFile and differ only in the workbook factory passed
 * in. ReadFile takes row 0 as the column headers and reads each later row over the header's cell
 * count. Rows with no content go into a separate list of empty lines, and every line keeps its
 * 1-based row number. Null is returned when the file is missing, when there is no header row, or
 * when no row has content.
 */
using Quaneren.Core.IO;
using Quaneren.Conversion.Table;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Quaneren.Conversion.Excel
{
    public static class ExcelReader
    {
        public static TableData ReadLegacyExcelFile(string fileName)
        {
            return ReadFile(fileName, s => new HSSFWorkbook(s));
        }

        public static TableData ReadExcelFile(string fileName)
        {
            return ReadFile(fileName, s => new XSSFWorkbook(s));
        }

        private static TableData ReadFile(string fileName, Func<Stream, IWorkbook> workbookFunc)
        {
            if (!File.Exists(fileName))
            {
                return null;
            }

            List<TableDataLine> lines = new List<TableDataLine>();
            List<TableDataLine> emptyLines = new List<TableDataLine>();
            TableColumnHeaders headers;

            // The file is opened for reading, shared, with up to 3 tries 100 ms apart.
            using (FileUtilities.OpenStreamResult result = FileUtilities.CallabexOpenStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, defaultNumberOfTries: 3, defaultDelayBetweenAttempts: 100, returnValueIfFailed: true))
            {
                // The workbook is built and read entirely inside the using, before the stream is
                // disposed.
                IWorkbook workbook = workbookFunc(result.Stream);
                ISheet sheet = workbook.GetSheetAt(0);

                IRow headerRow = sheet.GetRow(0);
                if (headerRow == null)
                {
                    return null;
                }
                // LastCellNum is one past the last header cell index: a header in columns A to D
                // gives 4, so every data row is read over indexes 0 to 3 and later cells are
                // ignored.
                int cellCount = headerRow.LastCellNum;
                headers = new TableColumnHeaders(ReadLine(headerRow, cellCount, false));

                // Adding 1 turns NPOI's 0-based index into the row number shown in Excel, so index
                // 4 is recorded as row 5.
                for (int rowNumber = sheet.FirstRowNum + 1; rowNumber <= sheet.LastRowNum; rowNumber++)
                {
                    IRow row = sheet.GetRow(rowNumber);

                    // A row counts as empty only when NPOI has no row object or all of its cells
                    // are Blank; a cell holding only whitespace still makes a data line.
                    if (row == null || row.Cells.All(d=>d.CellType == CellType.Blank))
                    {
                        emptyLines.Add(new TableDataLine(null, rowNumber + 1));
                    }
                    else
                    {
                        lines.Add(new TableDataLine(ReadLine(row, cellCount, true), rowNumber + 1));
                    }
                }
            }

            // A sheet with headers but no content rows gives null, even when empty rows were
            // recorded.
            return lines.Any() ? new TableData(headers, lines, emptyLines) : null;
        }

        /// <summary>
        /// Data rows keep empty cells as empty strings so columns stay aligned; the header row
        /// drops them. Indexing starts at column 0, so leading blank cells keep their position.
        /// </summary>
        private static string[] ReadLine(IRow row, int cellCount, bool includeEmptyLines)
        {
            var values = new List<string>();

            for (int i = 0; i < cellCount; i++)
            {
                ICell cell = row.GetCell(i);

                if (cell == null || string.IsNullOrWhiteSpace(cell.ToString()))
                {
                    if (includeEmptyLines)
                    {
                        values.Add(string.Empty);
                    }
                    
                    continue;
                }

                values.Add(cell.ToString().Trim());
            }

            return values.ToArray();
        }
    }
}
