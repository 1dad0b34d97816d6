namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// Names from a format with one placeholder for a running index, such as "Tool {0}" giving
    /// "Tool 2", "Tool 3"... from a start index of 2.
    /// </summary>
    public class IndexedNameGenerator : INameGenerator
    {
        private readonly string _format;
        private int _index;

        public IndexedNameGenerator(string format, int startIndex)
        {
            _format = format;
            _index = startIndex;
        }

        public string GetNextName()
        {
            return string.Format(_format, _index++);
        }
    }
}
