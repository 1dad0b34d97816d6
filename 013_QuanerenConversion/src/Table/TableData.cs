/*
 * Parsed table with column headers, rows kept as entries and rows set aside as unread. Entry
 * indexes count positions among the read rows only and differ from source line numbers.
 * RemoveLines moves rows to the unread list by building a new TableData.
 */
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Conversion.Table
{
    public class TableData
    {
        private readonly TableColumnHeaders _columnHeaders;
        private readonly List<TableDataLine> _readLines;
        private readonly List<TableDataLine> _unreadLines;
        public TableData(TableColumnHeaders headers, List<TableDataLine> readLines, List<TableDataLine> unreadLines)
        {
            _columnHeaders = headers;
            _readLines = readLines;
            _unreadLines = unreadLines;
        }

        public IEnumerable<int> UnreadLines => _unreadLines.Select(l => l.LineNumber);

        public List<string> ColumnHeaderList => new List<string>(_columnHeaders.ColumnHeaders);

        public int EntryCount => _readLines.Count;

        /// <summary>
        /// Returns false with an empty value for an unknown header, a row index outside
        /// 0..EntryCount-1, a row too short for the column, or a blank cell.
        /// </summary>
        public bool GetColumnValue(string columnHeader, int entryIndex, out string entryValue)
        {
            entryValue = "";

            var columnIndex = _columnHeaders.GetColumnIndex(columnHeader);

            if (!HasValidIndexes(entryIndex, columnIndex))
            {
                return false;
            }

            var readValue = _readLines[entryIndex].Entries[columnIndex];

            if (string.IsNullOrWhiteSpace(readValue))
            {
                return false;
            }

            entryValue = readValue;

            return true;
        }

        /// <summary>
        /// Unlike GetColumnValue, blank cells are returned; only rows too short for the column are
        /// skipped, so the count can be below EntryCount.
        /// </summary>
        public IEnumerable<string> GetColumnValues(string column)
        {
            var columnIndex = _columnHeaders.GetColumnIndex(column);
            if (columnIndex < 0)
            {
                yield break;
            }
            foreach (var line in _readLines)
            {
                if (columnIndex < line.Entries.Length)
                {
                    yield return line.Entries[columnIndex];
                }
            }
        }

        /// <summary>
        /// Maps an entry index to its source line number; the index must lie in 0..EntryCount-1.
        /// </summary>
        public int GetLineNumber(int entryIndex)
        {
            return _readLines[entryIndex].LineNumber;
        }

        private bool IsRowIndexValid(int rowIndex)
        {
            return rowIndex >= 0 && rowIndex < EntryCount;
        }

        private bool HasValidIndexes(int rowIndex, int columnIndex)
        {
            if (!IsRowIndexValid(rowIndex))
            {
                return false;
            }
            return columnIndex >= 0 && columnIndex < _readLines[rowIndex].Entries.Length;
        }

        /// <summary>
        /// Takes entry indexes: with read lines numbered 2, 3, 5, removing [1] leaves 2, 5 read and
        /// appends 3 to unread. The headers are shared with the new instance.
        /// </summary>
        public TableData RemoveLines(IReadOnlyList<int> lines)
        {
            var linesToRemove = lines.Select(l => _readLines[l]).ToList();
            var newReadLines = _readLines.Except(linesToRemove).ToList();
            var newUnreadLines = _unreadLines.Concat(linesToRemove).ToList();
            return new TableData(_columnHeaders, newReadLines, newUnreadLines);
        }
    }
}
