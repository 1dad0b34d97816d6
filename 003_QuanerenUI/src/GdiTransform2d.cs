using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Quaneren.Mathematics;

namespace Quaneren.UI
{
    /// <summary>
    /// Maps drawing (model) coordinates to screen pixels; the inverse maps pixel positions back to
    /// model space.
    /// </summary>
    public class GdiTransform2d : Transform2d
    {
        public GdiTransform2d() : base()
        {
            
        }
        public GdiTransform2d(Transform2d tm) : base(tm)
        {
        }

        /// <summary>
        /// Returns the model-space rectangle seen through rc by inverse-transforming its top-left
        /// and bottom-right pixel corners.
        /// </summary>
        public MinMax GetView(Rectangle rc)
        {
            return new MinMax(InverseTransform.Transform(rc.Left, rc.Top), 
                              InverseTransform.Transform(rc.Right, rc.Bottom));
        }

        /// <summary>
        /// Set a view such that ptMin and ptMax are on different corners of rc, and the data
        /// area is centered.
        /// </summary>
        public MinMax SetView(Rectangle rc, Point2d ptMin, Point2d ptMax)
        {
            // Starts from identity so the translations and scales below replace any previous view
            // rather than compounding it.
            LoadI();

            // First compute the desired view in model space.
            Point2d ptR = new Point2d(rc.Left, rc.Bottom);
            Point2d ptT = new Point2d(rc.Right, rc.Top);

            Point2d diag = ptMax - ptMin;

            // A zero-size data box or window would divide by zero when computing aspect and scale,
            // so the view is left unchanged and the bounds come back as given.
            if (diag.X == 0 || diag.Y == 0 || rc.Width == 0 || rc.Height == 0)
                return new MinMax(ptMin, ptMax);

            double windowAspect = (double)rc.Width / (double)rc.Height;
            double dataAspect = diag.X / diag.Y;

            // Now force a central view
            double scale = 1;
            // Data is relatively wider than the window, so width sets the scale and the data is
            // padded above and below. Example: rc 200x100, diag 400x100 gives scale 0.5 and dy
            // (200-100)/2 = 50.
            if (windowAspect < dataAspect) {
                scale = rc.Width / diag.X;
                double dy = (rc.Height / scale - diag.Y) / 2;
                ptMin -= new Point2d(0, dy);
                ptMax += new Point2d(0, dy);
            }
            else {
                // Data is relatively taller, so height sets the scale and the data is padded left
                // and right by dx model units.
                scale = rc.Height / diag.Y;
                double dx = (rc.Width / scale - diag.X) / 2;
                ptMin -= new Point2d(dx, 0);
                ptMax += new Point2d(dx, 0);
            }

            // The order matters: centre the padded box on the origin, scale with Y negated so
            // model up is screen up, then move to the window centre and offset.
            Translate(-ptMax.Center(ptMin));
            Scale(scale, -scale);
            Translate(rc.Width / 2.0, rc.Height / 2.0);
            Translate(rc.X, rc.Y);
            return new MinMax(ptMin, ptMax);
        }


        /// <summary>
        /// Maps model x = xOffset, y = tableWidth to the window origin; the table width fills the
        /// window height and Y is flipped like SetView.
        /// </summary>
        public void SetTableView(Rectangle rc, double tableWidth, double xOffset)
        {
            LoadI();
            Translate(-xOffset, -tableWidth);

            //Need to do same thing as SetView - where the min point is mapped to the bottom left 
            //of the window and the max to the upper right (corner) of the window

            double scale = rc.Height / tableWidth;
            Scale(scale, -scale);
            Translate(rc.X, rc.Y);
        }

        /// <summary>
        /// Zooms about a point by translating it to the origin, scaling, and moving it back, so
        /// that point stays fixed on screen.
        /// </summary>
        public void Zoom(PointF ptCenter, double factor)
        {
            Point2d svCenter = new Point2d(ptCenter.X, ptCenter.Y);
            Translate(-svCenter);
            Scale(factor);
            Translate(svCenter);
        }



