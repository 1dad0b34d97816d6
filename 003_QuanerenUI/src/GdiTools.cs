/*
 * Small GDI+ helpers for shading colours and for building rounded-rectangle outlines. Lighten and
 * Darken keep alpha and change each colour channel. AddCorner appends a Bezier corner between two
 * edges of a GraphicsPath and returns the point where the corner ends. RoundedRectanglePath chains
 * four AddCorner calls so that each call's return value becomes the next call's start point, then
 * closes the figure.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;

namespace Quaneren.UI
{
    static class GdiTools
    {
        /// <summary>
        /// Moves a channel toward 255 by the fraction f. For example, i=100 and f=0.4 give
        /// 155*0.4+100 = 162. With f outside 0..1 the result can leave 0..255, and Color.FromArgb
        /// then throws ArgumentException.
        /// </summary>
        static int Lighten255(int i, float f)
        {
            return (int) ((255 - i) * f + i);
        }

        public static Color Lighten(Color c, float f)
        {
            return Color.FromArgb(c.A, Lighten255(c.R, f), Lighten255(c.G, f), Lighten255(c.B, f));
        }

        public static Color Lighten(Color c)
        {
            return Lighten(c, 0.4f);
        }

        /// <summary>
        /// Scales a channel by f, truncating: 200 with f=0.9 gives 180.
        /// </summary>
        static int Darken255(int i, float f)
        {
            return (int) (i * f);
        }

        public static Color Darken(Color c, float f)
        {
            return Color.FromArgb(c.A, Darken255(c.R, f), Darken255(c.G, f), Darken255(c.B, f));
        }

        public static Color Darken(Color c)
        {
            return Darken(c, 0.9f);
        }

        public enum Corner
        {
            TopLeft = 0,
            TopRight,
            BottomLeft,
            BottomRight,
            InsideTopLeft,
            InsideTopRight,
            InsideBottomLeft,
            InsideBottomRight
        }

        /// <summary>
        /// Uses a corner length of 5.
        /// </summary>
        public static PointF AddCorner(GraphicsPath path, PointF? ptLast, Corner corner, PointF pt)
        {
            return AddCorner(path, ptLast, corner, pt, 5);
        }

        /// <summary>
        /// Builds a cubic Bezier from the point at length along one edge to the point at length
        /// along the other edge, with control points at 0.2×length. For TopLeft at (10,10) with
        /// length 5, the points are (10,15), (10,11), (11,10) and (15,10).
        /// </summary>
        public static PointF AddCorner(GraphicsPath path, PointF? ptLast, Corner corner, PointF pt, float length)
        {
            PointF[] pts = null;
            switch (corner)
            {
                case Corner.TopLeft:
                case Corner.InsideTopLeft:
                    pts = new PointF[] { 
                         new PointF(pt.X, pt.Y + length),
                         new PointF(pt.X, pt.Y + length*.2F),
                         new PointF(pt.X + length * .2F, pt.Y), 
                         new PointF(pt.X + length, pt.Y)};
                    break;
                case Corner.TopRight:
                case Corner.InsideTopRight:
                    pts = new PointF[] { 
                        new PointF(pt.X - length, pt.Y),
                        new PointF(pt.X - length*.2F, pt.Y), 
                        new PointF(pt.X, pt.Y + length*.2F), 
                        new PointF(pt.X, pt.Y + length)};

                    break;
                case Corner.BottomRight:
                case Corner.InsideBottomRight:
                    pts = new PointF[] { 
                        new PointF(pt.X, pt.Y - length),
                        new PointF(pt.X, pt.Y - length*.2F), 
                        new PointF(pt.X - length * .2F, pt.Y), 
                        new PointF(pt.X - length, pt.Y)};
                    break;
                case Corner.BottomLeft:
                case Corner.InsideBottomLeft:
                    pts = new PointF[] {
                        new PointF(pt.X + length, pt.Y),
                        new PointF(pt.X + length*.2F, pt.Y),
                        new PointF(pt.X, pt.Y - length*.2F),
                        new PointF(pt.X, pt.Y - length)};
                    break;
            }

            // A corner value outside the enum adds nothing and returns PointF's default.
            if (null == pts)
                return default(PointF);

            // This relies on the four outer corners being declared before the Inside ones. Inside
            // corners are drawn in reverse point order.
            if ((int)corner < (int)Corner.InsideTopLeft)
            {
                // When there is a previous point, a straight line joins it to the start of the
                // curve; this line forms the edge between two corners.
                if (ptLast.HasValue)
                    path.AddLine(ptLast.Value, pts[0]);

                path.AddBezier(pts[0], pts[1], pts[2], pts[3]);
                return pts[3];
            }
            else
            {
                if(ptLast.HasValue)
                    path.AddLine(ptLast.Value, pts[3]);

                path.AddBezier(pts[3], pts[2], pts[1], pts[0]);
                return pts[0];
            }
        }

        public static GraphicsPath RoundedRectanglePath(Rectangle rc)
        {
            GraphicsPath path = new GraphicsPath();

            // The outline starts at the bottom-left corner and goes up the left side, across the
            // top and down the right side. CloseFigure then adds the bottom edge back to the
            // starting point.
            PointF ptPrev = AddCorner(path, null, Corner.BottomLeft, new PointF(rc.Left, rc.Bottom));
            ptPrev = AddCorner(path, ptPrev, Corner.TopLeft, new PointF(rc.Left, rc.Top));
            ptPrev = AddCorner(path, ptPrev, Corner.TopRight, new PointF(rc.Right, rc.Top));
            ptPrev = AddCorner(path, ptPrev, Corner.BottomRight, new PointF(rc.Right, rc.Bottom));

            path.CloseFigure();

            return path;
        }
    }
}
