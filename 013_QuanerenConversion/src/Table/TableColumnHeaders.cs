using System.Collections.Generic;

namespace Quaneren.Conversion.Table
{
    public class TableColumnHeaders
    {
        private readonly Dictionary<string, int> _columns = new Dictionary<string, int>();

        /// <summary>
        /// Duplicate headers keep the first position, and the index counts every header cell,
        /// so with A, B, A, C the header C maps to 3.
        /// </summary>
        public TableColumnHeaders(string[] headers)
        {
            var index = 0;
            foreach (var header in headers)
            {
                if (_columns.ContainsKey(header))
                {
                    index++;
                    continue;
                }
                _columns.Add(header, index);
                index++;
            }
        }
        public IEnumerable<string> ColumnHeaders => _columns.Keys;

        /// <summary>
        /// Returns -1 for an unknown header.
        /// </summary>
        public int GetColumnIndex(string header)
        {
            if (!_columns.TryGetValue(header, out int index))
            {
                return -1;
            }

            return index;
        }
    }
}