        #region GDI Methods

        public PointF GdiTransform(double x, double y)
        {
            Point2d p = Transform(x, y);
            return new PointF((float)p.X, (float)p.Y);
        }

        public PointF GdiTransform(Point2d pt)
        {
            Point2d pn = Transform(pt);
            return new PointF((float)pn.X, (float)pn.Y);
        }

        public PointF[] GdiTransform(Line2d ln)
        {
            Line2d nl = Transform(ln);
            return new PointF[] { new PointF((float)nl.A.X, (float)nl.A.Y), 
                                  new PointF((float)nl.B.X, (float)nl.B.Y) 
            };
        }

        public PointF[] GdiTransform(Point2d[] poly)
        {
            PointF[] pts = new PointF[poly.Length];
            for (int i = 0; i < poly.Length; i++)
                pts[i] = GdiTransform(poly[i]);
            return pts;
        }

        public IEnumerable<PointF> GdiTransform(IEnumerable<Point2d> poly)
        {
            foreach (Point2d p in poly)
                yield return GdiTransform(p);
        }

        public PointF[] GdiTransformToArray(IEnumerable<Point2d> poly)
        {
            List<PointF> pts = new List<PointF>();
            pts.AddRange(GdiTransform(poly));
            return pts.ToArray();
        }

        /// <summary>
        /// Screen bounding box for a circle; the radius is measured by transforming a point one
        /// radius along model X, which holds only while scaling is uniform.
        /// </summary>
        public RectangleF GdiTransform(Point2d center, double radius)
        {
            // rx = transformed radius on x axis
            Point2d ptx = new Point2d(radius, 0);

            PointF rpt = GdiTransform(center + ptx);
            PointF cpt = GdiTransform(center);
            float dx = rpt.X - cpt.X;
            float dy = rpt.Y - cpt.Y;

            // Length rather than dx alone, so a rotated transform still gives the right radius.
            float rx = (float)Math.Sqrt(dx * dx + dy * dy);

            return new RectangleF(cpt.X - rx, cpt.Y - rx, rx * 2, rx * 2);
        }

        public RectangleF GdiTransform(Circle2d circle)
        {
            return GdiTransform(circle.Center, circle.Radius);
        }

        public RectangleF GdiTransform(Arc2d arc)
        {
            return GdiTransform(arc.Center, arc.Radius);
        }

        /// <summary>
        /// Returns degrees with the sign negated because the screen Y axis points down.
        /// </summary>
        public float GdiAngleTransform(double dRads)
        {
            // This is complicated by the fact that not all transformations preserve angles.
            // To know the transformed angle, we actually need to transform a unit vector in the
            // x direction.  Compute the transformed angle by doing two successive point
            // transformations, then taking the angle of a vector passing between them.
            Point2d ptx = new Point2d(1, 0);
            // Transformed x unit vector; its angle is the rotation the transform applies.
            Point2d tptx = Transform(ptx);
            Point2d tpt = Transform(Point2d.Zero);
            ptx = tptx - tpt;

            return (float)(-(dRads - ptx.Angle) / Math.PI * 180.0);
        }

        /// <summary>
        /// Sweep only needs the unit change and the sign flip, since a sweep is relative and
        /// unaffected by translation.
        /// </summary>
        public float GdiSweepAngleTransform(double dRads)
        {
            return (float)(-dRads / Math.PI * 180.0);
        }


        /// <summary>
        /// Screen pixel to model space, the reverse of the PointF-returning overloads.
        /// </summary>
        public Point2d GdiTransform(Point pt)
        {
            Point2d p = new Point2d(pt.X, pt.Y);
            return InverseTransform.Transform(p);
        }

        public Point2d GdiTransform(PointF pt)
        {
            Point2d p = new Point2d(pt.X, pt.Y);
            return InverseTransform.Transform(p);
        }

        public Point2d GdiTransformDouble(double x, double y)
        {
            return InverseTransform.Transform(x, y);
        }


        #endregion GDI Methods


    }
}
