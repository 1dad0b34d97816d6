/*
 * Converts PSXML drawing elements into project entities for an EntityCollection. Callers look up a
 * handler by an element's local name in ConversionDictionary. Each handler reads its points,
 * scalars and strings through readers that share one DomReader, and it requires an "e" options
 * child before it builds anything. Most handlers build the geometric entity first, then pass its
 * arc length to BuildPsxmlNotches so notch positions can be checked against it, attach any
 * resulting anchors and notches with With, and add the entity. Bad input is reported through
 * DomReader.LogError and that element is skipped rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Anchors;
using Quaneren.Core.Entities.Notches;
using Position = Quaneren.Core.Entities.Notches.Position;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;

namespace Quaneren.Conversion.Psxml
{
    using Project = Quaneren.Core.Project;
    public class PsxmlToProjectEntities
    {
        /// <summary>
        /// Shared by all three typed readers and used directly for attributes, namespace lookup and
        /// error logging, so every read and log goes through the same document context.
        /// </summary>
        private readonly DomReader _domReader;
        private readonly PsxmlStringReader _strReader;
        private readonly PsxmlVectorReader _vectReader;
        private readonly PsxmlScalarReader _scalarReader;

        /// <summary>
        /// Exposes the tag-to-handler map so callers can dispatch child elements by local name;
        /// BuildIndividualFontEntities uses the same map internally.
        /// </summary>
        public Dictionary<string, Action<XmlElement, EntityCollection, ImportLayers>> ConversionDictionary => _conversionDictionary;

        private readonly Dictionary<string, Action<XmlElement, EntityCollection, ImportLayers>> _conversionDictionary = new Dictionary<string, Action<XmlElement, EntityCollection, ImportLayers>>();

        /// <summary>
        /// The readers are created before InitConversionDictionary runs, because the handlers
        /// registered there use them.
        /// </summary>
        public PsxmlToProjectEntities(DomReader domReader)
        {
            _domReader = domReader;
            _strReader = new PsxmlStringReader(_domReader);
            _scalarReader = new PsxmlScalarReader(_domReader);
            _vectReader = new PsxmlVectorReader(_domReader);
            InitConversionDictionary();
        }

        /// <summary>
        /// Keys are PSXML element local names. Dictionary.Add throws on a duplicate key, so each
        /// tag can map to only one handler.
        /// </summary>
        private void InitConversionDictionary()
        {
            _conversionDictionary.Add("poly", ConvertPsxmlToPolyEntity);
            _conversionDictionary.Add("ellipse", ConvertPsxmlToEllipseEntity);
            _conversionDictionary.Add("line", ConvertPsxmlToLineEntity);
            _conversionDictionary.Add("arc", ConvertPsxmlToArcEntity);
            _conversionDictionary.Add("point", ConvertPsxmlToPointEntity);
            _conversionDictionary.Add("bez", ConvertPsxmlToBezierEntity);
            _conversionDictionary.Add("font", ConvertPsxmlToFontEntity);
            _conversionDictionary.Add("text", ConvertPsxmlToTextEntity);
            _conversionDictionary.Add("rect", ConvertPsxmlToRectEntity);
        }

        /// <summary>
        /// Builds a line, poly or spline from the element's point list, then attaches notches
        /// measured along the finished entity.
        /// </summary>
        private void ConvertPsxmlToPolyEntity(XmlElement ele, EntityCollection entities, ImportLayers importLayers)
        {
            var psxmlPoints = new List<Point2d>();

            _vectReader.GetChildren(ele, psxmlPoints);

            // Fewer than two raw points cannot form any segment.
            if (psxmlPoints.Count <= 1)
            {
                _domReader.LogError(ele, "<va/>", "not enough points for a poly line.");
                return;
            }

            // Drops near-duplicate points by comparing each point with the last point kept, not
            // with the previous raw point. Example: (0,0), (0.005,0), (1,0) gives 0.005 < 0.01 for
            // the middle point, so only (0,0) and (1,0) remain and a LineEntity is built.
            var points = new List<Point2d> { psxmlPoints[0] };
            for (var n = 1; n < psxmlPoints.Count; n++)
            {
                var distance = psxmlPoints[n].DistanceTo(points.Last());
                if (distance < 0.01) continue;
                points.Add(psxmlPoints[n]);
            }

            var eleOptions = ele["e"];

            if (eleOptions == null)
            {
                return;
            }

            var plotType = _domReader.GetPlotTypeAttribute(eleOptions, "pt", Project.DefaultPlotLayer);
            var closed = _domReader.GetBoolAttribute(eleOptions, "closed");
            // "curved" is read from the element itself, while "closed" and "align" are read from
            // the options child.
            var curved = _domReader.GetBoolAttribute(ele, "curved");
            var secondaryLayers = new List<Layer>();
            // The alignment layer is only added to open polylines.
            if (!closed && _domReader.GetBoolAttribute(eleOptions, "align"))
            {
                secondaryLayers.Add(AlignmentLayer.DefaultAlignmentLayer());
            }
            var seam = BuildPsxmlSeam(eleOptions);
            var excludeFromPerimeter = _domReader.GetExcludeFromPerimeter(eleOptions);

            ContinuousEntity entity;
            // A spline is built only from four or more distinct points. A curved element with
            // three points falls through to PolyEntity.
            if (curved && points.Count > 3)
            {
                entity = new SplineEntity(plotType, secondaryLayers.AsReadOnly(),
                    points, closed, seam, DynamicEntityCollection.EmptyCollection, null, excludeFromPerimeter: excludeFromPerimeter);
            }
            else
            {
                // Deduplication can reduce a valid raw list to a single point, so the count is
                // checked again here.
                if (points.Count <= 1)
                {
                    _domReader.LogError(ele, "<va/>", "not enough distinct points for a poly line.");
                    return;
                }

                if (points.Count == 2)
                {
                    entity = new LineEntity(plotType, secondaryLayers.AsReadOnly(),
                        points[0], points[1], seam, DynamicEntityCollection.EmptyCollection, null, excludeFromPerimeter: excludeFromPerimeter);
                }
                else
                {
                    entity = new PolyEntity(plotType, secondaryLayers.AsReadOnly(),
                        points, seam, DynamicEntityCollection.EmptyCollection, null, excludeFromPerimeter: excludeFromPerimeter);
                }
            }
            // Rejects the entity only when its ends coincide and its length is also tiny. A closed
            // loop whose start equals its end still passes because its arc length is large.
            if (entity.Start.IsWithinCircle(entity.End, 0.011) &&
                entity.GetArcLength() < 0.011)
            {
                _domReader.LogError(ele, "<va/>", "zero-length poly.");
                return;
            }

            // Notches are built after the entity so that their positions can be validated against
            // its real arc length.
            var dynamics = new DynamicEntityCollection(BuildPsxmlNotches(eleOptions,
                entity.GetArcLength(), importLayers));
            if (dynamics.Any())
            {
                entity = entity.With(dynamicEntities: dynamics.AsReadOnly());
            }

            entities.Add(entity);
        }

        /// <summary>
        /// Builds an ellipse from the first point as its center. Optional "a", "b" and "t" scalars
        /// give the two radii and the rotation, and default to 1, 1 and 0.
        /// </summary>
        private void ConvertPsxmlToEllipseEntity(XmlElement ele, EntityCollection entities, ImportLayers importLayers)
        {
            var psxmlPoints = new List<Point2d>();
            // At least one point is needed for the center; an ellipse with none is logged and skipped.
            _vectReader.GetChildren(ele, psxmlPoints);
            if (psxmlPoints.Count < 1)
            {
                _domReader.LogError(ele, "<va/>", "no center point for an ellipse.");
                return;
            }

            var attribs = new[] { 1.0, 1.0, 0.0 };
            var names = new[] { "a", "b", "t" };
            _scalarReader.GetNamedOrDefaultChildren(ele, ref attribs, names);

            // Negative radii are taken as their absolute value, so a = -2 gives an x radius of 2.
            var xAxisRadius = Math.Abs(attribs[0]);
            var yAxisRadius = Math.Abs(attribs[1]);
            var angle = attribs[2];

            // The "reverse" attribute picks the counterclockwise direction; without it the ellipse
            // runs clockwise.
            var reverse = _domReader.GetBoolAttribute(ele, "reverse");
            var eleOptions = ele["e"];
            if (eleOptions == null)
            {
                return;
            }
            var plotType = _domReader.GetPlotTypeAttribute(eleOptions, "pt", Project.DefaultPlotLayer);
            var seam = BuildPsxmlSeam(eleOptions);
            var excludeFromPerimeter = _domReader.GetExcludeFromPerimeter(eleOptions);
            var entity = new EllipseEntity(plotType, new List<Layer>().AsReadOnly(),
                new Ellipse2d(psxmlPoints[0], xAxisRadius, yAxisRadius, angle, reverse ? CircularDirection.Counterclockwise : CircularDirection.Clockwise), seam, excludeFromPerimeter: excludeFromPerimeter);
            var dynamics = new DynamicEntityCollection(BuildPsxmlNotches(
                eleOptions,
                entity.GetArcLength(),
                importLayers));
            if (dynamics.Any())
            {
                entity = entity.With(dynamicEntities: dynamics.AsReadOnly());
            }

            // Unlike the poly handler, the length check here runs after notches have been
            // attached. A too-short ellipse is still dropped as a whole.
            if (entity.GetArcLength() < 0.011)
            {
                _domReader.LogError(ele, "<va/>", "zero-length ellipse");
                return;
            }
            entities.Add(entity);
        }

        /// <summary>
        /// Builds a straight line from the first two points. Any further points are ignored.
        /// </summary>
        private void ConvertPsxmlToLineEntity(XmlElement ele, EntityCollection entities, ImportLayers importLayers)
        {
            var psxmlPoints = new List<Point2d>();
            _vectReader.GetChildren(ele, psxmlPoints);
            if (psxmlPoints.Count < 2)
            {
                _domReader.LogError(ele, "<va/>", "not enough points for a line.");
                return;
            }
            // Points closer than 0.01 are treated as a zero-length line and logged.
            if (psxmlPoints[0].DistanceTo(psxmlPoints[1]) < 0.01)
            {
                _domReader.LogError(ele, "<va/>", "zero-length line.");
                return;
            }

            var eleOptions = ele["e"];
            if (eleOptions == null)
            {
                return;
            }
            var plotType = _domReader.GetPlotTypeAttribute(eleOptions, "pt", Project.DefaultPlotLayer);
            var seam = BuildPsxmlSeam(eleOptions);
            var excludeFromPerimeter = _domReader.GetExcludeFromPerimeter(eleOptions);
            var secondaryLayers = new List<Layer>();
            // Unlike the poly handler, a line gets the alignment layer whenever "align" is set.
            if (_domReader.GetBoolAttribute(eleOptions, "align"))
            {
                secondaryLayers.Add(AlignmentLayer.DefaultAlignmentLayer());
            }
            var entity = new LineEntity(plotType, secondaryLayers.AsReadOnly(),
                psxmlPoints[0], psxmlPoints[1], seam, DynamicEntityCollection.EmptyCollection, null, excludeFromPerimeter: excludeFromPerimeter);

            var dynamics = new DynamicEntityCollection(BuildPsxmlNotches(eleOptions, entity.GetArcLength(),
                importLayers));
            if (dynamics.Any())
            {
                entity = entity.With(dynamicEntities: dynamics.AsReadOnly());
            }

            entities.Add(entity);
        }

        /// <summary>
        /// Builds a circle or an arc from a center point and the "r", "stt" and "swt" scalars.
        /// Radius and start angle default to 0, and the sweep defaults to Vals.Tau.
        /// </summary>
        private void ConvertPsxmlToArcEntity(XmlElement ele, EntityCollection entities, ImportLayers importLayers)
        {
            var psxmlPoints = new List<Point2d>();
            _vectReader.GetChildren(ele, psxmlPoints);
            if (psxmlPoints.Count < 1)
            {
                _domReader.LogError(ele, "<va/>", "no center point for an arc.");
                return;
            }

            var attribs = new[] { 0.0, 0.0, Vals.Tau };
            var names = new[] { "r", "stt", "swt" };
            _scalarReader.GetNamedOrDefaultChildren(ele, ref attribs, names);

            var radius = attribs[0];
            var startTheta = attribs[1];
            var sweepTheta = attribs[2];

            // A missing "r" leaves the default 0, so an arc element must name a radius of at least
            // 0.01 to be converted.
            if (radius < 0.01)
            {
                _domReader.LogError(ele, "<va/>", "arc with radius of zero.");
                return;
            }

            var eleOptions = ele["e"];
            if (eleOptions == null)
            {
                return;
            }
            var plotType = _domReader.GetPlotTypeAttribute(eleOptions, "pt", Project.DefaultPlotLayer);
            var seam = BuildPsxmlSeam(eleOptions);
            var excludeFromPerimeter = _domReader.GetExcludeFromPerimeter(eleOptions);
            ContinuousEntity entity;
            List<Layer> secondaryLayers = null;
            // Fiducial marking only takes effect on the circle branch below. Otherwise
            // secondaryLayers stays null, and the null-conditional passes null to CircleEntity.
            if (_domReader.GetBoolAttribute(eleOptions, "fiducial"))
            {
                secondaryLayers = new List<Layer>
                { FiducialLayer.Layer };
            }

            // A sweep within 0.001 of zero or of a full turn becomes a circle. Example: swt =
            // 6.2828 differs from Tau by about 0.0004, so a CircleEntity is built. With no "swt"
            // child the default Tau also gives a circle.
            var sweepThetaAbs = Math.Abs(sweepTheta);
            if (sweepThetaAbs < 0.001 || Math.Abs(sweepThetaAbs - Vals.Tau) < 0.001)
            {
                entity = new CircleEntity(plotType, secondaryLayers?.AsReadOnly(),
                    new Circle2d(new Arc2d(psxmlPoints[0], radius, startTheta, sweepTheta, false)), seam, excludeFromPerimeter: excludeFromPerimeter);
            }
            else
            {
                // Only circles can be fiducial (FiducialLayer.EntityCanBeFiducial), so a partial arc
                // gets no fiducial layer.
                entity = new ArcEntity(plotType, new List<Layer>().AsReadOnly(), new Arc2d(psxmlPoints[0], radius, startTheta, sweepTheta, false), seam, excludeFromPerimeter: excludeFromPerimeter);
            }
            var dynamics = new DynamicEntityCollection(BuildPsxmlNotches(eleOptions, entity.GetArcLength(),
                importLayers));
            if (dynamics.Any())
            {
                entity = entity.With(dynamicEntities: dynamics.AsReadOnly());
            }

            // The length check runs after notches are attached. A rejected arc is skipped together
            // with its notches.
            if (entity.GetArcLength() < 0.011)
            {
                _domReader.LogError(ele, "<va/>", "zero-length arc.");
                return;
            }

            entities.Add(entity);
        }

        /// <summary>
        /// Builds a point marker. The first vector is its position, and the first string child, if
        /// there is one, becomes the ID stored on the PointEntity.
        /// </summary>
        private void ConvertPsxmlToPointEntity(XmlElement ele, EntityCollection entities, ImportLayers importLayers)
        {
            var psxmlPoints = new List<Point2d>();
            _vectReader.GetChildren(ele, psxmlPoints);
            var townID = string.Empty;
            _strReader.GetFirstChild(ele, ref townID);

            if (psxmlPoints.Count < 1)
            {
                _domReader.LogError(ele, "<va/>", "not enough points for a point.");
                return;
            }

            var eleOptions = ele["e"];

            if (eleOptions == null)
            {
                return;
            }

            var plotType = _domReader.GetPlotTypeAttribute(eleOptions, "pt", Project.DefaultPlotLayer);
            // Points read onto a cut layer are moved to the default drill layer, and the result is
            // then passed through ValidateLayer for the PointEntity type.
            if (importLayers.IsCutLayer(plotType))
                plotType = Project.DefaultDrillLayer;
            plotType = importLayers.ValidateLayer(plotType, typeof(PointEntity));

            var referencePoint = psxmlPoints[0];
            var aabWidth = 0.25;
            var aabRotation = 0.0;
            // An optional second vector gives both the marker rotation, from its angle, and its
            // width, from Abs(). Example: (0, 0.5) gives a rotation of a quarter turn and a width
            // of 0.5. Without it the defaults are rotation 0 and width 0.25.
            if (psxmlPoints.Count >= 2)
            {
                var psxmlPoint = psxmlPoints[1];
                aabRotation = psxmlPoint.Angle.ConstrainAngle();
                aabWidth = psxmlPoint.Abs();
            }

            entities.Add(new PointEntity(plotType, new List<Layer>().AsReadOnly(), referencePoint, aabRotation,
                new NonnegativeDouble(aabWidth, 1e-05), townID));
        }

        /// <summary>
        /// Exactly four points give a single BezierEntity; any other count, including zero, is
        /// passed to BezierGroupEntity. Only the zero-length check below filters the result.
        /// </summary>
        private void ConvertPsxmlToBezierEntity(XmlElement ele, EntityCollection entities, ImportLayers importLayers)
        {
            var psxmlPoints = new List<Point2d>();
            _vectReader.GetChildren(ele, psxmlPoints);
            var eleOptions = ele["e"];

            if (eleOptions == null)
            {
                return;
            }

            var plotType = _domReader.GetPlotTypeAttribute(eleOptions, "pt", Project.DefaultPlotLayer);
            var seam = BuildPsxmlSeam(eleOptions);
            var excludeFromPerimeter = _domReader.GetExcludeFromPerimeter(eleOptions);
            ContinuousEntity entity;
            if (psxmlPoints.Count == 4)
            {
                entity = new BezierEntity(plotType, new List<Layer>().AsReadOnly(), psxmlPoints, seam, excludeFromPerimeter: excludeFromPerimeter);
            }
            else
            {
                entity = new BezierGroupEntity(plotType, new List<Layer>().AsReadOnly(), psxmlPoints, seam, excludeFromPerimeter: excludeFromPerimeter);
            }

            // Same degenerate-curve test as the poly handler: the ends coincide and the length is
            // below 0.011.
            if (entity.Start.IsWithinCircle(entity.End, 0.011) &&
                entity.GetArcLength() < 0.011)
            {
                _domReader.LogError(ele, "<va/>", "zero-length bezier.");
                return;
            }
            var dynamics = new DynamicEntityCollection(BuildPsxmlNotches(eleOptions,
                entity.GetArcLength(), importLayers));
            if (dynamics.Any())
            {
                entity = entity.With(dynamicEntities: dynamics.AsReadOnly());
            }
            entities.Add(entity);
        }

        /// <summary>
        /// Builds a FontEntity whose size comes from measuring the glyph geometry nested inside the
        /// element, not from a size attribute.
        /// </summary>
        private void ConvertPsxmlToFontEntity(XmlElement ele, EntityCollection entities, ImportLayers importLayers)
        {
            var psxmlString = "<Empty>";
            // A missing string or center point is logged, but conversion continues with the
            // defaults "<Empty>" and Point2d.Zero.
            if (!_strReader.GetFirstChild(ele, ref psxmlString))
            {
                _domReader.LogError(ele, "<sta />", "no string for font element.");
            }

            var psxmlPoint = Point2d.Zero;
            if (!_vectReader.GetFirstChild(ele, ref psxmlPoint))
            {
                _domReader.LogError(ele, "<va/>", "no center point for font element.");
            }

            var faceName = _domReader.GetAttribute(ele, "face", "Arial");
            // A style integer is mapped through GetFontStyle; 0 (regular) is used when the
            // attribute is absent.
            var fontStyle = _domReader.GetIntAttribute(ele, "style", 0);

            var eleOptions = ele["e"];
            if (eleOptions == null)
            {
                return;
            }

            var plotType = _domReader.GetPlotTypeAttribute(eleOptions, "pt", Project.DefaultPlotLayer);
            var psxmlScalars = new List<double>();
            _scalarReader.GetChildren(ele, psxmlScalars);
            // The first three scalars are read by position as rotation, line spacing and
            // post-scale. Fewer than three stops the conversion.
            if (psxmlScalars.Count < 3)
            {
                _domReader.LogError(ele, "<sa/>", "not enough scalars for the font element.");
                return;
            }

            var rotation = psxmlScalars[0];
            var lineSpacing = psxmlScalars[1];
            var postScale = psxmlScalars[2];

            // The nested glyph entities go into this scratch collection for measuring only and are
            // never added to the output. With no convertible children there is nothing to measure,
            // so no font entity is made.
            var entities1 = new EntityCollection();
            BuildIndividualFontEntities(ele, entities1, importLayers);
            if (!entities1.Any())
            {
                return;
            }

            // The glyphs are moved so their bounds center sits at the origin, then rotated back by
            // -rotation, so bounds2 measures the text unrotated. Its height, converted with
            // POINTS_PER_INCH, becomes the font size.
            var bounds = new RectangularBounds(entities1);
            var transform = new Transform2d();
            transform.Translate(-bounds.Center);
            transform.Rotate(-rotation);
            entities1.Transform(transform);
            var bounds2 = new RectangularBounds(entities1);

            //use the desired font size, adjusted to our reference size
            var font = new Font(faceName, (float)(bounds2.Height * Constants.POINTS_PER_INCH),
                GetFontStyle(fontStyle));

            // The entity is placed at the center of the original, rotated bounds, not at the
            // center point read above.
            var entity = new FontEntity(plotType, new List<Layer>().AsReadOnly(),
                bounds.Center, rotation, psxmlString, font,
                new Point2d(lineSpacing, 1), true, null);
            entities.Add(entity);
        }

        /// <summary>
        /// Runs the registered handlers on the element's direct children that are in the "p"
        /// namespace. Comments, text nodes and other namespaces are skipped, and tags without a
        /// handler are ignored without logging.
        /// </summary>
        private void BuildIndividualFontEntities(XmlElement elePat, EntityCollection entities, ImportLayers importLayers)
        {
            foreach (var eChildNode in elePat.ChildNodes)
            {
                if (!(eChildNode is XmlElement))
                {
                    continue;
                }

                var ele = (XmlElement)eChildNode;
                if (ele.NamespaceURI != _domReader.nsmgr.LookupNamespace("p"))
                {
                    continue;
                }

                // Nested font elements are skipped, so a font inside a font is never converted and
                // never recurses.
                if (ele.LocalName == "font")
                {
                    continue;
                }

                Action<XmlElement, EntityCollection, ImportLayers> convert;
                if (_conversionDictionary.TryGetValue(ele.LocalName, out convert))
                {
                    convert(ele, entities, importLayers);
                }
            }
        }

        /// <summary>
        /// Maps 0 to 3 to regular, bold, italic and bold plus italic. Any other value, including
        /// negative ones, falls back to regular.
        /// </summary>
        private static FontStyle GetFontStyle(int nStyle)
        {
            switch (nStyle)
            {
                case 0:
                    return FontStyle.Regular;

                case 1:
                    return FontStyle.Bold;

                case 2:
                    return FontStyle.Italic;

                case 3:
                    return FontStyle.Bold | FontStyle.Italic;

                default:
                    return FontStyle.Regular;
            }
        }

        /// <summary>
        /// Builds a text entity. It is public, unlike the other handlers. A missing point or string
        /// is logged, but conversion still goes ahead with Point2d.Zero or an empty string.
        /// </summary>
        public void ConvertPsxmlToTextEntity(XmlElement ele, EntityCollection entities, ImportLayers importLayers)
        {
            var psxmlString = "";

            var psxmlPoint = Point2d.Zero;
            if (!_vectReader.GetFirstChild(ele, ref psxmlPoint))
            {
                _domReader.LogError(ele, "<va/>", "no center point for text.");
            }

            if (!_strReader.GetFirstChild(ele, ref psxmlString))
            {
                _domReader.LogError(ele, "<sta/>", "no string for text.");
            }

            // Height, angle and alignment default to 0.25, 0 and 0 and are overridden by "h", "t"
            // and "c" scalars where present.
            var attribs = new[] { 0.25, 0.0, 0.0 };
            var names = new[] { "h", "t", "c" };
            _scalarReader.GetNamedOrDefaultChildren(ele, ref attribs, names);

            var height = attribs[0];
            var theta = attribs[1];
            var alignment = attribs[2];

            var eleOptions = ele["e"];

            if (eleOptions == null)
            {
                return;
            }

            //psxml centers text vertically on the baseline
            //Volume centers text on the horizontal center line
            psxmlPoint = new Point2d(0, height / 2).Rotate(theta) + psxmlPoint;

            // The layer is checked with ValidateLayer for the TextEntity type. Unlike the point
            // handler, cut layers are not remapped here.
            var plotType = _domReader.GetPlotTypeAttribute(eleOptions, "pt", Project.DefaultPlotLayer);
            plotType = importLayers.ValidateLayer(plotType, typeof(TextEntity));
            entities.Add(new TextEntity(plotType, new List<Layer>().AsReadOnly(), psxmlPoint, theta, psxmlString, height, alignment));
        }

        /// <summary>
        /// Turns a two-corner, optionally rotated rectangle into a closed five-point PolyEntity
        /// that repeats its first point.
        /// </summary>
        private void ConvertPsxmlToRectEntity(XmlElement ele, EntityCollection entities, ImportLayers importLayers)
        {
            var psxmlPoints = new List<Point2d>();
            _vectReader.GetChildren(ele, psxmlPoints);

            // Exactly two points are needed, and they are taken as opposite corners.
            if (psxmlPoints.Count != 2)
            {
                _domReader.LogError(ele, "<va/>", "incorrect number of points for a rect.");
                return;
            }

            double rot = 0;
            _scalarReader.GetNamedOrDefaultChild(ele, ref rot, "rot");

            var pt1 = psxmlPoints[0];
            var pt2 = psxmlPoints[1];

            // The corner-to-corner offset is rotated into the rectangle's own frame, split into
            // its width and height parts, and each part is rotated back. Example: pt1 (0,0), pt2
            // (2,1), rot 0 gives pt3 (2,0) and pt4 (0,1), so the ring is
            // (0,0),(2,0),(2,1),(0,1),(0,0).
            var rotatedOffset = (pt2 - pt1).Rotate(-rot);
            var pt3 = new Point2d(rotatedOffset.X, 0).Rotate(rot) + pt1;
            var pt4 = new Point2d(0, rotatedOffset.Y).Rotate(rot) + pt1;

            var polyPoints = new List<Point2d> { pt1, pt3, pt2, pt4, pt1 };
            var reverse = _domReader.GetBoolAttribute(ele, "reverse");
            var eleOptions = ele["e"];

            if (eleOptions == null)
            {
                return;
            }

            var plotType = _domReader.GetPlotTypeAttribute(eleOptions, "pt", Project.DefaultPlotLayer);
            var seam = BuildPsxmlSeam(eleOptions);
            var excludeFromPerimeter = _domReader.GetExcludeFromPerimeter(eleOptions);
            var entity = new PolyEntity(plotType, new List<Layer>().AsReadOnly(), polyPoints, seam, excludeFromPerimeter: excludeFromPerimeter);
            // Notches are attached before the reverse step, so their positions are computed along
            // the unreversed point order.
            var dynamics = new DynamicEntityCollection(
                BuildPsxmlNotches(eleOptions, entity.GetArcLength(), importLayers));
            if (dynamics.Any())
            {
                entity = entity.With(dynamicEntities: dynamics.AsReadOnly());
            }
            if (reverse)
                entity.Reverse();

            entities.Add(entity);
        }

        /// <summary>
        /// Reads the optional "seam" child of the options element. Without one, a clone of
        /// Seam.EmptySeam is returned, so each entity gets its own seam object.
        /// </summary>
        private Seam BuildPsxmlSeam(XmlElement eChildNode)
        {
            var eleSeam = eChildNode["seam"];
            if (eleSeam == null)
            {
                return Seam.EmptySeam.Clone();
            }

            // Both end styles default to Extend when their attributes are missing.
            var startSeamStyle = _domReader.GetSeamStyleAttribute(eleSeam, "ss_start", SeamStyle.Extend);
            var endSeamStyle = _domReader.GetSeamStyleAttribute(eleSeam, "ss_end", SeamStyle.Extend);
            Layer cutLayer;

            // A "pt_cut2" integer overrides "pt": any nonzero value selects the default Cut2 layer
            // and zero selects the default Cut layer. Only when pt_cut2 is absent is "pt" read,
            // with the Cut layer as its fallback.
            var cutType = _domReader.GetIntAttribute(eleSeam, "pt_cut2");
            if (cutType.HasValue)
            {
                cutLayer = cutType.Value != 0 ? Project.DefaultCut2Layer : Project.DefaultCutLayer;
            }
            else
            {
                cutLayer = _domReader.GetPlotTypeAttribute(eleSeam, "pt", Project.DefaultCutLayer);
            }

            // A missing "width" child leaves the default seam width of 0.25.
            var width = 0.25;
            _scalarReader.GetNamedOrDefaultChild(eleSeam, ref width, "width");

            return new Seam(cutLayer, width, startSeamStyle, endSeamStyle);
        }

        /// <summary>
        /// Collects anchors ("button") and notches from the children of the options element. The
        /// entity's arc length is used to range-check notch positions and to convert percentages.
        /// Tags that are not supported are logged and skipped, and "seam" is passed over because
        /// BuildPsxmlSeam reads it.
        /// </summary>
        private IEnumerable<DynamicEntity> BuildPsxmlNotches(XmlElement eChildNode, double entityArcLength, ImportLayers importLayers)
        {
            var dynamics = new List<DynamicEntity>();
            foreach (XmlElement child in eChildNode.ChildNodes)
            {
                // Matching is on the qualified Name, so a prefixed tag does not match these cases
                // and falls to the default branch.
                var localName = child.Name;
                switch (localName)
                {
                    case "button":
                        {
                            int count;
                            // A button needs a count above zero; otherwise only an error is logged
                            // and no anchor is made.
                            if ((count = _domReader.GetIntAttribute(child, "count", 0)) > 0)
                            {
                                var style = _domReader.GetAnchorEntityType(child, "style");
                                var ptAttribute = _domReader.GetAttribute(child, "pt", "0");
                                var layer = importLayers.GetAnchorLayerFromPsxmlString(ptAttribute, style);
                                double offset = 0;
                                double innerOrOver = 0;
                                double outerOrUnder = 0.5;
                                double reduction = 0.5;
                                var psxmlScalars = new List<double>();
                                var psxmlScalarNames = new List<string>();
                                _scalarReader.GetChildren(child, psxmlScalars, psxmlScalarNames);
                                // The scalars override the defaults only when there are exactly
                                // four, read by position as offset, inner, outer and reduction.
                                // Any other count keeps all of 0, 0, 0.5 and 0.5.
                                if (psxmlScalars.Count == 4)
                                {
                                    offset = psxmlScalars[0];
                                    innerOrOver = psxmlScalars[1];
                                    outerOrUnder = psxmlScalars[2];
                                    reduction = psxmlScalars[3];
                                }

                                var newAnchor = new Anchor(layer, style, count, new PositiveDouble(reduction), new PositiveDouble(outerOrUnder), new NonnegativeDouble(offset, 1e-05), new NonnegativeDouble(innerOrOver, 1e-05));
                                dynamics.Add(newAnchor);
                            }
                            else
                            {
                                _domReader.LogError(eChildNode, "<" + child.Name + "/>", "Anchor count is 0.");
                            }
                        }

                        break;

                    case "notch":
                        {
                            var layer = _domReader.GetNotchPlotTypeAttribute(child, "pt", Project.DefaultPlotLayer);
                            var style = _domReader.GetNotchStyleAttribute(child, "style", default(Style));
                            double distance = 0;
                            double depth = 0.125;
                            double width = 0.125;
                            var psxmlScalars = new List<double>();
                            var psxmlScalarNames = new List<string>();
                            _scalarReader.GetChildren(child, psxmlScalars, psxmlScalarNames);

                            // Each notch scalar is resolved the same way: a named child wins;
                            // otherwise an unnamed scalar at the expected position (0 for dist, 1
                            // for depth, 2 for width) is used; otherwise the default is kept.
                            var index = psxmlScalarNames.IndexOf("dist");
                            if (index != -1)
                            {
                                distance = psxmlScalars[index];
                            }
                            else if (psxmlScalars.Count > 0 && string.IsNullOrEmpty(psxmlScalarNames[0]))
                            {
                                distance = psxmlScalars[0];
                            }

                            index = psxmlScalarNames.IndexOf("depth");
                            if (index != -1)
                            {
                                depth = psxmlScalars[index];
                            }
                            else if (psxmlScalars.Count > 1 && string.IsNullOrEmpty(psxmlScalarNames[1]))
                            {
                                depth = psxmlScalars[1];
                            }

                            // A depth of zero or less is replaced with 0.1, because depth is
                            // wrapped in PositiveDouble below.
                            if (depth <= 0)
                            {
                                depth = 0.1;
                            }

                            index = psxmlScalarNames.IndexOf("width");
                            if (index != -1)
                            {
                                // Widths are clamped at zero. A Slit with no width given gets
                                // width 0 instead of the 0.125 default.
                                width = Math.Max(psxmlScalars[index], 0);
                            }
                            else if (psxmlScalars.Count > 2 && string.IsNullOrEmpty(psxmlScalarNames[2]))
                            {
                                width = Math.Max(psxmlScalars[2], 0);
                            }
                            else if (style == Style.Slit)
                            {
                                width = 0;
                            }

                            var isInternal = _domReader.GetBoolAttribute(child, "internal", true);
                            var placement = _domReader.GetNotchPlacementAttribute(child, "placement", Placement.Start);
                            // Positions measured from Start or End must lie within the entity
                            // length, with 0.01 of slack at each end. Middle positions are offsets
                            // from the midpoint. Example: for length 10, Start allows -0.01 to
                            // 10.01 and Middle allows |distance| up to 5.01. An out-of-range notch
                            // is logged and dropped.
                            if (((placement == Placement.Start || placement == Placement.End) &&
                                 (distance < -0.01 || distance > entityArcLength + 0.01)) ||
                                (placement == Placement.Middle && Math.Abs(distance) > entityArcLength / 2 + 0.01))
                            {
                                _domReader.LogError(eChildNode, "<" + child.Name + "/>", string.Format("Notch position beyond entity end: {0}.", distance));
                                break;
                            }

                            var percent = _domReader.GetBoolAttribute(child, "percent", false);
                            // With "percent" set, the distance is turned into a percentage of the
                            // arc length. Example: distance 2.5 on length 10 becomes 25.
                            var position = new Position(percent ? distance / entityArcLength * 100 : distance, placement,
                                percent ? DistanceUnits.Percentage : DistanceUnits.Native,
                                isInternal ? Side.Internal : Side.External, entityArcLength);
                            // Internal notches get Discrete execution and external ones get
                            // Inline, and the same flag picks the side recorded in the position.
                            var notch = new Notch(layer, style, new PositiveDouble(depth), new NonnegativeDouble(width, 1e-05), position,
                                isInternal ? ExecutionStyle.Discrete : ExecutionStyle.Inline);
                            dynamics.Add(notch);
                        }

                        break;

                    case "grInfo":
                        _domReader.LogError(eChildNode, "<" + child.Name + "/>", "Grading is not implemented.");
                        break;

                    case "grEnd":
                        _domReader.LogError(eChildNode, "<" + child.Name + "/>", "Grading is not implemented.");
                        break;

                    case "yarn":
                        _domReader.LogError(eChildNode, "<" + child.Name + "/>", "Yarns are not implemented.");
                        break;

                    case "seam":
                        break;

                    default:
                        {
                            _domReader.LogError(eChildNode, "<" + child.Name + "/>", "Unknown tag.");
                        }
                        break;
                }
            }

            return dynamics;
        }
    }
}
