/*
 * Plain value holding two strings, a 2D point and a height; ToString prints all four as labelled
 * text.
 */
using Quaneren.Core.Geometry;

namespace Quaneren.Conversion.Pan
{
    public struct PanLabel
    {
        public string _strA;
        public string _strB;
        public Point2d _point;
        public double _height;

        public PanLabel(string strA, string strB, Point2d point, double height)
        {
            _strA = strA;
            _strB = strB;
            _point = point;
            _height = height;
        }
        public override string ToString()
        {
            return $"A: {_strA}, B: {_strB}, pt: {_point}, height: {_height}";
        }

    }
}
