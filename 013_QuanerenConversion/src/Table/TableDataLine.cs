/*
 * Holds one table row's cell strings and the source line number it came from.
 */
namespace Quaneren.Conversion.Table
{
    public class TableDataLine
    {
        public TableDataLine(string[] entries, int lineNumber)
        {
            Entries = entries;
            LineNumber = lineNumber;
        }

        public string[] Entries { get; }

        public int LineNumber { get; }
    }
}
