/*
 * Renders patterns to a PDF, one default-size page per pattern, scaled to fit within half-inch
 * margins and centered on the page. Each entity is transformed into page points, and DrawEntity
 * then turns it into PdfSharp drawing calls by type. An entity of any other type throws
 * NotSupportedException, so the document is never saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using Quaneren.Conversion;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Data;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Drawing.BarCodes;
using PdfSharp.Pdf;

namespace Quaneren.CadShotVision.IO.Pdf
{
    static class PdfWriter
    {
        /// <summary>
        /// Margin is in inches. PointsPerInch turns inches into PDF points, which makes mScale a
        /// count of points per pattern unit.
        /// </summary>
        const double Margin = 0.5;
        const int PointsPerInch = 72;

        public static void WritePdf(string fileName, IEnumerable<Pattern> patterns)
        {
            var document = new PdfDocument();
            var pen = new XPen(XColors.Black);

            foreach (var pattern in patterns)
            {
                var page = document.AddPage();
                // Center of the page in points, where the pattern's center is placed.
                var translation = new Point2d(page.Width.Point * 0.5, page.Height.Point * 0.5);

                var graphics = XGraphics.FromPdfPage(page);

                var transformation = new Transform2d();
                double mScale;
                // The aspect ratios choose which side limits the fit. If the pattern is at least
                // as wide, relative to its height, as the page, its width is fitted; otherwise its
                // height is. For example, a 20 × 10 pattern (ratio 2) on an 8.5 × 11 inch page
                // (ratio about 0.77) fits by width: (8.5 − 1) / 20 × 72 = 27 points per unit.
                var ratio = pattern.GetBounds().Width / pattern.GetBounds().Height;
                var pageRatio = (double)page.Width / page.Height;
                if (ratio >= pageRatio)
                {
                    var width = pattern.GetBounds().Width;
                    mScale = (page.Width.Inch - 2 * Margin) / width * PointsPerInch;
                }
                else
                {
                    var height = pattern.GetBounds().Height;
                    mScale = (page.Height.Inch - 2 * Margin) / height * PointsPerInch;
                }
                var bounds = pattern.GetBounds().ToXRect();
                // Moves the bounds center to the origin, then scales with Y negated to turn the
                // pattern's upward Y into PDF's downward Y, then shifts onto the page center.
                transformation.Translate(new Point2d(-(bounds.X + bounds.Width * 0.5), -(bounds.Y + bounds.Height * 0.5)));
                transformation.Scale(mScale, -mScale);
                transformation.Translate(translation);
                foreach (var originalEntity in pattern.Entities)
                {
                    var entity = originalEntity;
                    // Each entity is put into page coordinates before drawing, so DrawEntity does
                    // no scaling of its own.
                    entity.Transform(transformation);
                    DrawEntity(graphics, pen, entity);
                }
            }

            document.Save(fileName);
        }

        /// <summary>
        /// The first case that matches the entity's runtime type is the one drawn.
        /// </summary>
        static void DrawEntity(XGraphics graphics, XPen pen, Entity entity)
        {
            switch (entity)
            {
                case BarcodeEntity entityBarcode:
                    {
                        // A square data matrix whose side is the entity's height and whose length
                        // parameter is the text length, placed at the entity's center.
                        var barCode = new CodeDataMatrix(entityBarcode.Text, entityBarcode.Text.Length, new XSize(entityBarcode.Height, entityBarcode.Height));
                        graphics.DrawMatrixCode(barCode, XBrushes.Black, entityBarcode.Center.ToXPoint());
                        break;
                    }
                case BezierEntity entityBezier:
                    {
                        var points = entityBezier.ControlPoints.ToList();
                        // Only the first four control points are used, drawn as a single cubic
                        // segment; fewer than four throws.
                        graphics.DrawBezier(pen, points[0].ToXPoint(), points[1].ToXPoint(), points[2].ToXPoint(), points[3].ToXPoint());
                        break;
                    }
                case BezierGroupEntity entityBezierGroup:
                    {
                        // DrawBeziers takes a start point plus three points for each segment, so
                        // the control points must come in that count.
                        graphics.DrawBeziers(pen, entityBezierGroup.ControlPoints.Select(p => p.ToXPoint()).ToArray());
                        break;
                    }
                case ArcEntity entityArc:
                    {
                        // Uses the arc's bounds with its start and sweep angles unchanged.
                        graphics.DrawArc(pen, entityArc.GetBounds().ToXRect(), entityArc.StartAngle, entityArc.SweepAngle);
                        break;
                    }
                case EllipseEntity entityEllipse:
                    {
                        graphics.DrawEllipse(pen, entityEllipse.GetBounds().ToXRect());
                        break;
                    }
                case LineEntity entityLine:
                    {
                        graphics.DrawLine(pen, entityLine.A.ToXPoint(), entityLine.B.ToXPoint());
                        break;
                    }
                case PointEntity entityPoint:
                    {
                        // A point is drawn as a plus sign whose arms reach Radius from the center
                        // in each direction.
                        var top = new XPoint(entityPoint.Center.X, entityPoint.Center.Y + entityPoint.Radius);
                        var bottom = new XPoint(entityPoint.Center.X, entityPoint.Center.Y - entityPoint.Radius);
                        var left = new XPoint(entityPoint.Center.X - entityPoint.Radius, entityPoint.Center.Y);
                        var right = new XPoint(entityPoint.Center.X + entityPoint.Radius, entityPoint.Center.Y);
                        graphics.DrawLine(pen, bottom, top);
                        graphics.DrawLine(pen, left, right);
                        break;
                    }
                case PolyEntity entityPoly:
                    {
                        // DrawLines draws an open polyline and does not join the last point back
                        // to the first.
                        graphics.DrawLines(pen, entityPoly.Points.Select(p => p.ToXPoint()).ToArray());
                        break;
                    }
                case RectangleEntity entityRectangle:
                    {
                        graphics.DrawRectangle(pen, entityRectangle.GetBounds().ToXRect());
                        break;
                    }
                default:
                    {
                        // Any other type throws here, which stops WritePdf before the document is
                        // saved.
                        throw new NotSupportedException(string.Format("{0} is not supported.", entity.GetType()));
                    }
            }
        }
    }
}
