/*
 * Turns drawing entities into Gerber-style command text for a cutter or plotter, one string per
 * entity. ConversionDictionary maps each entity type to a converter. Most converters flatten
 * curves into points and pass them to PlotPoints, which picks the tool from the entity's layer and
 * emits a move, a tool-down code and a run of draws. Text, barcodes and point symbols recurse
 * through the dictionary for their own primitives. The pen position and the tool that is down are
 * kept across calls, so a stroke that starts where the last one ended keeps the tool down.
 * StartTable must run before a table's entities to reset that state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;

namespace Quaneren.Conversion.Gbr
{
    internal class EntityToGbrConversionFunctions
    {
        #region Fields

        /// <summary>
        /// Flattening tolerance, in drawing units, passed to GetPoly for arcs, Beziers, Bezier
        /// groups, circles, ellipses and splines.
        /// </summary>
        private const double CurveExportTolerance = 0.004;
        // ReSharper disable once InconsistentNaming
        private const double MaxDistanceForNoPenLift = 0.005;
        /// <summary>
        /// Last position written, after the tool offset is subtracted. MoveTo and DrawTo set it,
        /// and StartTable resets it to the origin; MoveTo compares each new start against it to
        /// decide whether to lift.
        /// </summary>
        private Point2d _currentPosition;
        /// <summary>
        /// Null when nothing is down. DeviceDown only ever stores Cut, for the knife group, or
        /// Mark, for the pen group. DeviceUp clears it.
        /// </summary>
        private ProcessType? _toolCurrentlyDown;
        #endregion

        #region Constructors
        public EntityToGbrConversionFunctions()
        {
            // Lookups elsewhere use the entity's exact runtime type, so a subclass not listed here
            // has no converter, and the composite converters skip it silently.
            ConversionDictionary = new ReadOnlyDictionary<Type, Func<Entity, Point2d, double, ToolReferenceMap, GerberOptions, string>>(
                new Dictionary<Type, Func<Entity, Point2d, double, ToolReferenceMap, GerberOptions, string>>
            {
          {typeof (ArcEntity), ConvertFromArc},
          {typeof (BarcodeEntity),ConvertFromBarcode},
          {typeof (BezierEntity), ConvertFromBezier},
          {typeof (BezierGroupEntity),ConvertFromBezierGroup},
          {typeof (CircleEntity), ConvertFromCircle},
          {typeof (EllipseEntity), ConvertFromEllipse},
          {typeof (LineEntity), ConvertFromLine},
          {typeof (NotchPrimitive), ConvertFromNotchPrimitive},
          {typeof (PointEntity), ConvertFromPoint},
          {typeof (PolyEntity), ConvertFromPoly},
          {typeof (RectangleEntity), ConvertFromRectangle},
          {typeof (SplineEntity), ConvertFromSpline},
          {typeof (TextEntity), ConvertFromText},
            });
        }
        #endregion

        #region Properties
        /// <summary>
        /// Set once in the constructor and never changed, so callers can dispatch on it for the
        /// life of the instance.
        /// </summary>
        public ReadOnlyDictionary<Type, Func<Entity, Point2d, double, ToolReferenceMap, GerberOptions, string>> ConversionDictionary { get; }

        public string PatternProlog(int patternNumber) {
            // For pattern 3 this yields "N3*M26*".
            return $"N{patternNumber}{"*M26"}{"*"}";
        }

        public string StartTable(GerberOptions gerberOptions)
        {
            // With no tool stored, the first MoveTo of the table calls DeviceUp, which writes
            // nothing, so no lift code comes before the first stroke.
            _toolCurrentlyDown = null;
            _currentPosition = Point2d.Zero;
            // With InchThousandths this returns "H1*G70*M70*D2*M15*".
            return "H1*" + DataFormat(gerberOptions) + "M70*D2*M15*";
        }

        public string EndTable()
        {
            // Fixed trailer. It leaves the stored tool and position alone; the next StartTable
            // resets them.
            return "D2*M15*M70*M0*";
        }

        public string DataFormat(GerberOptions options)
        {
            // The unit code written here must match the scaling in CoordinateInGerberFormat, which
            // switches on the same LengthUnits value. Any other value throws.
            switch (options.LengthUnits)
            {
                case GerberLengthUnits.InchHundredths:
                    return "G91*";
                case GerberLengthUnits.InchThousandths:
                    return "G70*";
                case GerberLengthUnits.MillimeterTenths:
                    return "G71*";
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Punch and Reference emit nothing and leave the stored state as is. The knife is lowered
        /// with M14 and the pen with D1, the codes GerberImporter reads as cut and plot.
        /// </summary>
        private string DeviceDown(ProcessType tool)
        {
            var s = "";
            switch (tool)
            {
                case ProcessType.Cut:
                case ProcessType.Crease:
                case ProcessType.Notch:
                    if (_toolCurrentlyDown == ProcessType.Cut)
                        break;
                    // Crease and Notch share the knife state with Cut. As their tool differs from
                    // the stored Cut, MoveTo lifts before each of their strokes, so M14 is written
                    // again; only a Cut stroke that goes on where the last ended skips it.
                    _toolCurrentlyDown = ProcessType.Cut; 
                    s = GerberCommandStrings.CutterDown;
                    break;
                case ProcessType.Mark:
                case ProcessType.Inkjet:
                    // Inkjet is stored as Mark, so MoveTo lifts before each Inkjet stroke and D1 is
                    // written again; only a Mark stroke that goes on where the last ended skips it.
                    if(_toolCurrentlyDown == ProcessType.Mark)
                        break;
                    _toolCurrentlyDown = ProcessType.Mark;
                    s = GerberCommandStrings.PenDown;
                    break;
                case ProcessType.Punch:
                case ProcessType.Reference:
                    break;
                default:
                    // Any other value throws, Drill included. Drill reaches the device only
                    // through ConvertFromPoint, which moves but never calls this.
                    throw new ArgumentOutOfRangeException(nameof(tool), tool, null);
            }
            return s;
        }

        /// <summary>
        /// Writes the up code that matches the stored tool group, or nothing when no tool is down,
        /// then clears the state. A second call in a row therefore writes nothing.
        /// </summary>
        private string DeviceUp() {
            var s = "";
            switch (_toolCurrentlyDown)
            {
                case ProcessType.Cut:
                case ProcessType.Crease:
                    s = GerberCommandStrings.CutterUp;
                    break;                
                case ProcessType.Mark:
                case ProcessType.Inkjet:
                    s = GerberCommandStrings.PenUp;
                    break;
                case ProcessType.Punch:
                case ProcessType.Reference:
                case null:
                    break;
                default:
                    throw new ArgumentOutOfRangeException($"", _toolCurrentlyDown, null);
            }

            _toolCurrentlyDown = null;
            return s;
        }

        /// <summary>
        /// Coordinates are in inches and are scaled to the chosen unit. For example, 1.5 gives 150
        /// in hundredths, 1500 in thousandths and 381 in tenths of a millimetre, since 1.5 × 254 =
        /// 381. Math.Round rounds a midpoint to even, so 0.125 in hundredths becomes 12.5 and then
        /// 12.
        /// </summary>
        private int CoordinateInGerberFormat(double coordinate, GerberOptions options) {
            switch (options.LengthUnits) {
                case GerberLengthUnits.InchHundredths:
                    return (int) Math.Round(coordinate * 100.0);
                case GerberLengthUnits.InchThousandths:
                    return (int)Math.Round(coordinate * 1000.0);
                case GerberLengthUnits.MillimeterTenths:
                    return (int)Math.Round(coordinate * 254.0);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Positions the head for a new stroke but never lowers a tool; PlotPoints calls DeviceDown
        /// afterwards. The tool offset is subtracted first, so both the lift test and the written
        /// coordinates use the offset point. For example, point (1, 2) with zero offset in
        /// thousandths writes "X1000Y2000*".
        /// </summary>
        private string MoveTo(Point2d point, ProcessType tool, GerberOptions options) {
            var sb = new StringBuilder();
            var toolOffset = options.OffsetForTool(tool);
            var offsetPoint = (point - toolOffset);
            // The tool stays down only if the same tool is stored and the new start lies within
            // MaxDistanceForNoPenLift of the last position. Otherwise the stored tool is lifted
            // first.
            if (tool != _toolCurrentlyDown || !offsetPoint.IsWithinCircle(_currentPosition, MaxDistanceForNoPenLift))
                sb.Append(DeviceUp());
            var x = CoordinateInGerberFormat(offsetPoint.X, options);
            var y = CoordinateInGerberFormat(offsetPoint.Y, options);
            _currentPosition = offsetPoint;
            sb.Append($"X{x}Y{y}");
            // Punch, Drill and Reference coordinates are left without a terminator because the
            // caller appends the firing code to the same block.
            switch (tool)
            {
                case ProcessType.Punch:
                case ProcessType.Drill:
                    // macro does not need * at the end of the identifier
                    break;
                case ProcessType.Reference:
                    // registration mark macro does not need * at the end of the identifier
                    break;                
                default:
                    sb.Append("*");
                    break;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Has no lift or lower logic and assumes DeviceDown has already lowered the tool. It
        /// always ends the block with "*".
        /// </summary>
        private string DrawTo(Point2d point, ProcessType tool, GerberOptions options) {
            var toolOffset = options.OffsetForTool(tool);
            _currentPosition = (point - toolOffset);
            var x = CoordinateInGerberFormat(_currentPosition.X, options);
            var y = CoordinateInGerberFormat(_currentPosition.Y, options);
            return $"X{x}Y{y}*";
        }

        private string PlotPoints(IEnumerable<Point2d> enumerablePoints, Layer layer, Point2d offset,
            double rotation, ToolReferenceMap toolMap, GerberOptions options)
        {
            // The sequence is materialised once because it is read twice, by First and by Skip. An
            // empty sequence makes First throw.
            var point2Ds = enumerablePoints as IList<Point2d> ?? enumerablePoints.ToList();
            var transform = new Transform2d();
            transform.Rotate(rotation);
            transform.Translate(offset);
            ToolReference theTool;
            // A layer missing from the map falls back to Cut. ConvertFromPoint indexes the map
            // directly instead.
            var tool = toolMap.TryGetValue(layer, out theTool) ? theTool.ProcessType : ProcessType.Cut;
            var sb = new StringBuilder();
            // A single point gives only the move and the tool-down code. Two points, as for a
            // line, add one draw.
            sb.Append(MoveTo(transform.Transform(point2Ds.First()), tool, options));
            sb.Append(DeviceDown(tool));
            foreach (var p in point2Ds.Skip(1)) {
                sb.Append(DrawTo(transform.Transform(p), tool, options));
            }
            return sb.ToString();
        }

        #endregion

        #region Methods
        /// <summary>
        /// Each converter throws ArgumentException when handed an entity of the wrong runtime type.
        /// The curve converters all flatten at CurveExportTolerance and hand the points to
        /// PlotPoints.
        /// </summary>
        private string ConvertFromArc(Entity entity, Point2d offset, double rotation, ToolReferenceMap toolMap, GerberOptions options) {
            if (!(entity is ArcEntity arc)) {
                throw new ArgumentException("Entity must be a ArcEntity");
            }
            var polyArc = arc.GetPoly(new PositiveDouble(CurveExportTolerance));

            return PlotPoints(polyArc.Points, arc.Layer , offset, rotation, toolMap, options);
        }

        private string ConvertFromBarcode( Entity entity, Point2d offset, double rotation, ToolReferenceMap toolMap, GerberOptions options) {
            if (!(entity is BarcodeEntity barcodeEntity)) {
                throw new ArgumentException("Entity must be a BarcodeEntity");
            }
            // Places the barcode's glyph primitives: it rotates by the barcode's rotation and
            // moves to its centre, then shifts along x by half the height plus 0.0625. The
            // caller's offset and rotation are applied afterwards, inside the nested converter.
            var transform = new Transform2d();
            transform.Rotate(barcodeEntity.Rotation);
            transform.Translate(barcodeEntity.Center);
            transform.Translate(barcodeEntity.Height/2, 0);
            transform.Translate(0.0625,0);
            var textEntity = new StringBuilder();
            foreach (var continuousEntity in barcodeEntity.TextPrimitives) {
                // Each primitive is cloned and the transform is applied to the clone, not to the
                // barcode's stored primitive. A clone that is not a ContinuousEntity makes the
                // cast throw.
                var newEntity = (ContinuousEntity)continuousEntity.Clone();
                newEntity.Transform(transform);
                Func<Entity, Point2d, double, ToolReferenceMap, GerberOptions, string> converter;
                // A primitive whose type has no converter adds nothing to the output.
                if (ConversionDictionary.TryGetValue(newEntity.GetType(), out converter)) {
                    textEntity.Append(converter(newEntity, offset, rotation, toolMap, options));
                }                
            }
            
            return textEntity.ToString();
        }

        private string ConvertFromBezier(Entity entity, Point2d offset, double rotation, ToolReferenceMap toolMap, GerberOptions options) {
            if (!(entity is BezierEntity bzr)) {
                throw new ArgumentException("Entity must be a BezierEntity");
            }
            var polyBzr = bzr.GetPoly(new PositiveDouble(CurveExportTolerance));
            return PlotPoints(polyBzr.Points,bzr.Layer, offset, rotation, toolMap, options);
        }

        private string ConvertFromBezierGroup(Entity entity, Point2d offset, double rotation, ToolReferenceMap toolMap, GerberOptions options) {
            if (!(entity is BezierGroupEntity bgr)) {
                throw new ArgumentException("Entity must be a BezierGroupEntity");
            }
            // The whole group is flattened into one point list, so it is plotted as a single
            // stroke.
            var polyBzr = bgr.GetPoly(new PositiveDouble(CurveExportTolerance));
            return PlotPoints(polyBzr.Points, bgr.Layer, offset, rotation, toolMap, options);
        }

        private string ConvertFromCircle(Entity entity, Point2d offset, double rotation, ToolReferenceMap toolMap, GerberOptions options) {
            if (!(entity is CircleEntity cir)) {
                throw new ArgumentException("Entity must be a CircleEntity");
            }
            var polyCir = cir.GetPoly(new PositiveDouble(CurveExportTolerance));
            return PlotPoints(polyCir.Points, cir.Layer, offset, rotation, toolMap, options);
        }

        private string ConvertFromEllipse(Entity entity, Point2d offset, double rotation, ToolReferenceMap toolMap, GerberOptions options) {
            if (!(entity is EllipseEntity eli)) {
                throw new ArgumentException("Entity must be an EllipseEntity");
            }
            var polyEli = eli.GetPoly(new PositiveDouble(CurveExportTolerance));
            return PlotPoints(polyEli.Points, eli.Layer, offset, rotation, toolMap, options);
        }

        private string ConvertFromLine(Entity entity, Point2d offset, double rotation, ToolReferenceMap toolMap, GerberOptions options) {
            if (!(entity is LineEntity l)) {
                throw new ArgumentException("Entity must be a LineEntity");
            }
            // Gives a move to A, the tool-down code for the layer's tool, then a draw to B.
            return PlotPoints(new List<Point2d> { l.A, l.B }, l.Layer, offset, rotation, toolMap, options);
        }

        private string ConvertFromNotchPrimitive(Entity entity , Point2d offset, double rotation , ToolReferenceMap toolMap, GerberOptions options) {
            if (!(entity is LineEntity l)) {
                throw new ArgumentException("Entity must be a NotchPrimitive");
            }
            // Plotted like a line, as a two-point stroke from A to B, with the tool taken from the
            // layer.
            return PlotPoints(new List<Point2d> { l.A, l.B }, l.Layer, offset, rotation, toolMap, options);
        }

        private string ConvertFromPoint(Entity entity, Point2d offset, double rotation, ToolReferenceMap toolMap, GerberOptions options) {
            if (!(entity is PointEntity pnt)) {
                throw new ArgumentException("Entity must be a PointEntity");
            }
            var sb = new StringBuilder();
            // A point plots in one of three ways. On a punch or drill layer it moves there and
            // fires. On a reference layer it moves there and writes the registration code. On any
            // other layer it draws the point's symbol primitives.
            if (toolMap[entity.Layer].ProcessType == ProcessType.Punch || toolMap[entity.Layer].ProcessType == ProcessType.Drill) {
                var transform = new Transform2d();
                transform.Rotate(rotation);
                transform.Translate(offset);
                // A punch or drill only moves to the point and fires M43; the tool is never
                // lowered or tracked as down.
                sb.Append(MoveTo(transform.Transform(pnt.Center), toolMap[entity.Layer].ProcessType, options));
                sb.Append("M43*");
            }
            else if (toolMap[entity.Layer].ProcessType == ProcessType.Reference) {
                // special macro for the registration marks
                var transform = new Transform2d();
                transform.Rotate(rotation);
                transform.Translate(offset);
                sb.Append(MoveTo(transform.Transform(pnt.Center), toolMap[entity.Layer].ProcessType, options));
                 // Writes M44 when the format flag in the options is set and M43 otherwise.
                 sb.Append(options.IsAudacesFormat ? "M44*" : "M43*");
            }
            else {
                // The symbol is placed by the point's own rotation and centre, and each primitive
                // then goes through its converter with the caller's offset and rotation.
                var transform = new Transform2d();
                transform.Rotate(pnt.Rotation);
                transform.Translate(pnt.Center);
                foreach (var entityPrimitive in new EntityCollection(pnt.Primitives).GetTransformedEntities(transform)) {
                    if (ConversionDictionary.ContainsKey(entityPrimitive.GetType())) {
                        var convert = ConversionDictionary[entityPrimitive.GetType()];
                        sb.Append(convert(entityPrimitive, offset, rotation, toolMap, options));
                    }
                }
            }
            return sb.ToString();
        } 

        private string ConvertFromPoly(Entity entity, Point2d offset, double rotation, ToolReferenceMap toolMap, GerberOptions options) {
            if (!(entity is PolyEntity ply)) {
                throw new ArgumentException("Entity must be a PolyEntity");
            }
            // The stored points are plotted as they are, with no flattening.
            return PlotPoints(ply.Points, ply.Layer, offset, rotation, toolMap, options);
        }

        private string ConvertFromRectangle(Entity entity , Point2d offset, double rotation, ToolReferenceMap toolMap, GerberOptions options) {
            if (!(entity is RectangleEntity rct)) {
                throw new ArgumentException("Entity must be a RectangleEntity");
            }
            // Unlike the curve converters, this passes default(PositiveDouble) rather than
            // CurveExportTolerance to GetPoly.
            var polyRct = rct.GetPoly(default(PositiveDouble));
            return PlotPoints(polyRct.Points, rct.Layer, offset, rotation, toolMap, options);
        }

        private string ConvertFromSpline(Entity entity, Point2d offset, double rotation, ToolReferenceMap toolMap, GerberOptions options) {
            if (!(entity is SplineEntity spl)) {
                throw new ArgumentException("Entity must be a SplineEntity");
            }
            // Flattened at CurveExportTolerance like the other curves.
            var polySpl = spl.GetPoly(new PositiveDouble(CurveExportTolerance));
            return PlotPoints(polySpl.Points, spl.Layer, offset, rotation, toolMap, options);
        }

        private string ConvertFromText(Entity entity, Point2d offset, double rotation, ToolReferenceMap toolMap, GerberOptions options) {
            if (!(entity is TextEntity txt)) {
                throw new ArgumentException("Entity must be a TextEntity");
            }
            // Places the glyph primitives by the text's rotation and centre, without the extra
            // shift the barcode adds. The caller's offset and rotation come later, inside each
            // primitive's converter.
            var transform = new Transform2d();
            transform.Rotate(txt.Rotation);
            transform.Translate(txt.Center);

            var textEntity = new StringBuilder();
            // Primitives with no converter are skipped, and text with no primitives yields an
            // empty string.
            foreach (var entityPrimitive in new EntityCollection(txt.Primitives).GetTransformedEntities(transform)) {
                if (ConversionDictionary.ContainsKey(entityPrimitive.GetType())) {
                    var convert = ConversionDictionary[entityPrimitive.GetType()];
                    textEntity.Append(convert(entityPrimitive, offset, rotation, toolMap, options));
                }
            }
            return textEntity.ToString();
        }
        #endregion
              
    }
}
