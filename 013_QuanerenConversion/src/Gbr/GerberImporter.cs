/*
 * Turns a stream of Gerber-style plotter commands into Pattern objects. BuildPatterns pulls raw
 * commands from GerberCommandParser one at a time. BuildGerberCommand normalizes each command into
 * the shared _gerberCommand struct, and PerformGerberCommand then acts on it, changing tool state,
 * coordinate format, project name or the pattern being built. Moves made with a tool down add
 * points to _parseCurrentPoly, and FinishPoly moves that poly into _parsePattern. An N command or
 * the end of the table closes the pattern through FinishPattern, which converts it with
 * MakePattern and adds the result to _gerberPatterns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Position = Quaneren.Core.Entities.Notches.Position;
using Quaneren.Core.ExtendedProperties;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Slicer;
using Point = Quaneren.Core.Geometry.Point2d;

// ReSharper disable InconsistentNaming
#pragma warning disable 1591

namespace Quaneren.Conversion.Gbr
{
    using Project = Quaneren.Core.Project;
    internal class GerberImporter
    {
        /// <summary>
        /// Scale ParseCoordinate uses to turn integer coordinates into inches. G70, G71 and G91
        /// select it, and the constructor starts at Inches42.
        /// </summary>
        public enum GerberDataFormat
        {
            Inches42,
            Inches33,
            Millimeters51,
        }

        //-------------------------------------
        // class level data

        private List<Pattern> _gerberPatterns;

        private string _fileName;
        private string _projectName;

        private GerberDataFormat _dataFormat;

        /// <summary>
        /// The current command after normalization: a code letter, its number (-1 when none), any
        /// text payload, and an absolute point when X or Y was present. One instance is overwritten
        /// for every command.
        /// </summary>
        private struct GerberCommand
        {
            public char CommandCode;
            public int CommandValue;
            public string CommandString;

            public Point ParsedPoint;
            public bool ParsedPointIsValid;
        }

        private GerberCommand _gerberCommand;

        private ParsePoly _parseCurrentPoly;
        private ParsePattern _parsePattern;

        /// <summary>
        /// Set by M20 or M31 when they arrive without text, so that the next raw command is stored
        /// as that text instead of being parsed.
        /// </summary>
        private bool _nextCommandIsText;

        /// <summary>
        /// Last head position in inches, without any tool offset. Axes a command leaves out are
        /// taken from here.
        /// </summary>
        private Point _lastPoint;
        /// <summary>
        /// _toolIsDown decides whether DoMoveTo draws. _activeTool picks the layer and offset of
        /// what gets drawn.
        /// </summary>
        private bool _toolIsDown;
        private GerberTool _activeTool;

        /// <summary>
        /// Offsets added to head positions by tool or by layer, copied from GerberOptions at
        /// construction.
        /// </summary>
        private readonly Point _markOffset;
        private readonly Point _cutOffset;
        private readonly Point _drillOffset;

        private readonly ImportLayers _importLayers;

        //-------------------------------------
        // Constructor

        public GerberImporter(ImportLayers importLayers, GerberOptions options)
        {
            _importLayers = importLayers;

            _parsePattern = null;
            _parseCurrentPoly = null;

            _gerberPatterns = new List<Pattern>();
            _lastPoint = Point.Zero;
            _dataFormat = GerberDataFormat.Inches42;
            
            _markOffset = options.MarkOffset;
            _cutOffset = options.CutOffset;
            _drillOffset = options.DrillOffset;
        }

        //-------------------------------------
        // Public

        public List<Pattern> BuildPatterns(FileStream stream)
        {
            var parser = new GerberCommandParser(stream);
            _fileName = stream.Name;

            //------------------------------------
            // live loop

            string command;

            // The loop ends on an empty string from the parser, or early when PerformGerberCommand
            // returns false on M00.
            while ((command = parser.NextCommand()).Length > 0)
            {
                BuildGerberCommand(command);
                if (! PerformGerberCommand())
                {
                    break;
                }
            }

            // Also runs after M00 has already called it. On that second call there is no open poly
            // or pattern, so it only filters the list again.
            DoEndTable();

            return _gerberPatterns;
        }

        //-------------------------------------
        // private

        private void BuildGerberCommand(string command)
        {
            // In text mode the previous code, value and point are kept. PerformGerberCommand
            // therefore repeats the same M20 or M31 case, this time with the text.
            if (_nextCommandIsText)
            {
                _gerberCommand.CommandString = command;
                return;
            }

            // Reset first, so an unrecognized leading letter leaves code ' ' and
            // PerformGerberCommand does nothing with it.
            _gerberCommand.CommandCode = ' ';
            _gerberCommand.CommandString = string.Empty;
            _gerberCommand.CommandValue = -1;
            _gerberCommand.ParsedPointIsValid = false;

            // The read loop passes only non-empty strings, so command[0] exists.
            switch (command[0])
            {
                case 'D':
                case 'G':
                case 'M':
                case 'N':
                    // A number must follow the letter. Otherwise the code stays blank and the
                    // command is ignored.
                    if (command.Length > 1)
                    {
                        if (int.TryParse(command.Substring(1), out _gerberCommand.CommandValue))
                        {
                            _gerberCommand.CommandCode = command[0];
                        }
                    }
                    break;

                case 'X':
                case 'Y':

                    //---------------------
                    // find X coordinate, if any

                    var lastX = _lastPoint.X;
                    var lastY = _lastPoint.Y;

                    // Example in Inches42: for "X1234Y567", X starts at 0 and Y at 5. The X digits
                    // are "1234", giving 12.34, and the Y digits are "567", giving 5.67.
                    var indexOfX = command.IndexOf('X');
                    var indexOfY = command.IndexOf('Y');
                    var indexOfM = command.IndexOf('M');

                    int lengthOfX;

                    // The X digits end at Y if present, else at M, else at the end of the command.
                    if (indexOfX >= 0)
                    {
                        if (indexOfY > 0)
                        {
                            lengthOfX = indexOfY - indexOfX - 1;
                        }
                        else if (indexOfM > 0)
                        {
                            lengthOfX = indexOfM - indexOfX - 1;
                        }
                        else
                        {
                            lengthOfX = command.Length - indexOfX - 1;
                        }

                        // If the digits fail to parse, the previous X value is kept.
                        if (int.TryParse(command.Substring(indexOfX + 1, lengthOfX), out var X))
                        {
                            lastX = ParseCoordinate(X);
                        }
                    }

                    //---------------------
                    // find Y coordinate, if any

                    if (indexOfY >= 0)
                    {
                        int lengthOfY;

                        if (indexOfM > 0)
                        {
                            lengthOfY = indexOfM - indexOfY - 1;
                        }
                        else
                        {
                            lengthOfY = command.Length - indexOfY - 1;
                        }

                        if (int.TryParse(command.Substring(indexOfY + 1, lengthOfY), out var Y))
                        {
                            lastY = ParseCoordinate(Y);
                        }
                    }

                    //---------------------
                    // update command

                    _gerberCommand.ParsedPointIsValid = true;
                    _gerberCommand.ParsedPoint = new Point(lastX, lastY);

                    //---------------------
                    // re-define command 

                    _gerberCommand.CommandCode = 'X';
                    // A trailing M turns the move into that M command. PerformGerberCommand then
                    // moves first and runs the M code at the new position; for example,
                    // "X100Y200M43" in Inches42 places a drill point at (1.00, 2.00) plus the
                    // drill offset.
                    if (indexOfM > 0)
                    {
                        if (int.TryParse(command.Substring(indexOfM + 1), out int M))
                        {
                            _gerberCommand.CommandCode = 'M';
                            _gerberCommand.CommandValue = M;
                        }
                    }
                    break;

                //---------------------
                // handle defined codes directly

                case 'A':
                    _gerberCommand.CommandCode = 'M';
                    _gerberCommand.CommandValue = 15;
                    break;

                case 'B':
                    _gerberCommand.CommandCode = 'M';
                    _gerberCommand.CommandValue = 14;
                    break;

                case 'E':
                    _gerberCommand.CommandCode = 'M';
                    _gerberCommand.CommandValue = 68;
                    break;

                case 'L':
                    _gerberCommand.CommandCode = 'M';
                    _gerberCommand.CommandValue = 25;
                    break;

                case 'O':
                    _gerberCommand.CommandCode = 'M';
                    _gerberCommand.CommandValue = 26;
                    break;

                case 'Q':
                    _gerberCommand.CommandCode = 'D';
                    _gerberCommand.CommandValue = 4;
                    break;

                case 'R':
                    _gerberCommand.CommandCode = 'M';
                    _gerberCommand.CommandValue = 43;
                    break;
            }
        }

        private bool PerformGerberCommand()
        {
            if (_gerberCommand.CommandCode == 'M')
            {
                // An M command that carried coordinates moves before its code runs.
                if (_gerberCommand.ParsedPointIsValid)
                {
                    DoMoveTo(_gerberCommand.ParsedPoint);
                }

                switch (_gerberCommand.CommandValue)
                {
                    // Closes the open poly and pattern, then returns false to stop the read loop.
                    case 00:
                        DoEndTable();
                        return false;
                    
                    case 14:
                        DoKnifeDown();
                        break;
                    
                    case 15:
                        DoKnifeUp();
                        break;
                    
                    case 20:
                    {
                        // The first pass, with no text, only switches on text mode. The following
                        // command then arrives as text and becomes the project name that
                        // StartNewPattern uses.
                        if (string.IsNullOrEmpty(_gerberCommand.CommandString))
                        {
                            _nextCommandIsText = true;
                        }
                        else
                        {
                            _projectName = _gerberCommand.CommandString;
                            _nextCommandIsText = false;
                        }

                        break;
                    }
                    case 31:
                    {
                        // Works the same way as M20, but the text becomes a text entity through
                        // CreateText.
                        if (string.IsNullOrEmpty(_gerberCommand.CommandString))
                        {
                            _nextCommandIsText = true;
                        }
                        else
                        {
                            CreateText();
                            _nextCommandIsText = false;
                        }

                        break;
                    }
                    case 43:
                        // Drill and punch points are placed at the head position plus the drill
                        // offset.
                        CreateDrillPoint(PointForLayer(_lastPoint, Project.DefaultDrillLayer), Project.DefaultDrillLayer);
                        break;

                    case 44:
                        CreateDrillPoint(PointForLayer(_lastPoint, Project.DefaultPunchLayer), Project.DefaultPunchLayer);
                        break;
                }
            }
            else if (_gerberCommand.CommandCode == 'G')
            {
                // A format change affects only coordinates parsed after it. _lastPoint has already
                // been converted and is left as it is.
                if (_gerberCommand.CommandValue == 70)
                {
                    _dataFormat = GerberDataFormat.Inches33;
                }
                else if (_gerberCommand.CommandValue == 71)
                {
                    _dataFormat = GerberDataFormat.Millimeters51;
                }
                else if (_gerberCommand.CommandValue == 91)
                {
                    _dataFormat = GerberDataFormat.Inches42;
                }
            }
            else if (_gerberCommand.CommandCode == 'D')
            {
                if (_gerberCommand.CommandValue == 1)
                {
                    DoPenDown();
                }
                else if (_gerberCommand.CommandValue == 2)
                {
                    DoPenUp();
                }
                else if (_gerberCommand.CommandValue == 4)
                {
                    DoLightOn();
                }
            }
            else if (_gerberCommand.CommandCode == 'N')
            {
                // Closes any open pattern and starts a new one named after the N number.
                StartNewPattern(_gerberCommand.CommandValue);
            }
            else if (_gerberCommand.ParsedPointIsValid)
            {
                // A bare X/Y command is a move. Whether it draws depends on the tool state.
                DoMoveTo(_gerberCommand.ParsedPoint);
            }

            return true;
        }

        /// <exception cref="ArgumentOutOfRangeException">An exception in case of an error</exception>
        private double ParseCoordinate(int coord)
        {
            // Worked values: Inches42 reads 1234 as 12.34 and Inches33 as 1.234. Millimeters51
            // reads it as 123.4 mm, then divides by 25.4 to get about 4.858 inches.
            switch (_dataFormat)
            {
                case GerberDataFormat.Inches42:
                    return (double) coord / 100;

                case GerberDataFormat.Inches33:
                    return (double) coord / 1000;

                case GerberDataFormat.Millimeters51:
                    return (double) coord / 10 / 25.4;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Picks the offset by layer. Cut, second cut and notch layers use the cut offset, plot
        /// uses the mark offset, drill and punch use the drill offset, and any other layer gets
        /// none.
        /// </summary>
        private Point PointForLayer(Point headPosition, Layer toolLayer)
        {
            Point sensorOffset = Point.Zero;

            if (toolLayer == Project.DefaultCutLayer ||
                toolLayer == Project.DefaultCut2Layer ||
                toolLayer == Project.DefaultNotchLayer)
            {
                sensorOffset = _cutOffset;
            }

            if (toolLayer == Project.DefaultPlotLayer)
            {
                sensorOffset = _markOffset;
            }

            if (toolLayer == Project.DefaultDrillLayer || toolLayer == Project.DefaultPunchLayer)
            {
                sensorOffset = _drillOffset;
            }

            return headPosition + sensorOffset;
        }

        /// <summary>
        /// Tool-based counterpart used for drawn polys. The light tool gets no offset.
        /// </summary>
        private Point PointForTool(Point headPosition, GerberTool tool)
        {
            switch (tool)
            {
                case GerberTool.Pen:
                    return headPosition + _markOffset;

                case GerberTool.Knife:
                    return headPosition + _cutOffset;

                default:
                    return headPosition;
            }
        }

        private void CreateText()
        {
            if (!string.IsNullOrEmpty(_gerberCommand.CommandString))
            {
                // Text goes at the command's own point if it had one, otherwise at the last head
                // position.
                var position = _gerberCommand.ParsedPointIsValid ? _gerberCommand.ParsedPoint : _lastPoint;

                // A pattern is created if none is open, so text that comes before any N still
                // belongs to a pattern.
                if (_parsePattern == null)
                {
                    _parsePattern = new ParsePattern();
                }

                _parsePattern.Texts.Add(new ParseText(position, _gerberCommand.CommandString));
            }
        }

        private void DoKnifeDown()
        {
            _toolIsDown = true;
            _activeTool = GerberTool.Knife;
        }

        /// <summary>
        /// Lifting the knife or pen only clears _toolIsDown. The tool kind stays set until the next
        /// down command.
        /// </summary>
        private void DoKnifeUp()
        {
            _toolIsDown = false;
        }

        private void DoPenDown()
        {
            _toolIsDown = true;
            _activeTool = GerberTool.Pen;
        }

        private void DoPenUp()
        {
            _toolIsDown = false;
        }

        /// <summary>
        /// Light counts as a down tool, so its moves draw on the reference layer.
        /// </summary>
        private void DoLightOn()
        {
            _toolIsDown = true;
            _activeTool = GerberTool.Light;
        }

        private void DoEndTable()
        {
            FinishPoly();
            FinishPattern();

            // Drops patterns whose entity collection is empty, such as an N followed by nothing
            // drawn.
            _gerberPatterns = _gerberPatterns.FindAll(
                p => p.Entities.Any()
            );
        }

        private void DoMoveTo(Point destinationPoint)
        {
            //-----------------------------
            // ignore small moves

            if (_parseCurrentPoly != null && destinationPoint.DistanceTo(_lastPoint) < 0.01)
            {
                return;
            }

            // With no open pattern, a move only updates the head position and draws nothing.
            if (_parsePattern != null)
            {
                if (_toolIsDown)
                {
                    if (_parseCurrentPoly == null)
                    {
                        _parseCurrentPoly = new ParsePoly();
                    }

                    //---------------------------------------------
                    // start poly?

                    if (_parseCurrentPoly.Count == 0)
                    {
                        _parseCurrentPoly.Points.Add(PointForTool(_lastPoint, _activeTool));
                        _parseCurrentPoly.Layer = LayerForTool(_activeTool);
                    }

                    //--------------------------------------------
                    // new layer?

                    if (! _parseCurrentPoly.Layer.Equals(LayerForTool(_activeTool)))
                    {
                        FinishPoly();

                        _parseCurrentPoly = new ParsePoly();
                        _parseCurrentPoly.Points.Add(PointForTool(_lastPoint, _activeTool));
                        _parseCurrentPoly.Layer = LayerForTool(_activeTool);
                    }

                    _parseCurrentPoly.Points.Add(PointForTool(destinationPoint, _activeTool));
                }
                else
                {
                    //-------------------------------
                    // end poly, if any, then don't start another till the pen is down

                    FinishPoly();
                }
            }

            // Runs for every move that is not dropped, whether or not anything was drawn.
            _lastPoint = destinationPoint;
        }

        /// <exception cref="ArgumentOutOfRangeException">An exception in case of an error</exception>
        private Layer LayerForTool(GerberTool activeTool)
        {
            // Pen draws on the plot layer, knife on the cut layer and light on the reference
            // layer.
            switch (activeTool)
            {
                case GerberTool.Pen:
                    return Project.DefaultPlotLayer;

                case GerberTool.Knife:
                    return Project.DefaultCutLayer;

                case GerberTool.Light:
                    return Project.DefaultReferenceLayer;

                default:
                    throw new ArgumentOutOfRangeException(nameof(activeTool), activeTool, null);
            }
        }

        private void FinishPoly()
        {
            if (_parseCurrentPoly == null)
            {
                return;
            }

            // Polys with fewer than two points are discarded, so a tool-down with no real move
            // leaves nothing behind.
            if (_parseCurrentPoly.Count < 2)
            {
                _parseCurrentPoly = null;
                return;
            }

            // Polys are normally built only inside an open pattern, but one is created here if
            // needed.
            if (_parsePattern == null)
            {
                _parsePattern = new ParsePattern();
            }


            _parsePattern.Polys.Add(_parseCurrentPoly);
            _parseCurrentPoly = null;
        }

        private void CreateDrillPoint(Point point, Layer plotType)
        {
            if (_parsePattern == null)
            {
                _parsePattern = new ParsePattern();
            }

            var parsePoint = new ParsePoint
            {
                PPoint = point,
                PLayer = plotType
            };

            _parsePattern.Points.Add(parsePoint);
        }

        private void StartNewPattern(int num)
        {
            if (_parsePattern != null)
            {
                FinishPoly();
                FinishPattern();
            }

            _parsePattern = new ParsePattern();

            if (string.IsNullOrWhiteSpace(_projectName))
            {
                _projectName = Path.GetFileNameWithoutExtension(_fileName);
            }

            _parsePattern.PatternName = $"{_projectName}-{num}";
        }

        //-------------------------
        // slits come across as a 3 point poly, they should be notches

        private void ModifySlitNotch()
        {
            // Checks the first three and the last three points for a short leg at a
            // near-right-angle corner. Such a leg is removed and recorded as a slit notch at that
            // end of the poly.
            if (_parseCurrentPoly.Count >= 3)
            {
                // The end leg (length1) must be between 0.2 and 0.3 long to count as a slit.
                const double Epsilon_Length = 0.2;
                const double Epsilon_Gap = 0.3;

                {
                    var lastPoint = _parseCurrentPoly.Points[0];
                    var middlePoint = _parseCurrentPoly.Points[1];
                    var firstPoint = _parseCurrentPoly.Points[2];

                    var line = new Line2d(firstPoint, middlePoint);

                    var v1 = firstPoint - middlePoint;
                    var v2 = lastPoint - middlePoint;

                    // A zero-length leg makes the angle NaN, which fails every comparison below,
                    // so no notch is made.
                    var angle = CallabexMath.ToDegrees(
                        System.Math.Acos(
                            v1.Dot(v2) / (v2.DistanceTo(Point.Zero) * v1.DistanceTo(Point.Zero))));

                    var length1 = middlePoint.DistanceTo(lastPoint);
                    var length2 = middlePoint.DistanceTo(firstPoint);
                    var gap = System.Math.Abs(length1 - length2);

                    // Example: points (0,0.25), (0,0), (1,0). v1 is (1,0) and v2 is (0,0.25),
                    // giving an angle of 90. length1 is 0.25 and length2 is 1, so the gap is 0.75;
                    // the first point is removed and a slit of depth 0.25 is added at Start.
                    if (length1 <= Epsilon_Gap && length1 >= Epsilon_Length && angle >= 80 && angle <= 100 && gap > 0.1)
                    {
                        // remove initial 3 point must have been slit.

                        _parseCurrentPoly.Points.RemoveAt(0);

                        var notchData = new NotchData
                        {
                            Type = Style.Slit,
                            Width = new NonnegativeDouble(0, 0.00001),
                            Depth = new PositiveDouble(length1),
                            NotchPlacement = new Position(0, Placement.Start, DistanceUnits.Native, Side.Internal, -1)
                        };

                        _parseCurrentPoly.Notches.Add(notchData);
                    }
                }


                {
                    // Same test mirrored on the tail. It uses the point count left after any
                    // removal in the block above.
                    var index = _parseCurrentPoly.Count - 1;
                    var lastPoint = _parseCurrentPoly.Points[index];
                    var middlePoint = _parseCurrentPoly.Points[index - 1];
                    var firstPoint = _parseCurrentPoly.Points[index - 2];

                    var line = new Line2d(firstPoint, middlePoint);

                    var v1 = firstPoint - middlePoint;
                    var v2 = lastPoint - middlePoint;

                    var angle = CallabexMath.ToDegrees(
                        System.Math.Acos(
                            v1.Dot(v2) / (v2.DistanceTo(Point.Zero) * v1.DistanceTo(Point.Zero))));

                    var length1 = middlePoint.DistanceTo(lastPoint);
                    var length2 = middlePoint.DistanceTo(firstPoint);
                    var gap = System.Math.Abs(length1 - length2);

                    if (length1 <= Epsilon_Gap && length1 >= Epsilon_Length && angle >= 80 && angle <= 100 && gap > 0.1)
                    {
                        // remove final 3 point must have been slit.

                        _parseCurrentPoly.Points.RemoveAt(index);

                        var notchData = new NotchData
                        {
                            Type = Style.Slit,
                            Width = new NonnegativeDouble(0, 0.00001),
                            Depth = new PositiveDouble(length1),
                            NotchPlacement = new Position(0, Placement.End, DistanceUnits.Native, Side.Internal, -1)
                        };

                        _parseCurrentPoly.Notches.Add(notchData);
                    }
                }
            }
        }

        private void FinishPattern()
        {
            if (_parsePattern != null)
            {
                // Converts the finished pattern and clears it, so a repeated call adds nothing.
                _gerberPatterns.Add(MakePattern(_parsePattern));
                _parsePattern = null;
            }
        }

        private static Pattern MakePattern(ParsePattern parsePattern)
        {
            // Entities are added in a fixed order: polys, then drill/punch points, then texts.
            EntityCollection collection = new EntityCollection();

            foreach (var poly in parsePattern.Polys)
            {
                collection.Add(MakePolyEntity(poly));
            }

            foreach (var point in parsePattern.Points)
            {
                collection.Add(MakePointEntity(point));
            }

            foreach (var text in parsePattern.Texts)
            {
                collection.Add(MakeTextEntity(text));
            }

            return BuildPattern(collection, parsePattern).WithCounterClockwisePerimeter();
        }

        private static Pattern BuildPattern(EntityCollection collection, ParsePattern parsePattern)
        {
            // Shifts all entities so their bounding-box center sits at the origin, and keeps the
            // old center as the pattern location. For example, a center of (10,5) moves entities
            // by (-10,-5) and sets location (10,5).
            var entRectBounds = collection.GetBounds();

            var transform = new Transform2d();
            transform.Translate(-entRectBounds.Center);

            collection.Transform(transform);

            var material = new Pattern(collection).With(

                perimeterType: PerimeterType.Derived,

                location: entRectBounds.Center,
                name: parsePattern.PatternName
            );

            return material;
        }

        private static Quaneren.Core.Entities.Entity MakeTextEntity(ParseText parseText)
        {
            var rotationAngle = 0.0;

            // ParseText holds two points. When they differ, the rotation is the angle of the
            // vector from Origin to Angle; otherwise it stays 0.
            if (parseText.Origin != parseText.Angle)
            {
                rotationAngle = (parseText.Angle - parseText.Origin).Angle;
            }

            // A temporary entity at the origin is built only to measure the text's width and
            // height.
            var temp = new TextEntity(Quaneren.Core.Layer.DefaultLayer, new List<Quaneren.Core.Layer>().AsReadOnly(), Point.Zero, 0, parseText.Text, 1, 0, -1, null);
            var tempBounds = temp.GetBounds();


            // The center is moved by half the measured width and height from Origin. Every other
            // argument is passed as default.
            var entity = temp.With
            (
                default(Quaneren.Core.Layer),
                default,
                center: (parseText.Origin + new Point(tempBounds.Width / 2, tempBounds.Height / 2)),
                rotation: rotationAngle,
                default,
                default,
                default,
                default,
                default,
                default
            );

            return entity;
        }

        private static PointEntity MakePointEntity(ParsePoint parsePoint)
        {
            // Drill and punch points get size 0.25 and an empty name, on the layer chosen when
            // they were created.
            var entity = new PointEntity(
                parsePoint.PLayer,
                Project.DefaultSecondaryLayers,
                parsePoint.PPoint,
                0,
                new NonnegativeDouble(0.25),
                "");

            return entity;
        }

        private static PolyEntity MakePolyEntity(ParsePoly parsePoly)
        {
            var list = new DynamicEntityCollection();

            // Each slit found by ModifySlitNotch becomes a Notch on the poly's layer.
            foreach (var notchData in parsePoly.Notches)
            {
                list.Add(
                    new Notch(parsePoly.Layer, notchData.Type, notchData.Depth, notchData.Width, notchData.NotchPlacement)
                );
            }

            var entity = new PolyEntity(parsePoly.Layer, Project.DefaultSecondaryLayers, parsePoly.Points, Seam.EmptySeam, list.AsReadOnly());

            // Reverses the poly's direction after building it with its notches.
            entity.Reverse();
            return entity;
        }
    }
}
