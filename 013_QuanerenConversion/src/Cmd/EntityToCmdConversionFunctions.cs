/*
 * Turns drawing entities into fixed-column CMD text records, with one converter per entity type
 * held in ConversionDictionary. Each converter checks its entity's type and builds a Transform2d
 * that rotates by the export rotation, then translates by the offset. It then writes tagged lines
 * whose coordinates pass through PointToString and ToCmdValue and whose angles pass through
 * ToCmdAngle. The tool mapped to the entity's layer picks the process tag through LayerName.
 * CmdExportOptions chooses the file version, text height, polyline tag and notch style. Curves are
 * reduced to point lists and written by CurvePointsToString, one point per line.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;

namespace Quaneren.Conversion.Cmd
{
    public class EntityToCmdConversionFunctions
    {
        /// <summary>
        /// Ten spaces, the width of one CMD column; used to left-pad numbers and to indent
        /// continuation lines.
        /// </summary>
        private const string BlankColumn = "          ";
        public EntityToCmdConversionFunctions()
        {
            // Keys are exact Type objects, so a lookup with a subclass's runtime type finds no
            // entry. Every converter shares one signature: entity, offset, rotation, tool map and
            // options in, CMD text out.
            this.ConversionDictionary = new ReadOnlyDictionary<Type, Func<Entity, Point2d, double, ToolReferenceMap, CmdExportOptions, String>>(
                new Dictionary<Type, Func<Entity, Point2d, double, ToolReferenceMap, CmdExportOptions, String>>
                    {
                        {typeof (ArcEntity), ConvertFromArc},
                        {typeof (BarcodeEntity), ConvertFromBarcode},
                        {typeof (BezierEntity), ConvertFromBezier},
                        {typeof (BezierGroupEntity), ConvertFromBezierGroup},
                        {typeof (CircleEntity), ConvertFromCircle},
                        {typeof (EllipseEntity), ConvertFromEllipse},
                        {typeof (LineEntity), ConvertFromLine},
                        {typeof (NotchPrimitive), ConvertFromNotchPrimitive},
                        {typeof (PointEntity), ConvertFromPoint},
                        {typeof (PolyEntity), ConvertFromPoly},
                        {typeof (RectangleEntity), ConvertFromRectangle},
                        {typeof (SplineEntity), ConvertFromSpline},
                        {typeof (TextEntity), ConvertFromText}
                    });
        }

        public ReadOnlyDictionary<Type, Func<Entity, Point2d, double, ToolReferenceMap, CmdExportOptions, String>> ConversionDictionary { get; }

        private static string ToCmdAngle(double radian)
        {
            // Converts radians to degrees, rounds to three decimals and formats with the invariant
            // culture so the decimal separator is always a dot.
            var value = Math.Round(radian.ToDegrees(), 3).ToString(CultureInfo.InvariantCulture);

            var count = value.Length;
            // Right-aligns the text in a ten-character column; for example, π/2 gives "90", which
            // gets eight leading spaces.
            return BlankColumn.Substring(0, 10 - count) + value;
        }


        private static string ToCmdValue(double value)
        {
            // Scales by 2.54 and rounds to three decimals; for example, 1.0 becomes "2.54" and is
            // padded to "      2.54".
            var stringValue = Math.Round(value*2.54, 3).ToString(CultureInfo.InvariantCulture);

            var count = stringValue.Length;
            
            if (count <= 10)
                return BlankColumn.Substring(0, 10 - count) + stringValue;

            // Only reached when the three-decimal text is wider than ten characters; precision is
            // then traded for width instead of padding.
            double shiftedValue = value*2.54d;

            // Digits before the decimal point. For example, 400000.123456 scales to 1016000.31358,
            // whose three-decimal text "1016000.314" is eleven characters; ceil(log10) gives 7.
            var digitsToLeft = (int) Math.Ceiling(Math.Log10(shiftedValue));

            if (digitsToLeft > 10)
                throw new InvalidOperationException(String.Format("Value of {0} is too large to be written to CMD file", value));

            // Leaves room for the integer digits and the dot within ten characters; in the example
            // above, 9 − 7 = 2 decimals gives "1016000.31", with no padding.
            var digitsToRight = Math.Max(9 - digitsToLeft, 0); 

            return Math.Round(shiftedValue, digitsToRight).ToString(CultureInfo.InvariantCulture);

        }

        /// <summary>
        /// Returns the ten-character process tag for the tool mapped to the entity's layer; a layer
        /// with no mapping falls back to the pen tag.
        /// </summary>
        private static string LayerName(Entity entity, ToolReferenceMap toolMap)
        {
            if (!toolMap.ContainsKey(entity.Layer))
                return "   <PENME>";
            
            switch (toolMap[entity.Layer].ProcessType)
            {
                case ProcessType.Mark:
                    return "   <PENME>";
                case ProcessType.Cut:
                    // A cutting tool with index 1 gets the second cut tag; every other cutting
                    // tool index shares the default cut tag.
                    return toolMap[entity.Layer].Index == 1 ? "   <CUT2 >" : "   <CUTME>";
                case ProcessType.Drill:
                    return "   <DRILL>";
                case ProcessType.Punch:
                case ProcessType.Notch:
                    // CmdImporter reads a punch on this layer back as a notch.
                    return "   <PUNCH>";
                default:
                    // A process type without a CMD tag stops the export instead of writing a
                    // guessed tag.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private static string PointToString(Point2d point)
        {
            // Two ten-character columns, X then Y, each scaled and padded by ToCmdValue.
            return ToCmdValue(point.X) + ToCmdValue(point.Y);
        }
        /// <summary>
        /// Adds a fourth point to a three-point list, inserted in the longer of the first two spans
        /// and placed by distance along the curve. With dist1 = 6 and dist2 = 4, the point at
        /// distance 3 goes to index 1. With dist1 = 4 and dist2 = 6, the point at distance 5 goes
        /// to index 2. The list passed in is modified and also returned.
        /// </summary>
        private static List<Point2d> MakeFourthPoint(List<Point2d> points, ContinuousEntity curveEntity)
        {
            double dist1 = points[0].DistanceTo(points[1]);
            double dist2 = points[1].DistanceTo(points[2]);

            int insert;
            Point2d newPoint;
            if (dist1 > dist2)
            {
                // The lookup uses a tolerance of 0.005; the straight-line span length serves as
                // the distance along the curve.
                newPoint = curveEntity.GetPointAtDistance(dist1/2, 0.005);
                insert = 1;
            }
            else
            {
                newPoint = curveEntity.GetPointAtDistance(dist1 + (dist2 - dist1)/2, 0.005);
                insert = 2;
            }

            points.Insert(insert, newPoint);
            return points;
        }

        /// <summary>
        /// Passes all its arguments to CurvePointsToString and returns that text.
        /// </summary>
        private static string CurvePointsToEntityString(IEnumerable<Point2d> points, bool isSpline, bool polyAsSega, string layerName, Point2d offset, double rotation)
        {
            var t = new Transform2d();
            t.Rotate(rotation);
            t.Translate(offset);
            return CurvePointsToString(points, isSpline, polyAsSega, layerName, offset, rotation);
        }

        /// <summary>
        /// Writes one line per point, each ending with the rotated and offset point. The first line
        /// carries the record tag and the second the layer tag; any further line starts with a
        /// blank column. A single point therefore yields no layer tag.
        /// </summary>
        private static String CurvePointsToString(IEnumerable<Point2d> points, bool isSpline, bool polyAsSega, string layerName, Point2d offset, double rotation)
        {
            var t = new Transform2d();
            t.Rotate(rotation);
            t.Translate(offset);
            int entityCountIndex = 0;
            var curveString = new StringBuilder();
            foreach (Point2d point in points)
            {
                if (entityCountIndex == 0)
                {
                    // Splines get the curve tag; other point lists get the arc-segment or
                    // plain-segment tag, depending on polyAsSega.
                    curveString.Append(isSpline ? "<CURP>    " :
                        polyAsSega ? "<SEGA>    " : "<SEGP>    ");
                }
                else if (entityCountIndex == 1)
                {
                    curveString.Append(layerName);
                }
                else
                {
                    curveString.Append(BlankColumn);
                }
                entityCountIndex++;
                curveString.AppendLine(PointToString(t.Transform(point)));
            }
            return curveString.ToString();
        }

        #region Converison Functions

        /// <summary>
        /// Writes two lines. The first has the tag and the transformed center. The second has the
        /// layer tag, the start and end angles shifted by the export rotation, and the radius.
        /// </summary>
        private static String ConvertFromArc(Entity entity, Point2d offset, double rotation, ToolReferenceMap toolMap, CmdExportOptions options)
        {
            var ae = entity as ArcEntity;
            if (ae == null)
                throw new ArgumentException("Entity must be a ArcEntity");
            var t = new Transform2d();
            t.Rotate(rotation);
            t.Translate(offset);
            var arcString = new StringBuilder("<CIRC>    ");
            arcString.AppendLine(PointToString(t.Transform(ae.Center)));
            arcString.Append(LayerName(entity, toolMap));
            arcString.Append(ToCmdAngle((ae.StartAngle + rotation).ConstrainAngle(true)));
            arcString.Append(ToCmdAngle((ae.EndAngle + rotation).ConstrainAngle(true)));
            // The sign of the sweep carries the direction; for example, radius 2 with a negative
            // sweep is written as −5.08.
            var circlePosRad = ae.Radius*ae.SweepAngle.Sign();
            arcString.AppendLine(ToCmdValue(circlePosRad));
            return arcString.ToString();
        }

        /// <summary>
        /// Writes one text record at an already transformed lower-left point; empty text produces
        /// no output.
        /// </summary>
        private static String CreateCmdTextCommand(String text, double textHeight, Point2d lowerLeft, double rotation, CmdExportOptions options)
        {
            if (text.Length <= 0) return string.Empty;
            var textString = new StringBuilder("<TEXT>    ");
            textString.Append(PointToString(lowerLeft));
            textString.Append(ToCmdAngle(rotation.ConstrainAngle(true)));
            if (options.CmdVersion == CmdFileVersion.Version4)
            {
                // Only version 4 records carry a height column; version 3 records go straight from
                // angle to text.
                textString.Append(ToCmdValue(textHeight));
            }
            // Text beyond forty characters is dropped.
            textString.AppendLine(text.Substring(0, Math.Min(text.Length, 40)));
            return textString.ToString();

        }

        private static String ConvertFromBarcode(Entity entity, Point2d offset, double rotation, ToolReferenceMap toolMap, CmdExportOptions options)
        {
            var b = entity as BarcodeEntity;
            if (b == null)
                throw new ArgumentException("Entity must be a BarcodeEntity");

            if (b.Text.Length <= 0)
                return string.Empty;

            var t = new Transform2d();
            t.Rotate(rotation);
            t.Translate(offset);

            // Version 3 can replace the entity's height with the configured default, when that
            // default is positive. The replacement happens before LowerLeftText is read, so that
            // point comes from the adjusted entity.
            if (options.CmdVersion == CmdFileVersion.Version3 && options.UseDefaultVersion3TextHeight &&
                options.Version3TextHeight > 0)
            {
                b = b.With(height: options.Version3TextHeight);
            }

            Point2d lowerLeft = t.Transform(b.LowerLeftText);
            
            return CreateCmdTextCommand(b.Text, b.Height, lowerLeft, b.Rotation + rotation, options);

        }

        private static String ConvertFromBezier(Entity entity, Point2d offset, double rotation, ToolReferenceMap toolMap, CmdExportOptions options)
        {
            var be = entity as BezierEntity;
            if (be == null)
                throw new ArgumentException("Entity must be a BezierEntity");

            // The Bezier is sampled with tolerance 0.02, and the resulting points are written as a
            // curve record.
            var newPoints = be.GetPoly(new PositiveDouble(0.02d)).Points.ToList();
            if (newPoints.Count == 3) //need to fake out the 4th control point that we forgot to save
            {
                newPoints = MakeFourthPoint(newPoints, be);
            }

            return CurvePointsToEntityString(newPoints, true, false, LayerName(entity, toolMap), offset, rotation);
        }

        private static String ConvertFromBezierGroup(Entity entity, Point2d offset, double rotation, ToolReferenceMap toolMap, CmdExportOptions options)
        {
            var be = entity as BezierGroupEntity;
            if (be == null)
                throw new ArgumentException("Entity must be a BezierGroupEntity");

            var newPoints = be.GetPoly(new PositiveDouble(0.02d)).Points.ToList();
            if (newPoints.Count == 3) //need to fake out the 4th control point that we forgot to save
            {
                newPoints = MakeFourthPoint(newPoints, be);
            }

            return CurvePointsToEntityString(newPoints, true, false, LayerName(entity, toolMap), offset, rotation);
        }

        /// <summary>
        /// The arc columns are fixed at 0 to 360 degrees, so the rotation only moves the center.
        /// The radius is written unsigned.
        /// </summary>
        private static String ConvertFromCircle(Entity entity, Point2d offset, double rotation, ToolReferenceMap toolMap, CmdExportOptions options)
        {
            var c = entity as CircleEntity;
            if (c == null)
                throw new ArgumentException("Entity must be a CircleEntity");

            var t = new Transform2d();
            t.Rotate(rotation);
            t.Translate(offset);

            var circleString = new StringBuilder("<CIRC>    ");
            circleString.AppendLine(PointToString(t.Transform(c.Center)));
            circleString.Append(LayerName(entity, toolMap));
            circleString.Append("     0.000   360.000");
            circleString.AppendLine(ToCmdValue(c.Radius));
            return circleString.ToString();
        }

        private static String ConvertFromEllipse(Entity entity, Point2d offset, double rotation, ToolReferenceMap toolMap, CmdExportOptions options)
        {
            var e = entity as EllipseEntity;
            if (!(entity is EllipseEntity))
                throw new ArgumentException("Entity must be an EllipseEntity");

            // Sampled with tolerance 0.02 and written as a curve record, like the Bezier types.
            var newPoints = e.GetPoly(new PositiveDouble(0.02d));

            return CurvePointsToEntityString(newPoints.Points, true, false, LayerName(entity, toolMap), offset, rotation);
        }

        private static String ConvertFromLine(Entity entity, Point2d offset, double rotation, ToolReferenceMap toolMap, CmdExportOptions options)
        {
            var le = entity as LineEntity;
            if (le == null)
                throw new ArgumentException("Entity must be a LineEntity");

            var t = new Transform2d();
            t.Rotate(rotation);
            t.Translate(offset);

            // A segment record: the start point on the tag line, then the end point after the
            // layer tag.
            var lineString = new StringBuilder("<SEGP>    ");
            lineString.AppendLine(PointToString(t.Transform(le.A)));
            lineString.Append(LayerName(entity, toolMap));
            lineString.AppendLine(PointToString(t.Transform(le.B)));
            return lineString.ToString();
        }

        private static String ConvertFromNotchPrimitive(Entity entity, Point2d offset, double rotation, ToolReferenceMap toolMap, CmdExportOptions options)
        {
            var np = entity as NotchPrimitive;
            if (np == null)
                throw new ArgumentException("Entity must be a NotchPrimitive");

            var t = new Transform2d();
            t.Rotate(rotation);
            t.Translate(offset);

            var notchString = new StringBuilder();
            
            // Inline notches become a two-point segment from vertex to terminus. A punch or notch
            // layer is cut instead, since a segment cannot be punched. An unmapped layer gets the
            // pen tag from LayerName.
            if (options.CutNotchesInline)
            {
                notchString.Append("<SEGP>    ");
                notchString.AppendLine(PointToString(t.Transform(np.Vertex)));

                if (toolMap.ContainsKey(entity.Layer) && (toolMap[entity.Layer].ProcessType == ProcessType.Punch || toolMap[entity.Layer].ProcessType == ProcessType.Notch))
                    notchString.Append("   <CUTME>");
                else notchString.Append(LayerName(entity, toolMap));
                
                notchString.AppendLine(PointToString(t.Transform(np.Terminus)));
            } else
            {
                // Locates the notch on its parent curve: FractionalLocation turns the notch
                // position into a fraction of the arc length, which is then scaled back into a
                // distance.
                double fractionalLocation = np.OriginNotch.Position.FractionalLocation(np.ParentEntity.GetArcLength());
                var pointAlongOnParent = np.ParentEntity.GetPointAtDistance(fractionalLocation*np.ParentEntity.GetArcLength(), 0.005);
                // A perpendicular line twice the notch depth long; only its direction is used, as
                // the punch angle.
                Line2d tangentLine = np.ParentEntity.GetPerpendicularLineAtPoint(pointAlongOnParent, np.OriginNotch.Depth*2);
                
                var angle = tangentLine.V.Angle;
                // Tag, point and angle share one line; the layer tag follows on its own line.
                notchString.Append("<PNCH>    ");
                notchString.Append(PointToString(t.Transform(pointAlongOnParent)));
                notchString.AppendLine(ToCmdAngle((rotation + angle).ConstrainAngle(true)));
                notchString.AppendLine(LayerName(entity, toolMap));
            }
            return notchString.ToString();
        }

        private static String ConvertFromPoint(Entity entity, Point2d offset, double rotation, ToolReferenceMap toolMap, CmdExportOptions options)
        {
            var pe = entity as PointEntity;
            if (pe == null)
                throw new ArgumentException("Entity must be a PointEntity");

            var t = new Transform2d();
            t.Rotate(rotation);
            t.Translate(offset);
            
            var pointString = new StringBuilder();
            // A point on a drill layer becomes a single drill record at its center, without
            // crosshairs or label.
            if (toolMap.ContainsKey(entity.Layer) && toolMap[entity.Layer].ProcessType == ProcessType.Drill)
            {
                pointString.Append("<DRIL>    ");
                pointString.AppendLine(PointToString(t.Transform(pe.Center)));
            } else
            {
                // Places the crosshair lines and label by the point's own rotation and center. The
                // export rotation and offset are applied afterwards, inside CurvePointsToString or
                // by t.
                var pointTransform = new Transform2d();
                pointTransform.Rotate(pe.Rotation);
                pointTransform.Translate(pe.Center);

                var layerName = LayerName(entity, toolMap);
                foreach (LineEntity le in pe.CrossHairs)
                {
                    // Each crosshair line becomes its own two-point segment record.
                    pointString.Append(CurvePointsToString(new List<Point2d> { pointTransform.Transform(le.A), pointTransform.Transform(le.B) }, false, false, layerName, offset, rotation));
                }

                if (pe.Label.Length > 0 )
                {
                    // The label uses the point's radius as its text height.
                    pointString.Append(CreateCmdTextCommand(pe.Label,pe.Radius, t.Transform(pointTransform.Transform(pe.LabelLowerLeftOrigin)), pe.Rotation + rotation, options));
                }
            }
            
            return pointString.ToString();
        }

        private static String ConvertFromPoly(Entity entity, Point2d offset, double rotation, ToolReferenceMap toolMap, CmdExportOptions options)
        {
            var pe = entity as PolyEntity;
            if (!(entity is PolyEntity))
                throw new ArgumentException("Entity must be a PolyEntity");

            // A segment record needs a tag line and a layer line, so at least two points are
            // required.
            if (pe.Points.Count() < 2)
            {
                throw new InvalidOperationException("Can't export a Polyline consisting of fewer than two points");
            }

            return CurvePointsToEntityString(pe.Points, false, options.ExportPolyAsSega, LayerName(entity, toolMap), offset, rotation);
        }

        private static String ConvertFromRectangle(Entity entity, Point2d offset, double rotation, ToolReferenceMap toolMap, CmdExportOptions options)
        {
            var re = entity as RectangleEntity;
            if (!(entity is RectangleEntity))
                throw new ArgumentException("Entity must be a RectangleEntity");

            // A sampling tolerance of 1.0 is used. The polygon is written as a segment record,
            // with the same tag choice as polylines.
            var newPoints = re.GetPoly(new PositiveDouble(1.0d));

            return CurvePointsToEntityString(newPoints.Points, false, options.ExportPolyAsSega, LayerName(entity, toolMap), offset, rotation);
        }

        private static String ConvertFromSpline(Entity entity, Point2d offset, double rotation, ToolReferenceMap toolMap, CmdExportOptions options)
        {
            var se = entity as SplineEntity;
            if (se == null)
                throw new ArgumentException("Entity must be a SplineEntity");
            if (se.ControlPoints.Count() < 2)
            {
                throw new InvalidOperationException("Can't export a Spline consisting of fewer than two points");
            }
            // Control points are written directly as the curve record, without sampling.
            var newPoints = se.ControlPoints.ToList();
            if (newPoints.Count == 3) //need to fake out the 4th control point that we forgot to save
            {
                newPoints = MakeFourthPoint(newPoints, se);
            } 
            
            return CurvePointsToEntityString(newPoints, true, false, LayerName(entity, toolMap), offset, rotation);
        }

        private static String ConvertFromText(Entity entity, Point2d offset, double rotation, ToolReferenceMap toolMap, CmdExportOptions options)
        {
            var te = entity as TextEntity;
            if (te == null)
                throw new ArgumentException("Entity must be a TextEntity");

            if (te.Text.Length <= 0)
                return string.Empty;
            
            var t = new Transform2d();
            t.Rotate(rotation);
            t.Translate(offset);

            // Uses the same version 3 height override as barcodes; the lower-left corner is read
            // from the adjusted entity.
            if (options.CmdVersion == CmdFileVersion.Version3 && options.UseDefaultVersion3TextHeight && options.Version3TextHeight > 0)
            {
                te = te.With(height: options.Version3TextHeight);
            }

            return CreateCmdTextCommand(te.Text, te.Height, t.Transform(te.LowerLeftCorner),te.Rotation + rotation, options);
        }

        #endregion
    }
}
