/*
 * Turns the data lines of NTV entities into Quaneren entities. Each Convert method runs right
 * after its entity header line has been read and reads one or more following lines from the shared
 * reader. It splits them on single spaces and, when the field count matches, adds entities to the
 * collection; in the single-line converters a line with the wrong count is consumed and dropped.
 * The helpers parse points written as "(x,y)" and numbers in invariant culture, with zero on
 * failure. They also handle length-prefixed strings and point lists that may run over several
 * lines.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;

using static Quaneren.Core.Project;

namespace Quaneren.Conversion.Ntv {
    using Project = Quaneren.Core.Project;
    public static class NtvToEntityConversionFunctions {
        public static void ConvertArc(EntityHeader entityHeader, StreamReader reader, EntityCollection entities,
            NtvImportOptions options) {
            // Expects seven fields: field 1 is the centre, 2 the radius, 3 and 4 the two angles in
            // degrees and 5 the direction flag; fields 0 and 6 are not read.
            string arcString = reader.ReadLine().Trim();
            string[] arcData = arcString.Split(' ');
            if (arcData.Length == 7) {
                Point2d centerPoint = GetPoint(arcData[1]);
                double arcRadius = GetDouble(arcData[2]);
                double firstAngle = GetDouble(arcData[3]).ToRadians();
                double secondAngle = GetDouble(arcData[4]).ToRadians();
                bool positiveAngle = GetInt(arcData[5]) == 1;

                // Angles run in the opposite direction to NTV, so they are swapped for positive arcs
                double startAngle = firstAngle;
                double lastAngle = secondAngle;
                // With the flag set, the angles are swapped, start is lowered to zero or below and
                // last is lowered until it lies below start, giving a negative sweep. Example:
                // first 10°, second 90° gives start 90° moved to -270°, and last 10° moved to
                // -350°. The sweep is -80°, a clockwise arc from 90° to 10°.
                if (positiveAngle) {
                    startAngle = secondAngle;
                    lastAngle = firstAngle;

                    while (startAngle > 0) {
                        startAngle -= 2 * Math.PI;
                    }

                    while (lastAngle >= startAngle) {
                        lastAngle -= 2 * Math.PI;
                    }
                } else {
                    /* Fix the angle inside 0 to 360 bound*/
                    while (startAngle < 0) startAngle += 2 * Math.PI;

                    // Here the sweep comes out positive. Example: first 350°, second 10° keeps
                    // start at 350° and lifts last to 370°, giving a 20° counterclockwise sweep.
                    while (lastAngle <= startAngle) {
                        lastAngle += 2 * Math.PI;
                    }
                }

                double sweepAngle = lastAngle - startAngle;

                // The arc takes the header's layer but the default secondary layers, whatever the
                // header's alignment value.
                ArcEntity arc = new ArcEntity(entityHeader.Layer, Project.DefaultSecondaryLayers,
                    new Arc2d(centerPoint, arcRadius, startAngle, sweepAngle),
                    Seam.EmptySeam, new DynamicEntityCollection().AsReadOnly());

                entities.Add(arc);
            }
        }

        /// <summary>
        ///     Convert to Bezier Entity
        ///     The first point of each of the three points that make up a Bezier entity will be the correct anchor point
        ///     The second point which are stored as relative points, will have their correct point found by adding the relative
        ///     point to the anchor point
        /// </summary>
        /// <param name="entityHeader"></param>
        /// <param name="reader"></param>
        /// <param name="entities"></param>
        /// <param name="options"></param>
        /// <exception cref="InvalidDataException"> When the amount of Bezier data is not correct </exception>
        public static void ConvertBezier(EntityHeader entityHeader, StreamReader reader,
            EntityCollection entities, NtvImportOptions options) {
            // The first line holds the declared count and the start of the point list, which
            // GetPointList may continue on later lines.
            var bezierPoints = GetPointList(reader.ReadLine().Trim(), reader, true);
            const int numberOfBezierPoints = 6; // 6 points needed for a complete Bezier
            // Six entries are used per curve; any total that is not a multiple of six throws
            // InvalidDataException, which propagates out of the import.
            if (bezierPoints.Count % numberOfBezierPoints != 0) {
                throw new InvalidDataException("Incorrect number of Bezier points");
            }

            for (int i = 0; i < bezierPoints.Count; i += numberOfBezierPoints) {
                // In each group of six, entries 1 and 4 are absolute anchors and entries 2 and 3
                // are offsets added to them; entries 0 and 5 are not used. Example: entry 1 at
                // (0,0) with entry 2 at (1,1) gives a control point at (1,1). Bezier2d gets the
                // start anchor, its control, the other control, then the other anchor.
                Point2d anchor1 = bezierPoints[i + 1];
                Point2d anchor2 = anchor1 + bezierPoints[i + 2];
                Point2d anchor3 = bezierPoints[i + 4];
                Point2d anchor4 = anchor3 + bezierPoints[i + 3];
                BezierEntity bez = new BezierEntity(entityHeader.Layer, Project.DefaultSecondaryLayers,
                    new Bezier2d(anchor1, anchor2, anchor4, anchor3),
                    Seam.EmptySeam, new DynamicEntityCollection().AsReadOnly());
                entities.Add(bez);
            }
        }

        public static void ConvertCircle(EntityHeader entityHeader, StreamReader reader, EntityCollection entities,
            NtvImportOptions options) {
            string circleString = reader.ReadLine().Trim();
            string[] circleData = circleString.Split(' ');
            // Five fields: field 1 is the centre and field 2 the radius.
            if (circleData.Length == 5) {
                Point2d centerPoint = GetPoint(circleData[1]);
                double radius = GetDouble(circleData[2]);

                CircleEntity circle = new CircleEntity(entityHeader.Layer, Project.DefaultSecondaryLayers,
                    new Circle2d(centerPoint, radius),
                    Seam.EmptySeam, new DynamicEntityCollection().AsReadOnly());

                entities.Add(circle);
            }
        }

        public static void ConvertLine(EntityHeader entityHeader, StreamReader reader, EntityCollection entities,
            NtvImportOptions options) {
            string lineString = reader.ReadLine().Trim();
            string[] lineData = lineString.Split(' ');
            // Five fields: fields 1 and 2 are the end points. The line takes its secondary layers
            // from the header's alignment value.
            if (lineData.Length == 5) {
                Point2d startPoint = GetPoint(lineData[1]);
                Point2d endPoint = GetPoint(lineData[2]);

                LineEntity line = new LineEntity(entityHeader.Layer, GetAlignmentLayers(entityHeader), startPoint,
                    endPoint, Seam.EmptySeam, new DynamicEntityCollection().AsReadOnly());

                entities.Add(line);
            }
        }

        public static void ConvertPoint(EntityHeader entityHeader, StreamReader reader,
            EntityCollection entities, NtvImportOptions options) {
            string pointString = reader.ReadLine().Trim();
            string[] pointData = pointString.Split(' ');
            // An eight-field line has one extra field before the description, so every later index
            // shifts by one.
            int extra = pointData.Length == 8 ? 1 : 0;

            if (pointData.Length == 7 || pointData.Length == 8) {
                // The token ".." stands for an empty description.
                string description = pointData[1 + extra] == ".." ? "" : pointData[1 + extra];
                Point2d position = GetPoint(pointData[2 + extra]);
                double holediam = GetDouble(pointData[3 + extra]);
                double orientation = GetDouble(pointData[4 + extra]).ToRadians();
                // Points on the cut layer are moved to the drill layer. Orientation is converted
                // from degrees, and the hole diameter is wrapped as a NonnegativeDouble.
                PointEntity point = new PointEntity(
                    entityHeader.Layer == DefaultCutLayer ? DefaultDrillLayer : entityHeader.Layer,
                    DefaultSecondaryLayers,
                    position,
                    orientation,
                    new NonnegativeDouble(holediam),
                    description);

                entities.Add(point);
            }
        }

        public static void ConvertRectangle(EntityHeader entityHeader, StreamReader reader, EntityCollection entities,
            NtvImportOptions options) {
            string rectString = reader.ReadLine().Trim();
            string[] rectData = rectString.Split(' ');
            if (rectData.Length == 7) {
                Point2d firstPoint = GetPoint(rectData[1]);
                Point2d secondPoint = GetPoint(rectData[2]);
                // Width and height are the horizontal and vertical gaps between the two corners,
                // so corners (0,0) and (4,3) give width 4 and height 3. The first corner is kept
                // as the anchor.
                double width = firstPoint.DistanceTo(new Point2d(secondPoint.X, firstPoint.Y));
                double height = firstPoint.DistanceTo(new Point2d(firstPoint.X, secondPoint.Y));
                // A value of 1 in field 3 selects clockwise winding, and any other value
                // counterclockwise; field 4 is the rotation in degrees.
                bool clockwise = GetInt(rectData[3]) == 1;
                double rotation = GetDouble(rectData[4]).ToRadians();

                RectangleEntity rect = new RectangleEntity(entityHeader.Layer, Project.DefaultSecondaryLayers,
                    Seam.EmptySeam, new DynamicEntityCollection().AsReadOnly(), firstPoint,
                    new PositiveDouble(width), new PositiveDouble(height), rotation,
                    clockwise
                        ? CircularDirection.Clockwise
                        : CircularDirection.Counterclockwise);

                entities.Add(rect);
            }
        }

        public static void ConvertPolyline(EntityHeader entityHeader, StreamReader reader, EntityCollection entities,
            NtvImportOptions options) {

            // Near-duplicate points are removed before the length check, so a polyline whose
            // points all lie within 0.010 of its first point shrinks to one point and is not
            // added.
            var polyPoints = SpacePoints(GetPointList(reader.ReadLine().Trim(), reader));
            if (polyPoints.Count < 2) return;
            entities.Add(new PolyEntity(entityHeader.Layer, GetAlignmentLayers(entityHeader), polyPoints,
                Seam.EmptySeam, new DynamicEntityCollection().AsReadOnly()));
        }

        public static void ConvertSpline(EntityHeader entityHeader, StreamReader reader, EntityCollection entities,
            NtvImportOptions options) {
            var splinePoints = GetPointList(reader.ReadLine().Trim(), reader);
            // A spline needs at least three points, and its closed flag comes from the entity
            // header.
            if (splinePoints.Count < 3) return;
            SplineEntity spline = new SplineEntity(entityHeader.Layer, GetAlignmentLayers(entityHeader), splinePoints,
                entityHeader.IsClosed, Seam.EmptySeam, new DynamicEntityCollection().AsReadOnly());

            entities.Add(spline);
        }

        public static void ConvertText(EntityHeader entityHeader, StreamReader reader, EntityCollection entities,
            NtvImportOptions options) {
            // The text line carries a length-prefixed string followed by eight fields: position,
            // height, width and two angles in degrees, then three fields that are not read.
            bool found = ExtractString(reader.ReadLine(), out string textOut, out string reminder);
            if (found) {
                string[] textInfo = reminder.Split(' ');
                if (textInfo.Length == 8) {
                    Point2d startPoint = GetPoint(textInfo[0]);
                    // Text is anchored from center
                    double height = GetDouble(textInfo[1]);
                    // Example: a start point of (10,20) with height 4 gives an insertion point of
                    // (10,22).
                    var insertPoint = new Point2d(startPoint.X, startPoint.Y + height / 2.0);

                    double width = GetDouble(textInfo[2]);
                    double angle = GetDouble(textInfo[3]).ToRadians();
                    double secondAngle = GetDouble(textInfo[4]).ToRadians();

                    TextEntity text = new TextEntity(entityHeader.Layer, Project.DefaultSecondaryLayers, insertPoint,
                        angle, textOut, height, secondAngle);
                    entities.Add(text);
                }
            }
        }

        private static ReadOnlyCollection<Layer> GetAlignmentLayers(EntityHeader entityHeader) {
            // An alignment value of 0 or above 2 keeps the default secondary layers; any other
            // value becomes a single AlignmentLayer carrying that value.
            if (entityHeader.AlignHorizontally == 0 || entityHeader.AlignHorizontally > 2)
                return DefaultSecondaryLayers;

            return new List<Layer> {new AlignmentLayer(entityHeader.AlignHorizontally)}.AsReadOnly();
        }

        public static Point2d GetPoint(string pointString) {
            pointString = pointString.Trim();
            // Only text wrapped in parentheses is split on the comma. Anything else, or an
            // unparsable coordinate, yields Point2d.Zero.
            if (pointString.StartsWith("(") && pointString.EndsWith(")")) {
                pointString = pointString.Substring(1, pointString.Length - 2);
                string[] pointValues = pointString.Split(',');
                bool xvalid = double.TryParse(pointValues[0],
                    NumberStyles.Float, CultureInfo.InvariantCulture,
                    out double xCoord);
                bool yValid = double.TryParse(pointValues[1],
                    NumberStyles.Float, CultureInfo.InvariantCulture,
                    out double yCoord);

                if (xvalid && yValid) {
                    // Each coordinate whose magnitude exceeds 1e6 is set to 0 on its own, so
                    // (5,2e7) becomes (5,0).
                    if (Math.Abs(xCoord) > 1e6) xCoord = 0.0;
                    if (Math.Abs(yCoord) > 1e6) yCoord = 0.0;
                    return new Point2d(xCoord, yCoord);
                }
            }

            return Point2d.Zero;
        }

        /// <summary>
        /// Expects a tag, a character count, then exactly that many characters of text. Example:
        /// "1A 5 Hello (1,2) 3" gives tag length 2, count 5, extracted text "Hello" and remainder
        /// "(1,2) 3".
        /// </summary>
        public static bool ExtractString(string inputString, out string extractedString, out string remainingString) {
            inputString = inputString.Trim();
            extractedString = "";
            remainingString = "";
            if (!HasStringHeaderTag(inputString, out int headerTagLength)) {
                return false;
            }

            inputString = inputString.Substring(headerTagLength).Trim();
            int charCountIndex = inputString.IndexOf(" ", StringComparison.InvariantCulture);
            // No space, or a space right at the start, means there is no count field, so
            // extraction fails.
            if (charCountIndex <= 0) {
                return false;
            }

            string charCount = inputString.Substring(0, charCountIndex);
            inputString = inputString.Substring(charCountIndex + 1).Trim();

            bool validations =
                int.TryParse(charCount, NumberStyles.Integer, CultureInfo.InvariantCulture, out int count);
            if (!validations) {
                return false;
            }

            extractedString = inputString.Substring(0, count);
            // The count + 1 skips the single separator after the text; a count of 0 means empty
            // text, so nothing is skipped.
            remainingString = (count == 0 ? inputString : inputString.Substring(count + 1)).Trim();

            return true;
        }

        /// <summary>
        /// Any text that does not parse in invariant culture yields 0.0, so callers cannot tell a
        /// real zero from bad input.
        /// </summary>
        public static double GetDouble(string doubleString) {
            doubleString = doubleString.Trim();
            bool isDouble = double.TryParse(doubleString, NumberStyles.Float, CultureInfo.InvariantCulture,
                out double doubleValue);
            if (isDouble) {
                return doubleValue;
            }

            // Must never return infinity or NaN
            return 0.0;
        }

        /// <summary>
        /// Same rule as GetDouble: unparsable text gives 0.
        /// </summary>
        public static int GetInt(string intString) {
            intString = intString.Trim();
            bool isInt = int.TryParse(intString, NumberStyles.Integer, CultureInfo.InvariantCulture, out int intValue);
            if (isInt) {
                return intValue;
            }

            return 0;
        }

        private static bool HasStringHeaderTag(string input, out int length) {
            if (HasPatternOrEntityHeaderTag(input, out length)) {
                return true;
            }

            // Besides the pattern and entity tags, a leading "A" or "B" counts as a one-character
            // tag.
            if (input.StartsWith("A", StringComparison.InvariantCulture) ||
                input.StartsWith("B", StringComparison.InvariantCulture)) {
                length = 1;
                return true;
            }

            length = -1;
            return false;
        }

        public static bool HasPatternOrEntityHeaderTag(string input, out int length) {
            // The returned length lets callers cut the tag off with Substring; otherwise length is
            // -1.
            if (input.StartsWith("1A", StringComparison.InvariantCulture)) {
                length = 2;
                return true;
            }

            if (input.StartsWith("1 A", StringComparison.InvariantCulture)) {
                length = 3;
                return true;
            }

            length = -1;
            return false;
        }

        private static List<Point2d> SpacePoints(IReadOnlyList<Point2d> pointsList) {
            List<Point2d> spacedPoints = new List<Point2d>();
            if (pointsList.Any()) {
                spacedPoints.Add(pointsList[0]);
                Point2d lastAccepted = pointsList[0];
                // Each point is compared with the last point kept, not with its neighbour: (0,0),
                // (0.006,0), (0.012,0) keeps (0,0) and (0.012,0).
                for (int i = 1; i < pointsList.Count; i++) {
                    Point2d current = pointsList[i];
                    if (lastAccepted.DistanceTo(current) > 0.010) {
                        spacedPoints.Add(current);
                        lastAccepted = current;
                    }
                }
            }

            return spacedPoints;
        }

        public static List<Point2d> GetPointList(string pointsString, StreamReader reader, bool isBezier = false) {
            pointsString = pointsString.Trim();
            // Sometimes the numbers are not separated by a space so we have to force a space between those pairs of items
            while (true) {
                // Splits glued pairs, so "(1,2)(3,4)" becomes "(1,2) (3,4)" before splitting on
                // spaces.
                int i = pointsString.IndexOf(")(", StringComparison.InvariantCulture);
                if (i < 0) break;
                pointsString = pointsString.Insert(i + 1, " ");
            }

            string[] pointsData = pointsString.Split(' ');
            // Field 1 is the declared point count and points start at field 2. For Béziers the
            // count is tripled before it is compared.
            int pointCount = GetInt(pointsData[1]);
            if (isBezier) {
                pointCount *= 3;
            }

            var pointsStringList = new List<string>();

            void AddPoints(string ptString) {
                // Strips one parenthesis from a doubled opening or closing, so "((1,2)" and
                // "(3,4))" both become plain points. Tokens not wrapped in parentheses, such as
                // counts, are ignored.
                if (ptString.StartsWith("((")) {
                    pointsStringList.Add(ptString.Substring(1));
                } else if (ptString.EndsWith("))")) {
                    pointsStringList.Add(ptString.Substring(0, ptString.Length - 1));
                } else if (ptString.StartsWith("(") && ptString.EndsWith(")")) {
                    pointsStringList.Add(ptString);
                }
            }

            for (int i = 2; i < pointsData.Length; i++) {
                AddPoints(pointsData[i]);
            }

            // Keeps reading lines until one ends with "0 0", which may be the first line itself,
            // collecting the points found on each.
            while (!pointsString.EndsWith("0 0")) {
                pointsString = reader.ReadLine().Trim();
                pointsData = pointsString.Split(' ');
                foreach (var ptData in pointsData) {
                    AddPoints(ptData);
                }
            }

            // A mismatch only shows an error message; the points that were found are still
            // returned.
            if (pointsStringList.Count != pointCount) {
                UniformMessageBox.ShowError("Points found does not match the point count in GetPointList");
            }

            var pointsList = new List<Point2d>();

            foreach (string pString in pointsStringList) {
                pointsList.Add(GetPoint(pString));
            }

            return pointsList;
        }
    }
}
