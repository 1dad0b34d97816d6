/*
 * Turns project geometry entities into PSXML elements through one shared DomWriter. The
 * constructor wraps that DomWriter in string, color, scalar and vector writers and fills a table
 * that maps each entity type to its converter. A caller looks up an entity's exact runtime type
 * and invokes the matching action with the parent element. Each converter adds its own tag, then
 * BuildDomEntTag adds a common "e" child with layer, flags, seam, notches and anchors, and then
 * the geometry data is written. Rectangles, circles and barcodes are first rebuilt as poly, arc
 * and text entities, and font entities convert their primitives through the same table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Drawing;
using System.Xml;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Anchors;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;

namespace Quaneren.Conversion.Psxml
{
    public class ProjectToPsxmlEntities
    {
        private DomWriter _domWriter;
        private PsxmlStringWriter _strWriter;
        private PsxmlVectorWriter _vectWriter;
        private PsxmlColorWriter _colorWriter;
        private PsxmlScalarWriter _scalarWriter;
        /// <summary>
        /// Keys are exact runtime types and lookups use GetType, so a subclass of a registered type
        /// finds no converter unless it has its own entry. The public property exposes this mutable
        /// table, so callers can add or replace converters.
        /// </summary>
        private readonly Dictionary<Type, Action<XmlElement, Entity>> _conversionDictionary =
            new Dictionary<Type, Action<XmlElement, Entity>>();
        public Dictionary<Type, Action<XmlElement, Entity>> ConversionDictionary { get { return _conversionDictionary; } }

        public ProjectToPsxmlEntities(DomWriter domWriter)
        {
            _domWriter = domWriter;
            _strWriter = new PsxmlStringWriter(_domWriter);
            _colorWriter = new PsxmlColorWriter(_domWriter);
            _scalarWriter = new PsxmlScalarWriter(_domWriter);
            _vectWriter = new PsxmlVectorWriter(_domWriter);
            // The table is filled once per instance. Dictionary.Add throws on a duplicate key, so
            // running InitConversionDictionary a second time on the same instance would throw.
            InitConversionDictionary();
        }

        private void InitConversionDictionary()
        {
            _conversionDictionary.Add(typeof(PolyEntity), ConvertPolyEntityToPsxml);
            _conversionDictionary.Add(typeof(RectangleEntity), ConvertRectangleEntityToPsxml);
            _conversionDictionary.Add(typeof(SplineEntity), ConvertSplineEntityToPsxml);
            _conversionDictionary.Add(typeof(EllipseEntity), ConvertEllipseEntityToPsxml);
            _conversionDictionary.Add(typeof(LineEntity), ConvertLineEntityToPsxml);
            _conversionDictionary.Add(typeof(ArcEntity), ConvertArcEntityToPsxml);
            _conversionDictionary.Add(typeof(CircleEntity), ConvertCircleEntityToPsxml);
            _conversionDictionary.Add(typeof(PointEntity), ConvertPointEntityToPsxml);
             _conversionDictionary.Add(typeof(BezierEntity), ConvertBezierEntityToPsxml);
            _conversionDictionary.Add(typeof(BezierGroupEntity), ConvertBezierGroupEntityToPsxml);
            _conversionDictionary.Add(typeof(FontEntity), ConvertFontEntityToPsxml);
            _conversionDictionary.Add(typeof(TextEntity), ConvertTextEntityToPsxml);
            _conversionDictionary.Add(typeof(BarcodeEntity), ConvertBarcodeEntityToPsxml);
        }

        private void ConvertPolyEntityToPsxml(XmlElement parent, Entity ent)
        {
            // Every converter starts with this guard. A table entry that points at the wrong
            // converter throws InvalidOperationException before any tag is added under the parent.
            if (!(ent is PolyEntity poly))
            {
                throw new InvalidOperationException("Entity must be a PolyEntity.");
            }
            var psxmlEnt = _domWriter.AddPsxmlTag(parent, "poly");
            BuildDomEntTag(psxmlEnt, ent);
            // Points are written as one vector array, after the common "e" child.
            _vectWriter.AddArray(psxmlEnt, poly.Points);
        }

        private void ConvertRectangleEntityToPsxml(XmlElement parent, Entity ent)
        {
            if (!(ent is RectangleEntity rectEnt))
            {
                throw new InvalidOperationException("Entity must be a RectangleEntity.");
            }
            // The "poly" tag and its "e" child are built from the AsPoly result, so layer, seam
            // and flags come from that object and not from the rectangle.
            ConvertPolyEntityToPsxml(parent, rectEnt.AsPoly);
        }
        private void ConvertSplineEntityToPsxml(XmlElement parent, Entity ent)
        {
            if (!(ent is SplineEntity splineEnt))
            {
                throw new InvalidOperationException("Entity must be a SplineEntity.");
            }
            var psxmlEnt = _domWriter.AddPsxmlTag(parent, "poly");
            BuildDomEntTag(psxmlEnt, ent);
            // A spline uses the same "poly" tag as a plain poly. It differs only in the curved
            // attribute and in writing ControlPoints instead of Points.
            _domWriter.AddBoolAttribute(psxmlEnt, "curved", true);
            _vectWriter.AddArray(psxmlEnt, splineEnt.ControlPoints);
        }

        private void ConvertEllipseEntityToPsxml(XmlElement parent, Entity ent)
        {
            if (!(ent is EllipseEntity ellipseEnt))
            {
                throw new InvalidOperationException("Entity must be a EllipseEntity.");
            }
            var psxmlEnt = _domWriter.AddPsxmlTag(parent, "ellipse");
            BuildDomEntTag(psxmlEnt, ent);
            _vectWriter.AddDataTag(psxmlEnt, ellipseEnt.Center);
            // The three arrays line up by position: a is paired with 1, b with 1 and t (rotation)
            // with 0.
            _scalarWriter.AddDataTags(psxmlEnt,
                new double[] {ellipseEnt.A, ellipseEnt.B, ellipseEnt.Rotation},
                new double[] {1, 1, 0}, new string[] {"a", "b", "t"});
            // reverse is true only when the geometry direction is Counterclockwise; any other
            // direction writes false.
            _domWriter.AddBoolAttribute(psxmlEnt, "reverse", (ellipseEnt.Geometry.Direction == CircularDirection.Counterclockwise));
        }

        private void ConvertLineEntityToPsxml(XmlElement parent, Entity ent)
        {
            if (!(ent is LineEntity lineEnt))
            {
                throw new InvalidOperationException("Entity must be a LineEntity.");
            }
            var psxmlEnt = _domWriter.AddPsxmlTag(parent, "line");
            BuildDomEntTag(psxmlEnt, ent);
            // A line is written as a two-point vector array, start first and then end.
            var points = new List<Point2d> {lineEnt.Start, lineEnt.End};
            _vectWriter.AddArray(psxmlEnt, points);
        }

        private void ConvertArcEntityToPsxml(XmlElement parent, Entity ent)
        {
            if (!(ent is ArcEntity arcEnt))
            {
                throw new InvalidOperationException("Entity must be a ArcEntity.");
            }
            var psxmlEnt = _domWriter.AddPsxmlTag(parent, "arc");
            BuildDomEntTag(psxmlEnt, ent);
            _vectWriter.AddDataTag(psxmlEnt,arcEnt.Center);
            // The center is written first, then r, stt and swt, paired with 0, 0 and 2π
            // respectively.
            _scalarWriter.AddDataTags(psxmlEnt,
                new double[] { arcEnt.Radius, arcEnt.StartAngle, arcEnt.SweepAngle },
                new double[] { 0, 0, 2*Math.PI }, new string[] { "r", "stt", "swt" });
        }

        private void ConvertCircleEntityToPsxml(XmlElement parent, Entity ent)
        {
            if (!(ent is CircleEntity circleEnt))
            {
                throw new InvalidOperationException("Entity must be a CircleEntity.");
            }
            // A temporary ArcEntity is built from the circle geometry and carries the circle's
            // layer, secondary layers, seam and dynamic entities. Circles therefore appear in the
            // output as "arc" tags with the same seam, notch and anchor children.
            var arc = new ArcEntity(circleEnt.Layer, circleEnt.SecondaryLayers, new Arc2d(circleEnt.Geometry),
                circleEnt.Seam, circleEnt.DynamicEntities, null);
            ConvertArcEntityToPsxml(parent, arc);
        }
        private void ConvertPointEntityToPsxml(XmlElement parent, Entity ent)
        {
            if (!(ent is PointEntity pointEnt))
            {
                throw new InvalidOperationException("Entity must be a PointEntity.");
            }
            var psxmlEnt = _domWriter.AddPsxmlTag(parent, "point");
            // The tool reference for the point's layer decides the hole flag; the attribute is
            // written before the "e" child.
            var toolRef = _domWriter.ExportLayers.ToolReferenceMap[pointEnt.Layer];
            // Drill and Cut tools both mark the point as a drill hole.
            var isHole = (toolRef.ProcessType == ProcessType.Drill ||
                          toolRef.ProcessType == ProcessType.Cut);
            _domWriter.AddBoolAttribute(psxmlEnt, "IsDrillHole", isHole);
            BuildDomEntTag(psxmlEnt, pointEnt);
            // The second vector is a polar-to-Cartesian offset built from Radius and Rotation in
            // radians, not an absolute position. For example, radius 2 at rotation 0 gives (2, 0).
            var x = (double)pointEnt.Radius * Math.Cos(pointEnt.Rotation);
            var y = (double)pointEnt.Radius * Math.Sin(pointEnt.Rotation);
            _vectWriter.AddArray(psxmlEnt, new Point2d[] { pointEnt.Center, new Point2d(x, y)});
            // The label is written as a one-element string array.
            _strWriter.AddArray(psxmlEnt, new string[] { pointEnt.Label });
        }

        private void ConvertBezierEntityToPsxml(XmlElement parent, Entity ent)
        {
            if (!(ent is BezierEntity bezierEnt))
            {
                throw new InvalidOperationException("Entity must be a BezierEntity.");
            }
            // Bezier and bezier group entities produce the same "bez" tag with their control
            // points, so the two cannot be told apart in the output.
            var psxmlEnt = _domWriter.AddPsxmlTag(parent, "bez");
            BuildDomEntTag(psxmlEnt, ent);
            _vectWriter.AddArray(psxmlEnt, bezierEnt.ControlPoints);
        }

        private void ConvertBezierGroupEntityToPsxml(XmlElement parent, Entity ent)
        {
            if (!(ent is BezierGroupEntity bezierEnt))
            {
                throw new InvalidOperationException("Entity must be a BezierGroupEntity.");
            }
            var psxmlEnt = _domWriter.AddPsxmlTag(parent, "bez");
            BuildDomEntTag(psxmlEnt, ent);
            _vectWriter.AddArray(psxmlEnt, bezierEnt.ControlPoints);
        }
        private void ConvertFontEntityToPsxml(XmlElement parent, Entity ent)
        {
            if (!(ent is FontEntity fontEnt))
            {
                throw new InvalidOperationException("Entity must be a FontEntity.");
            }
            var psxmlEnt = _domWriter.AddPsxmlTag(parent, "font");
            BuildDomEntTag(psxmlEnt, fontEnt);
            // face and style are paired with the defaults "Arial" and 0.
            _domWriter.AddAttribute(psxmlEnt, "face", fontEnt.Font.FontFamily.Name, "Arial");
            _domWriter.AddIntAttribute(psxmlEnt, "style", PsxmlFontStyle(fontEnt.Font.Style), 0);
            _strWriter.AddDataTagWithDefault(psxmlEnt, fontEnt.Text, "text");
            // The scalars are rotation, horizontal scale and font size in inches, at 72 points per
            // inch; a 36-point font gives 0.5. The vertical scale is not written.
            var scalars =  new double[]
            {
                fontEnt.Rotation,
                fontEnt.ScaleFactor.X,
                fontEnt.Font.SizeInPoints / 72f,
            };

            _scalarWriter.AddArray(psxmlEnt,scalars);
            // Each primitive is cast to ContinuousEntity, so a primitive of any other type throws
            // InvalidCastException. Primitives whose type has no table entry are skipped, and the
            // converted ones are nested under the "font" tag.
            foreach (ContinuousEntity item in fontEnt.AbsolutePrimitives)
            {
                if (_conversionDictionary.ContainsKey(item.GetType()))
                    _conversionDictionary[item.GetType()]
                        .Invoke(psxmlEnt, item);
            }
        }

        /// <summary>
        /// Exact Regular, Bold and Italic give 0, 1 and 2. Any style that contains both Bold and
        /// Italic gives 3, even with Underline added. Other mixes, such as Bold with Underline,
        /// fall through to 0.
        /// </summary>
        private int PsxmlFontStyle(FontStyle style)
        {
            if (style == FontStyle.Regular)
                return 0;
            if (style == FontStyle.Bold)
                return 1;
            if (style == FontStyle.Italic)
                return 2;
            if ((style & (FontStyle.Bold | FontStyle.Italic)) == (FontStyle.Bold | FontStyle.Italic))
                return 3;

            return 0;

        }

        private void ConvertTextEntityToPsxml(XmlElement parent, Entity ent)
        {
            if (!(ent is TextEntity textEnt))
            {
                throw new InvalidOperationException("Entity must be a TextEntity.");
            }
            var psxmlEnt = _domWriter.AddPsxmlTag(parent, "text");
            BuildDomEntTag(psxmlEnt, textEnt);
            // The stored position is the center moved back by half the height along the rotated up
            // direction. For example, height 2 at rotation 0 gives an offset of (0, 1), so a
            // center of (5, 5) is written as (5, 4).
            var offset = new Point2d(0,textEnt.Height/2).Rotate(textEnt.Rotation);
            var adjustedCenter = textEnt.Center - offset;
            // Data order is text, adjusted position, then h, t and c, paired with .25, 0 and 0.
            _strWriter.AddDataTag(psxmlEnt, textEnt.Text, "");
            _vectWriter.AddDataTag(psxmlEnt, adjustedCenter);
            
            _scalarWriter.AddDataTags(psxmlEnt,
                new double[]
                {
                  textEnt.Height, textEnt.Rotation, textEnt.Spacing
                },
                new double[] {.25, 0, 0}, new string[] {"h", "t","c"});
        }

        private void ConvertBarcodeEntityToPsxml(XmlElement parent, Entity ent)
        {
            if (!(ent is BarcodeEntity barcodeEnt))
            {
                throw new InvalidOperationException("Entity must be a BarcodeEntity.");
            }

            // A barcode is rebuilt as a plain TextEntity with spacing 0, so only its text,
            // position, rotation and height reach the output. It also gets the same half-height
            // position shift as text.
            var textEnt = new TextEntity(barcodeEnt.Layer, barcodeEnt.SecondaryLayers, barcodeEnt.Center,
                barcodeEnt.Rotation, barcodeEnt.Text, barcodeEnt.Height, 0);
            ConvertTextEntityToPsxml(parent, textEnt);
        }

        /// <summary>
        /// Adds the "e" child that every converter attaches. pt and layer are always written,
        /// closed and noPerim only for continuous entities, align=1 only when an alignment layer
        /// exists, and fiducial always.
        /// </summary>
        private void BuildDomEntTag(XmlElement parent, Entity ent)
        {
            var psxmlEnt = _domWriter.AddPsxmlTag(parent, "e");

            var continuousEnt = ent as ContinuousEntity;
            var isContinuousEnt = (continuousEnt != null);

            _domWriter.AddPlotTypeAttribute(psxmlEnt, "pt", ent.Layer);
            if (isContinuousEnt)
            {
                _domWriter.AddBoolAttribute(psxmlEnt, "closed", continuousEnt.IsClosed);
                _domWriter.AddBoolAttribute(psxmlEnt, "noPerim", continuousEnt.ExcludeFromPerimeter);
            }
                
            _domWriter.AddIntAttribute(psxmlEnt, "layer", _domWriter.ExportLayers.GetPsxmlPlotTypeIntFromLayer(ent.Layer));
            if (ent.HasAlignmentLayer())
            {
                _domWriter.AddIntAttribute(psxmlEnt, "align", 1);
            }

            
            CircleEntity ge;
            // Only the boolean result is used; the circle returned through ge is ignored.
            _domWriter.AddBoolAttribute(psxmlEnt, "fiducial", FiducialLayer.EntityIsFiducial(ent, out ge));

            // For continuous entities, the seam child comes before the notch and button children.
            if (isContinuousEnt)   {
                    if (continuousEnt.HasSeam)
                    {
                        BuildDomSeam(psxmlEnt, continuousEnt);
                    }
                    if (continuousEnt.DynamicEntities.Any())
                    {
                        BuildDomDynamicEntities(psxmlEnt, continuousEnt);
                    }
                  
            }
           
        }
      

        private void BuildDomDynamicEntities(XmlElement parent, ContinuousEntity ent)
        {
            // Notches are written before anchors, so every notch tag precedes every button tag,
            // whatever their order in DynamicEntities.
            BuildDomNotches(parent, ent);
            BuildDomAnchors(parent, ent);
        }
        private void BuildDomSeam(XmlElement parent, ContinuousEntity ent)
        {
            var seamSubElement = _domWriter.AddPsxmlTag(parent, "seam");
            // The start and end styles are written as their integer enum values.
            _domWriter.AddIntAttribute(seamSubElement, "ss_start", (int)ent.Seam.StartStyle);
            _domWriter.AddIntAttribute(seamSubElement, "ss_end", (int)ent.Seam.EndStyle);
            _domWriter.AddPlotTypeAttribute(seamSubElement, "pt", ent.Seam.Layer);
            var seamToolRef = _domWriter.ExportLayers.ToolReferenceMap[ent.Seam.Layer];
            //Cut2 determination
            if ((seamToolRef.ProcessType == ProcessType.Cut) && (seamToolRef.Index == 1))
            {
                _domWriter.AddIntAttribute(seamSubElement, "pt_cut2", 1);
            }
            // The seam width is paired with the default 0.25.
            _scalarWriter.AddDataTagWithDefault(seamSubElement, ent.Seam.Width, 0.25, "width");
        }

        private void BuildDomAnchors(XmlElement parent, ContinuousEntity ent)
        {
            foreach (Anchor item in ent.DynamicEntities.Where(dynamicEntity => dynamicEntity is Anchor))
            {
                // Each anchor becomes a "button" tag. Its pt attribute is written with an extra
                // true argument that the other pt attributes in this class do not pass.
                var anchorSubelement = _domWriter.AddPsxmlTag(parent, "button");

                _domWriter.AddAttribute(anchorSubelement, "count", item.Count.ToString());
                _domWriter.AddPlotTypeAttribute(anchorSubelement, "pt", item.Layer, true);
                _domWriter.AddAttribute(anchorSubelement, "style",
                    GetPsxmlAnchorEntityTypeValue(item.EntityType));
                // The four scalars always appear in this order: distance from start, distance from
                // end, length, radius.
                var scalars = new List<double>
                {
                    item.DistanceFromStart, item.DistanceFromEnd, item.Length, item.Radius
                };
                _scalarWriter.AddArray(anchorSubelement, scalars);
            }
        }
        /// <summary>
        /// Unknown anchor types fall back to "0", the same code as Point.
        /// </summary>
        private string GetPsxmlAnchorEntityTypeValue(AnchorEntityType entityType)
        {
            switch (entityType)
            {
                case AnchorEntityType.Point: return "0";
                case AnchorEntityType.Circle: return "1";
                case AnchorEntityType.Line: return "2";
                default: return "0";
            }
        }
        /// <summary>
        /// Adds notches within list of entities to DOM model
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="ent"></param>
        private void BuildDomNotches(XmlElement parent, ContinuousEntity ent)
        {
            foreach (Notch item in ent.DynamicEntities.Where(dynamicEntity => dynamicEntity is Notch).Select(dynamicEntity => (Notch)dynamicEntity))
            {
                var notchSubelement = _domWriter.AddPsxmlTag(parent, "notch");
                // The style is written as the lowercased first character of the enum member name.
                _domWriter.AddAttribute(notchSubelement, "style", item.Style.ToString().ToLower()[0].ToString(CultureInfo.InvariantCulture));
                _domWriter.AddPlotTypeAttribute(notchSubelement, "pt", item.Layer);
                // The distance is turned into an absolute length along the entity. On an arc
                // length of 40, Fractional 0.25 and Percentage 25 both give 10. Any other unit
                // keeps the raw value.
                double distance = item.Position.Distance;
                if (item.Position.DistanceUnits == DistanceUnits.Fractional)
                {
                    distance = ent.GetArcLength() * distance;
                }
                if (item.Position.DistanceUnits == DistanceUnits.Percentage)
                {
                    distance = distance * ent.GetArcLength() / 100.0;
                }
                // Start placement is left out of the output; only Middle (1) and End (2) write the
                // attribute.
                if (item.Position.Placement != Placement.Start)
                {
                    _domWriter.AddIntAttribute(notchSubelement, "placement", GetPsxmlNotchEnumValue(item.Position.Placement));
                }
                // percent is written only for Percentage units, even though the distance written
                // below has already been converted to a length.
                if (item.Position.DistanceUnits == DistanceUnits.Percentage)
                {
                    _domWriter.AddBoolAttribute(notchSubelement, "percent", true);
                }
                // The "internal" flag is written only when the side is not Internal, and then always
                // as false.
                if (item.Position.Side != Side.Internal)
                {
                    _domWriter.AddBoolAttribute(notchSubelement, "internal", false);
                }
                // The three scalars are written in a fixed order: distance, depth, width.
                _scalarWriter.AddDataTag(notchSubelement, distance);
                _scalarWriter.AddDataTag(notchSubelement, item.Depth);
                _scalarWriter.AddDataTag(notchSubelement, item.Width);
            }
        }

        /// <summary>
        /// Middle maps to 1 and End to 2. Start and any unknown value give 0.
        /// </summary>
        private int GetPsxmlNotchEnumValue(Placement placement)
        {
            switch (placement)
            {
                case Placement.Start:
                    return 0;
                case Placement.End:
                    return 2;
                case Placement.Middle:
                    return 1;
                default:
                    return 0;
            }
        }
    }
}
