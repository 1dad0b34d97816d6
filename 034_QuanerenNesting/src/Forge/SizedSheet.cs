/*
 * Pairs a Sheet with a width and a height, all fixed at construction and read-only afterwards.
 */
using CNS;

namespace Quaneren.Nesting.Forge
{
    internal class SizedSheet
    {
        public SizedSheet(Sheet sheet, double width, double height) {
            Sheet  = sheet;
            Width  = width;
            Height = height;
        }

        public Sheet Sheet  { get; }
        public double Width { get; }
        public double Height { get; }
    }
}
