using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Position = Quaneren.Core.Entities.Notches.Position;
using Quaneren.Core.ExtendedProperties;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core;

namespace Quaneren.Conversion.Cmd
{
	using Project = Quaneren.Core.Project;
	public class CmdImporter
	{
		#region Fields ======================================================

		private List<Pattern> _patterns;
		private EntityCollection _entities;
		private IDictionary<string, Action<List<string>, CmdImportOptions>> _commandDictionary;
		private IDictionary<string, Layer> _layerMap;
		private IList<string> _ignoredCommands;
		private ISet<string> _unknownCommandsEncountered;
		private Layer _currentLayer;
		private Point2d _localOrigin;
		private Point2d _currentLocation;
		private string _currentMaterialName;
		private double _currentMaterialYPosition;
		private string _headline;
		private string _panelNumber;
		private int _version;
		private bool _eof;
		private bool _faceUp;
		private bool _foundLeadInOut;
		private bool _foundUValue;
		private string _errorLog;

		#endregion ==========================================================

		#region Constructors ================================================

		public CmdImporter()
		{
			BuildCommandDictionaries();
		}

		#endregion ==========================================================

		#region Methods =====================================================

		private void BuildCommandDictionaries()
		{
			_commandDictionary = new Dictionary<string, Action<List<string>, CmdImportOptions>>
			{
				{"HEAD", CmdHead},
				{"VERS", CmdVers},
				{"VER>", CmdVers},
				{"ENDS", CmdEnds},
				{"NOTE", CmdNote},
				{"CUTN", CmdCutn},
				{"CUTF", CmdCutf},
				{"TEXT", CmdText},
				{"PANO", CmdPano},
				{"CURP", CmdCurp},
				{"CURO", CmdCuro},
				{"SEGP", CmdSegp},
				{"SEGA", CmdSegp},
				{"SEGO", CmdSego},
				{"CIRC", CmdCirc},
				{"DRIL", CmdDril},
				{"BEZI", CmdBezi},
				{"PNCH", CmdPnch},
				{"FACE", CmdFace},
				{"MOVE", CmdMove},
				{"ZEPR", CmdZepr},
				{"MTRL", CmdMtrl},
			};

			_ignoredCommands = new List<string>
			{
				"HOME",
				"PAUS",
				"BYTE",
				"WORD",
				"BITN",
				"BITF",
				"WAIT",
				"COMM",
				"CUTD",
				"CUTU",
				"MOVR",
				"MOVT",
				"SKIP",
				"DRAR",
				"MARK",
				"PULL",
				"STOP",
				"WARP",
				"GRUP"
			};
								   
		}

		/// <summary>
		/// A reader of a PAN file's panels: the PAN importer hands it the commands one at a time and
		/// takes the entities of each panel through TakeEntities.
		/// </summary>
		internal CmdImporter(string fileName, CmdImportOptions options) : this()
		{
			Reset(fileName, options);
		}

		internal void Execute(List<string> command, CmdImportOptions options) => ExecuteCommand(command, options);

		/// <summary>
		/// The entities read since the last call, with the punches on their edges made notches.
		/// </summary>
		internal EntityCollection TakeEntities(CmdImportOptions options)
		{
			ProcessNotches(options);
			var entities = _entities;
			_entities = new EntityCollection();
			return entities;
		}

		public List<Pattern> BuildPatterns(Stream stream, string fileName, CmdImportOptions options)
		{
			_patterns = new List<Pattern>();
			Reset(fileName, options);


            // Lines are grouped into commands: a line starting with '<' closes the previous group
            // and starts a new one, so continuation lines without '<' belong to the command above
            // them. Blank lines are kept inside the current group.
            var currentCommand = new List<string>();
			using (var sr = new StreamReader(stream))
			{
				// Reading stops at the first ENDS command or at end of stream. Any group still
				// open is executed after the loop, then the last panel is turned into a pattern.
				while (!_eof && sr.Peek() >= 0)
				{
					var currentLine = sr.ReadLine();
					if (currentLine == null || (!string.IsNullOrWhiteSpace(currentLine) && currentLine[0] == '<'))
					{
						ExecuteCommand(currentCommand, options);
						currentCommand.Clear();
					}

					if (currentLine != null)
						currentCommand.Add(currentLine);
				}

				ExecuteCommand(currentCommand, options);
				CreatePattern(options);
			}

			if (_unknownCommandsEncountered.Count > 0)
			{
                _errorLog += "\n" + Properties.Resources.UnsupportedCommandsEncountered + "\n" + string.Join(", ", _unknownCommandsEncountered);
            }
            if (_foundLeadInOut)
			{
                _errorLog += "\n" + Properties.Resources.FoundLeadInLeadOut;
            }
            if (_foundUValue)
			{
                _errorLog += "\n" + Properties.Resources.FoundU1U2;
            }

            if(string.IsNullOrWhiteSpace(_errorLog) == false)
			{
                UniformMessageBox.ShowWarning(Properties.Resources.CmdImportWarnings + "\n" + _errorLog);
            }

			return _patterns;
		}

		/// <summary>
		/// Starts a reading: no entities yet, version 3, face up, the origin at zero, cutting.
		/// </summary>
		private void Reset(string fileName, CmdImportOptions options)
		{
			_entities = new EntityCollection();
			_unknownCommandsEncountered = new SortedSet<string>();
			_errorLog = "";

			_headline = fileName;
			_panelNumber = "0";
			_eof = false;
			_faceUp = true;
			_version = 3;
			_currentLocation = Point2d.Zero;
			_localOrigin = Point2d.Zero;
			_currentMaterialName = string.Empty;
			_currentMaterialYPosition = 0;
			_foundLeadInOut = false;
			_foundUValue = false;
            _currentLayer = Project.DefaultCutLayer;
            _layerMap = new Dictionary<string, Layer>
            {
                {"PENME", Project.DefaultPlotLayer},
                {"CUTME", Project.DefaultCutLayer},
                {"CUT2", Project.DefaultCut2Layer},
                {"PUNCH", options.ImportPunchAsNotch ? Project.DefaultNotchLayer : Project.DefaultDrillLayer},
                {"DRAG", Project.DefaultCutLayer},
            };
		}

		void AddMessageToLog(string message)
		{
			if (_errorLog.IndexOf(message, StringComparison.CurrentCultureIgnoreCase) < 0)
			{
				_errorLog += message;
			}
		}

		/// <summary>
		/// Turns the inner points of an offset entity into absolute points. The first and last
		/// points are the real ends; each inner point holds X as a fraction along the chord and Y
		/// as a signed distance from it. For example, with ends (0,0) and (10,0) and an inner (0.5,
		/// 2), the base is (5,0) and the result lies 2 away from it, perpendicular to the chord.
		/// </summary>
		IEnumerable<Point2d> InterpretOffsetPoints(CmdEntityParams entityParams)
		{
			var p0 = entityParams.points.First();
			var p4 = entityParams.points.Last();
			var offsetVector = p4 - p0;
			var pointList = new List<Point2d>() { p0 };
			foreach (var pt in entityParams.points.Take(entityParams.points.Count - 1).Skip(1))
			{
				// The base point on the chord lies at fraction X of the way from p0 to p4.
				var pa = offsetVector * pt.X + p0;
				var pb = pa.PointAtDistance(p4, Math.Abs(pt.Y));
				// The offset is rotated a quarter turn off the chord, to the side given by the
				// sign of Y. A face-down panel is mirrored, so the side flips with _faceUp.
				var pc = pb.RotateAbout(pa, 0, _faceUp ? -Math.Sign(pt.Y) : Math.Sign(pt.Y));

				pointList.Add(pc);
			}

			pointList.Add(p4);
			return pointList;
		}

		/// <summary>
		/// A command line needs at least five characters, because the name is read from positions 1
		/// to 4, right after the leading '&lt;'. Unknown names are collected once each for the
		/// warning; names on the ignored list are dropped silently.
		/// </summary>
		private void ExecuteCommand(List<string> commandString, CmdImportOptions options)
		{
			if (commandString.Count < 1 || commandString[0].Length < 5)
				return;

			var command = commandString[0].Substring(1, 4);
            if(_commandDictionary.TryGetValue(command, out var action))
			{
                action(commandString, options);
            }
			else if (!_ignoredCommands.Contains(command))
			{
                _unknownCommandsEncountered.Add(command);
            }
		}


		#endregion ==========================================================

        /// <summary>
        /// Reads the layer name between '&lt;' and '&gt;' and maps it through _layerMap. Unknown
        /// names fall back to the given default.
        /// </summary>
        private Layer ParseLayer(string commandLine, Layer defaultLayer)
        {
            int start = commandLine.IndexOf('<');
            int end = commandLine.IndexOf('>');
            // The early return happens only when both brackets are missing. If just one of them is
            // present, Substring gets a bad index and throws.
            if (start < 0 && end < 0)
                return defaultLayer;
            var layerName = commandLine.Substring(start + 1, end - start - 1).Trim();
            Layer layer;
            if (!_layerMap.TryGetValue(layerName, out layer))
                return defaultLayer;
            return layer;
        }

        /// <summary>
        /// Only the first and last lines go through CmdEndPoint, which also yields the lead and U
        /// values. Lines in between are read as plain points through PointFromCommand.
        /// </summary>
        private CmdEntityParams ReadEntity(IReadOnlyCollection<string> commandString, bool reportUnknownValues = true)
        {
            // Parameters for CIRC, CURP, CURO, SEGP, SEGA, SEGO
            // Line 1
            //      [0:4] Command
            //      [5:5] Ignored
            //      [7:12] X (only used with CIRC)
            //      [12:16] U1
            //      [17:20] LEAD
            // Line n+1 (note that line 2 can be the same as the last line)
            //      [0:4] Command
            //      [5] Ignored
            //      [6] Layer
            //      [7:12] X
            //      [12:16] U2
            //      [17:20] Stop (only for CIRC)
            // Line n-2, n-1 are optional
            //      [0:4] Command = BASE|BASX|BASY|MEGA (only used for CURO)
            // All points are in centimeters

            Layer layer = _currentLayer;
            var points = new List<Point2d>();
            double lead1 = Double.NaN;
            double lead2 = Double.NaN;
            double u1a = Double.NaN;
            double u1b = Double.NaN;
            double u2a = Double.NaN;
            double u2b = Double.NaN;

            int ix = 0;
            foreach (var s in commandString)
            {
                ++ix;
                if (ix == 2)
                {
                    // For compound shapes, the old format will not
                    // have a layer spec on continued physical lines.
                    layer = ParseLayer(s, layer);
                    // If we are on a continuation line, then we already parsed the layer.
                    // So we must skip it, because otherwise, this code treats
                    // three consecutive lines (including continuation lines) 
                    // as x1, x2, x3, when the are x1, x1, x2.
                    // Note that we don't want to skip, if this is just the second 
                    // line of a 2-line segment.
                    if (s.IndexOf('>') > 9 && ix != commandString.Count)
                        continue;
                }

                // When a command has a single line, it counts as both the first and the last line,
                // so it is read only once.
                if (ix == 1 || ix == commandString.Count)
                {
                    var point = CmdEndPoint.ReadCmdEndPoint(s);
                    if (!double.IsNaN(point.X) && !double.IsNaN(point.Y))
                    {
                        var pt = new Point2d(point.X, point.Y) + _localOrigin;
                        points.Add(pt);
                        _currentLocation = pt;
                    }

                    if (reportUnknownValues)
                    {
                        // Leads and U values of 0.01 or less are treated as absent. Anything
                        // larger only raises a warning flag, because these values are not
                        // imported.
                        _foundLeadInOut = _foundLeadInOut || !(double.IsNaN(point.Lead) || point.Lead <= 0.01);
                        _foundUValue = _foundUValue || !(double.IsNaN(point.U1) || point.U1 <= 0.01) || !(double.IsNaN(point.U2) || point.U2 <= 0.01);
                    }

                    if (ix == 1)
                    {
                        lead1 = point.Lead;
                        u1a = point.U1;
                        u2a = point.U2;
                    }
                    else
                    {
                        lead2 = point.Lead;
                        u1b = point.U1;
                        u2b = point.U2;
                    }
                }
                else
                {
                    // Middle points that fail to parse are dropped. This lowers the point count,
                    // and the count decides which entity type the callers build.
                    var (ptSuccess, point) = PointFromCommand(s);
                    if (ptSuccess)
                        points.Add(point);
                }
            }

            return new CmdEntityParams(layer, points, lead1, lead2, u1a, u1b, u2a, u2b);
        }

        /// <summary>
        /// Does nothing when no entities have been collected, so two PANO commands in a row, or a
        /// PANO at the start of the file, produce no empty pattern.
        /// </summary>
        private void CreatePattern(CmdImportOptions options)
		{
            if (_entities.Count == 0)
                return;

            // Notches must be built before centering, while the punch points and the edges they
            // touch still share the same coordinates.
            ProcessNotches(options);

            // The center of the pattern is assigned to match the
            // center of the bounding box of all the entities.
            // The result is that the sin/cos template will often produce
            // a center that is not at the origin.

            var bounds = _entities.GetBounds();
            var centerTransform = new Transform2d();
            centerTransform.Translate(-bounds.Center);

            var entities = new List<Entity>();
            // Entities are cloned before being moved, so the transform never changes the instances
            // held in _entities.
            foreach (var e in _entities.Select(entity => entity.Clone()))
            {
                e.Transform(centerTransform);
                entities.Add(e);
            }

            var outputPattern = new Pattern(entities);

            outputPattern = outputPattern.With(
                location: bounds.Center,
                name: _headline + "-" + _panelNumber,
                persistedId: Guid.NewGuid());

            _patterns.Add(outputPattern.WithCounterClockwisePerimeter());
            // Starts a fresh collection, so the next panel never shares entities with this
            // pattern.
            _entities = new EntityCollection();
        }

		/// <summary>
		/// Each punch point on the notch layer that lies within 0.011 of a continuous entity
		/// becomes a notch on that entity, and the point itself is removed. Punch points farther
		/// away stay as they are.
		/// </summary>
		private void ProcessNotches(CmdImportOptions options)
		{
            // A maximum notch depth of zero or below falls back to 0.25.
            var initialNotchRadius = new PositiveDouble(options.MaximumNotchDepth > 0 ? options.MaximumNotchDepth : 0.25);
			var entityToPolyCache = new Dictionary<Entity, Poly2d>();
            var notchesToAdd = new Dictionary<ContinuousEntity, DynamicEntityCollection>();
			var entitiesToRemove = new HashSet<Entity>(); 
			foreach (var pt in _entities.Where(e => e is PointEntity && e.Layer == Project.DefaultNotchLayer).Cast<PointEntity>())
			{
				int entityIx = GetClosestEntityIndex(pt.Center, entityToPolyCache, 0.011);
				if (entityIx < 0)
					continue; // This is a drill instead of a notch

				if (!(_entities[entityIx] is ContinuousEntity entity))
					continue;
				entitiesToRemove.Add(pt);
				var distance = entity.GetNotchDistance(pt.Center);
				var notch = new Notch(
					Project.DefaultNotchLayer,
                    Quaneren.Core.Entities.Notches.Style.Slit,
					initialNotchRadius,
                    NonnegativeDouble.Zero,
                    new Position(
						distance,
						Placement.Start,
						DistanceUnits.Native,
						Side.Internal),
					ExecutionStyle.Inline);


				// We can only append notches to continuous entities. Since we are
				// iterating over the entity collection, we must map
				// the entities with new notches appended to them, and then change them
				// in the collection later. (We can change them here, but they
				// won't be valid anymore when we get to run them through the
				// projection algorithm.)

				if (notchesToAdd.TryGetValue(entity, out var notchList))
				{
                    notchList.Add(notch);
				}
				else
				{
					var dynamicEntityCollection = new DynamicEntityCollection { notch };
                    notchesToAdd.Add(entity, dynamicEntityCollection);
				}
			}

			// Entities are replaced after the scan, because changing _entities during the scan
			// would shift the indices that GetClosestEntityIndex returns.
			foreach (var kvp in notchesToAdd)
			{
				var original = kvp.Key;
				var notchCollection = kvp.Value;

				// Replace original entity with a modified version that includes the notches.

				_entities.Remove(original);
				// All notches found for one entity are attached in a single replacement, so an
				// entity with several notches is swapped only once.
				_entities.Add(original.With(dynamicEntities: notchCollection.AsReadOnly()));
			}

			// Remove the original point entities

			_entities.RemoveRange(entitiesToRemove);
		}

		/// <summary>
		/// Returns the index of the nearest continuous entity within the tolerance, or -1 if there
		/// is none. Each entity is turned into a polyline only once through the cache, which is
		/// shared across all punch points.
		/// </summary>
		private int GetClosestEntityIndex(Point2d point, IDictionary<Entity, Poly2d> entityToPolyCache, double tolerance)
		{
			double closestDistance = double.PositiveInfinity;
			int closestEntityIx = -1;
			for (int ix = 0; ix < _entities.Count; ++ix)
			{
				var entity = _entities[ix];
				if (!(entity is ContinuousEntity continuousEntity))
					continue;

				if (!entityToPolyCache.ContainsKey(continuousEntity))
					entityToPolyCache[continuousEntity] = continuousEntity.GetPoly(new PositiveDouble(0.001));
				var poly = entityToPolyCache[continuousEntity];
				var closestSegmentIx = poly.ClosestSegment(point);
				var closestSegment = poly.GetSegment(closestSegmentIx);
				var distanceToClosestSegment = closestSegment.DistanceTo(point);
				if (distanceToClosestSegment > tolerance || distanceToClosestSegment >= closestDistance)
					continue; // We are not close enough, or another entity is closer
				closestDistance = distanceToClosestSegment;
				closestEntityIx = ix;
			}

			return closestEntityIx;
		}

        /// <summary>
        /// Reads X from columns 10 to 19 and Y from columns 20 to 29, in centimetres, and returns
        /// them in inches offset by the local origin. A line shorter than 30 characters, or one
        /// with an unparsable value, fails and leaves the current location unchanged.
        /// </summary>
        private (bool success, Point2d point) PointFromCommand(string commandString)
		{
			// Calling methods already skipped past the command
			// and any layer specification.

            // Valid points are from indices 1-29 (5 - 30)
            // Ignore the rest.

            // * Note that somewhere around R3.1, the destinction between CUTME and PENME was added
            // which changed columns 1 and 2 to include the plot stuff.

			var point = Point2d.Zero;

			if (commandString.Length < 30)
				return (success: false, point);

			var xString = commandString.Substring(10, 10).Trim();
			var yString = commandString.Substring(20, 10).Trim();

			double xValue, yValue;
			if (!xString.TryParse(NumberFormatInfo.InvariantInfo, out xValue) || !yString.TryParse(NumberFormatInfo.InvariantInfo, out yValue))
				return (success: false, point);

            // The value is in centimeters.  Convert to Inches.
			point = new Point2d(xValue / 2.54, yValue / 2.54) + _localOrigin;
			// A successful read moves the current location, which a later ZEPR takes as its new
			// origin.
			_currentLocation = point;
			return (success: true, point);
        }

		/// <summary>
		/// An optional angle in degrees is read from column 30 onward. If it is missing or
		/// unreadable, the rotation is 0.
		/// </summary>
		private (bool success, Point2d point, double radians) PointAndRotationFromCommand(string commandString)
		{
			var radians = 0.0;
			var (success, point) = PointFromCommand(commandString);
			if (success)
			{
				// See if there is an orientation
				radians = CmdEndPoint.ReadCmdValue(commandString, 30, false);
				if (double.IsNaN(radians))
				{
					radians = 0.0;
				}
				else
				{
					// Convert from degrees to radians;
					radians = radians * 6.283185307179586 / 360.0;
				}
			}

			return (success, point, radians);
		}
		#region Commands ====================================================

		private void CmdHead(List<string> commandString, CmdImportOptions options)
		{
            if (commandString[0].Length < 6)
				return;

			_headline = commandString[0].Substring(6).Trim();
        }

		private void CmdVers(List<string> commandString, CmdImportOptions options)
		{
			if (commandString[0].Length < 6)
				return;

			var maybeVersionString = commandString[0].Substring(6).Trim();
			if (int.TryParse(maybeVersionString, out var version))
			{
				if (version > 0)
				{
					_version = version;
				}
			}
		}

		private void CmdEnds(List<string> commandString, CmdImportOptions options)
		{
			_eof = true;
		}

		private void CmdNote(List<string> commandString, CmdImportOptions options)
		{
			if (commandString[0].Length < 10)
				return;

			var label = commandString[0].Substring(6, 4).Trim();
			if (label.Length == 0)
				return;

			var (ptSuccess, point) = PointFromCommand(commandString[0]);

			if (!ptSuccess)
				return;

			// NOTE takes its label from the four columns after the command name; an empty label
			// adds nothing.
			var textEntity = new TextEntity(Project.DefaultPlotLayer, Project.DefaultSecondaryLayers, point, 0, label, 1.0, 0,
				-1);

            // What's our apparent center
            var b = textEntity.GetBounds();
			// The label point is set at the bounds centre moved by half the width and height, the
			// same rule used for unrotated TEXT.
			var centerPt = b.Center + new Point2d(b.Width / 2, b.Height / 2);
			_entities.Add(textEntity.With(center: centerPt));
		}

		private void CmdCutn(List<string> commandString, CmdImportOptions options)
		{
			_currentLayer = Project.DefaultCutLayer;
		}

		private void CmdCutf(List<string> commandString, CmdImportOptions options)
		{
			_currentLayer = Project.DefaultPlotLayer;
		}

		private void CmdText(List<string> commandString, CmdImportOptions options)
		{
			// " 0TEXTLABEL              0.127   0.127   0.000SS  0.000T-1"
			//  [  1]    [6:30]         [31:40] [41:50] [51:60] ....

			// Get the extra columns that appear in ver 4.  We could check the version number
			// in the file, but we've found the value is not consistently set correctly in real files,
			// so we'll just try to parse the values and likely get an exception from Substring if its not there.
			// The text follows the angle column, and in ver 4+ also the size column.
			int textStart = (_version >= 4) ? 50 : 40;

			try
			{
				// Get the text.  Skip blank text annotations.
				var text = commandString[0].Substring(textStart).Trim();
				if (text.Length == 0)
					return;

				// Get the location. Spec lists 1-30 as point location.  Ignore the rest.
				var (ptSuccess, point) = PointFromCommand(commandString[0]);

				if (!ptSuccess)
					return;

				// Calculate text size.  Ver 3 and earlier text files don't have a size, so use a default.
				var textSize = options.Version3TextHeight;

				if (_version >= 4)
				{
					// The size is in centimetres and converted to inches. If it fails to parse,
					// the version 3 default height stays in place.
					if (commandString[0].Substring(40, 10).Trim().TryParse(NumberFormatInfo.InvariantInfo, out var vtSize))
						textSize = vtSize / 2.54;
				}

                var textAngle = 0d;
                if (!commandString[0].Substring(30, 10).Trim().TryParse(NumberFormatInfo.InvariantInfo, out textAngle))
				{
                    textAngle = 0;
                }
				
				{
					var textEntity = new TextEntity(Project.DefaultPlotLayer, Project.DefaultSecondaryLayers, point, 0, text,
						textSize, 0, -1);

					// What's our apparent center
					var b = textEntity.GetBounds();
					var centerPt = object.Equals(textAngle, 0d)
						? b.Center + new Point2d(b.Width / 2, b.Height / 2)
						: Importer.FindCenterOfRotatedText(point,
							boundsHeight: b.Height, 
							boundsWidth: b.Width, 
							angle: CallabexMath.ToRadians(textAngle), 
							LengthUnits.Inches);

					// With text labelPoint, all 4 corners of the text should be in this range
					_entities.Add(textEntity.With(center: centerPt, rotation: CallabexMath.ToRadians(textAngle)));
				}
			}
			catch (ArgumentOutOfRangeException)
			{
				
			}
		}

		private void CmdPano(List<string> commandString, CmdImportOptions options)
		{
            // The collected entities form the previous panel, so the pattern is built before the
            // new panel number is read.
            CreatePattern(options);
            if (commandString[0].Length >= 6)
			{
				var panelNumber = commandString[0].Substring(6).Trim();
				if (!string.IsNullOrWhiteSpace(panelNumber))
				{
					_panelNumber = panelNumber;
				}
			}

			// Every pattern is face up
			_faceUp = true;
		}

		private void CmdCurp(List<string> commandString, CmdImportOptions options)
		{
            // Line segment(s), counterclockwise
            Entity newEntity = null;
            var parameters = ReadEntity(commandString);
            // Two points become a line, unless they are closer than 0.01, in which case nothing is
            // added. Three points become a polyline, and more become a spline. Fewer than two
            // points add nothing.
            if (parameters.points.Count == 2)
            {
                if (parameters.points[0].DistanceTo(parameters.points[1]) >= 0.01)
                {
                    // 3 or more points means it's a continuous line in the source
                    // data, but it here we dig into the points and create individual segments.
                    newEntity = new LineEntity(
                                     parameters.layer,
                                     Project.DefaultSecondaryLayers,
                                     parameters.points[0],
                                     parameters.points[1],
                                     Seam.EmptySeam,
                                     new DynamicEntityCollection().AsReadOnly());
                }
            }
            else if (parameters.points.Count == 3)
                newEntity = new PolyEntity(
                    parameters.layer,
                    Project.DefaultSecondaryLayers,
                    parameters.points,
                    Seam.EmptySeam,
                    new DynamicEntityCollection().AsReadOnly());
            else if (parameters.points.Count > 3)
                newEntity = new SplineEntity(
                    parameters.layer,
					Project.DefaultSecondaryLayers,
                    parameters.points,
					false,
                    Seam.EmptySeam, 
                    new DynamicEntityCollection().AsReadOnly());

            if (newEntity != null)
		        _entities.Add(newEntity);
        }

		private void CmdCuro(List<string> commandString, CmdImportOptions options)
		{
            // Line segment(s), followed by one or more optional lines
            // of: BASE, BASX, BASY, MEGA
            // First coordinate is in the range [0, 1] and is a percentage of
            // the line length
            // The second coordinate is distance from the line, inches,
            // positive when looking along the line with the top of the sheet running away from you.
            Entity newEntity = null;
			var parameters = ReadEntity(commandString);
			if (parameters.points.Count == 2)
			{
				if (parameters.points[0].DistanceTo(parameters.points[1]) >= 0.01)
				{
					newEntity = new LineEntity(
						parameters.layer,
						Project.DefaultSecondaryLayers,
						parameters.points[0],
						parameters.points[1],
						Seam.EmptySeam,
						new DynamicEntityCollection().AsReadOnly());
				}
			}
			else if (parameters.points.Count == 3)
			{
                // Two points plus one offset point
                var offsetPoints = InterpretOffsetPoints(parameters);
				newEntity = new PolyEntity(
					parameters.layer,
					Project.DefaultSecondaryLayers,
					offsetPoints,
					Seam.EmptySeam,
					new DynamicEntityCollection().AsReadOnly());
			}
			else if (parameters.points.Count > 3)
			{
                // Two points plus two or more offset points
                var offsetPoints = InterpretOffsetPoints(parameters);
				// Don't know if the new spline is correct for entities, but keeping it for now
				newEntity = new SplineEntity(
					parameters.layer,
					Project.DefaultSecondaryLayers,
					offsetPoints,
					false,
					Seam.EmptySeam,
					new DynamicEntityCollection().AsReadOnly());
			}
			if (newEntity != null)
				_entities.Add(newEntity);
		}

		private void CmdSegp(List<string> commandString, CmdImportOptions options)
		{
			// Line segment(s)

			Entity newEntity = null;
			var parameters = ReadEntity(commandString);
			if (parameters.points.Count == 2)
			{
				if (parameters.points[0].DistanceTo(parameters.points[1]) >= 0.01)
				{
					newEntity = new LineEntity(
						parameters.layer,
						Project.DefaultSecondaryLayers,
						parameters.points[0],
						parameters.points[1],
						Seam.EmptySeam,
						new DynamicEntityCollection().AsReadOnly());
				}
			}
			else if (parameters.points.Count > 2)
				newEntity = new PolyEntity(
					parameters.layer, 
					Project.DefaultSecondaryLayers,
					parameters.points, 
					Seam.EmptySeam,
					new DynamicEntityCollection().AsReadOnly());
			if (newEntity != null)
				_entities.Add(newEntity);
		}

		private void CmdSego(List<string> commandString, CmdImportOptions options)
		{
			// Line segment(s), with offsets

			Entity newEntity = null;
			var parameters = ReadEntity(commandString);
			if (parameters.points.Count == 2)
			{
				if (parameters.points[0].DistanceTo(parameters.points[1]) >= 0.01)
				{
					newEntity = new LineEntity(
						parameters.layer,
						Project.DefaultSecondaryLayers,
						parameters.points[0],
						parameters.points[1],
						Seam.EmptySeam,
						new DynamicEntityCollection().AsReadOnly());
				}
			}
			else if (parameters.points.Count > 2)
			{
				var offsetPoints = InterpretOffsetPoints(parameters);
				newEntity = new PolyEntity(
					parameters.layer, 
					Project.DefaultSecondaryLayers,
					offsetPoints, 
					Seam.EmptySeam,
					new DynamicEntityCollection().AsReadOnly());
			}

			if (newEntity != null)
				_entities.Add(newEntity);
		}

		/// <summary>
		/// For CIRC, the second point holds the entry and exit angles rather than a position. It
		/// has already been divided by 2.54, so it is multiplied back to get degrees. The lead on
		/// the last line is the radius, and its sign gives the direction: negative means
		/// counterclockwise.
		/// </summary>
		private void CmdCirc(List<string> commandString, CmdImportOptions options)
		{
			// Circle or arc
			// Assumes any needed offset calculations were completed in the projection before
			// this point.

			Entity newEntity;
			var parameters = ReadEntity(commandString, false);

			if (parameters.points.Count != 2)
			{
                AddMessageToLog("\n" + Properties.Resources.IgnoredInvalidCircle );
				return;
			}

			var point1 = parameters.points[0];
			var entryAngle = CallabexMath.ToRadians((parameters.points[1] - _localOrigin).X * 2.54);
			var exitAngle = CallabexMath.ToRadians((parameters.points[1] - _localOrigin).Y * 2.54);
			var lead = parameters.lead2;

			// A radius below 0.01 adds nothing. A NaN radius adds nothing either.
			if (double.IsNaN(lead) || Math.Abs(lead) < 0.01)
				return;

            // Any lead or any non-zero u? Flag it.
            _foundLeadInOut = _foundLeadInOut ||
                              !(double.IsNaN(parameters.lead1) || parameters.lead1 <= 0.01) ||
                              !(double.IsNaN(parameters.u1a) || parameters.u1a <= 0.01);

			// See how much of the circle is being used
			if (Math.Abs(2.0 * Math.PI - Math.Abs(exitAngle - entryAngle)) < 0.001)
			{
				var circle = new Circle2d(
					point1, 
					Math.Abs(lead), 
					(lead < 0) ? CircularDirection.Counterclockwise : CircularDirection.Clockwise);
				newEntity = new CircleEntity(
					parameters.layer, 
					Project.DefaultSecondaryLayers,
					circle, 
					Seam.EmptySeam,
					new DynamicEntityCollection().AsReadOnly());
			}
			else
			{
				// In CMD, the circle has a starting and ending point intersecting the positive x axis
				// so we flip it up so we can reuse our arc algorithms.
				// Use trig to calculate the point, as the sign of -0 can mess up atan2.

				var lr = Math.Abs(lead); // Negative value obtained from CMD means counter-clockwise
				var startPoint = point1 + new Point2d(lr * Math.Cos(entryAngle), lr * Math.Sin(entryAngle));
				var endPoint = point1 + new Point2d(lr * Math.Cos(exitAngle), lr * Math.Sin(exitAngle));
				var arc = new Arc2d(startPoint, point1, endPoint, lead < 0);
				newEntity = new ArcEntity(
					parameters.layer, 
					Project.DefaultSecondaryLayers,
					arc, 
					Seam.EmptySeam,
					new DynamicEntityCollection().AsReadOnly());
			}

			_entities.Add(newEntity);
		}

		private void CmdDril(List<string> commandString, CmdImportOptions options)
		{
			// A drill always goes on the drill layer with a diameter of 0.25, whatever layer the
			// file gives.
			var (success, point) = PointFromCommand(commandString[0]);
			if (!success)
				return;


			// We found another file where 0.25 is used instead of 0.3 for the punch diameter.
            // This is only a tool in the nest.  It does not affect the material definition which we
            // don't use at all anyway.
			var entity = new PointEntity(
				Project.DefaultDrillLayer, 
				Project.DefaultSecondaryLayers,
				point, 
				0, 
				new NonnegativeDouble(0.25, 1e-05), 
				"");

			_entities.Add(entity);
		}

		private void CmdBezi(List<string> commandString, CmdImportOptions options)
		{
			// Cubic beziers
			Entity newEntity = null;
			var parameters = ReadEntity(commandString);
			if (parameters.points.Count == 2)
			{
				if (parameters.points[0].DistanceTo(parameters.points[1]) >= 0.01)
				{
					newEntity = new LineEntity(
						parameters.layer,
						Project.DefaultSecondaryLayers,
						parameters.points[0],
						parameters.points[1],
						Seam.EmptySeam,
						new DynamicEntityCollection().AsReadOnly());
				}
			}
			else if (parameters.points.Count == 3)
				newEntity = new PolyEntity(
					parameters.layer, 
					Project.DefaultSecondaryLayers,
					parameters.points, 
					Seam.EmptySeam,
					new DynamicEntityCollection().AsReadOnly());
			else if (parameters.points.Count > 3)
			{
				// This converts a series of points to a spline, and then the spline
				// to a group of bezier curves, because we still don't have a bezier
				// curve entity.
				var spline = new Spline2d(parameters.points, false);
				newEntity = new BezierGroupEntity(
					parameters.layer, 
					Project.DefaultSecondaryLayers,
					spline.BezierControlPoints,
					Seam.EmptySeam, 
					new DynamicEntityCollection().AsReadOnly());
			}
			if (newEntity != null)
				_entities.Add(newEntity);
		}

		private void CmdPnch(List<string> commandString, CmdImportOptions options)
		{
			// Both punch and notch are listed as PNCH.  We will decode later.
			var (success, point, rotationInRadians) = PointAndRotationFromCommand(commandString[0]);
			if(!success)
				return;

            // How do we know it's a punch versus a notch?
            var layer = _layerMap["PUNCH"];
            if (commandString.Count > 1)
                layer = ParseLayer(commandString[1], layer);

            var entity = new PointEntity(
                layer,
				Project.DefaultSecondaryLayers,
				point,
                rotationInRadians,
                new NonnegativeDouble(0.25, 1e-05), 
                "");

			// We found a file where 0.25 is used instead of 0.3 for the punch diameter.
			// This is only a tool in the nest, so doesn't affect the material definition which
			// we don't use at all anyway.

			_entities.Add(entity);
		}

		private void CmdFace(List<string> commandString, CmdImportOptions options)
		{
			// All the patterns are face up.  This command tells you which ones have
			// the face down since the nest is inside out.
			if (commandString[0].Length < 6) 
				return;

			// A value of 1 marks the panel as face down; any other value, or one that will not
			// parse, leaves the face setting as it is. PANO resets the setting to face up.
			var inOrOut = commandString[0].Substring(6).Trim();
			int.TryParse(inOrOut, out var isInverted);
			if (isInverted == 1)
				_faceUp = false;
		}

		private void CmdMove(List<string> commandString, CmdImportOptions options)
		{
			// We don't really care where the table has moved. We use it when
			// it's lowered so we can detect hitting the table edge. This command
			// also appears as a group entry

			var moveSuccess = PointFromCommand(commandString[0]).success;
		}

		/// <summary>
		/// Later points are taken relative to the last point that was read, until the next ZEPR or
		/// MTRL.
		/// </summary>
		private void CmdZepr(List<string> commandString, CmdImportOptions options)
		{
			// All coordinates that follow this command specify offsets from the given point
			// until this command is again executed
			// Used in the NC projection code.
			_localOrigin = _currentLocation;
		}

		private void CmdMtrl(List<string> commandString, CmdImportOptions options)
		{
			// We don't care, but capture the Y origin for the material in case we
			// start NC manually and need to calculate table moves to hit sensors.
			// We also don't create patterns until the PANO is hit below.
            var s = commandString[0];
            // The material name is taken from columns 10 to 19. A repeated name changes nothing,
            // so the Y offset is applied only when the material changes.
            var materialNameLength = Math.Min(10, s.Length - 10);
            var materialNumberString = materialNameLength > 0 ? s.Substring(10, materialNameLength).Trim() : string.Empty;
            if (materialNumberString.Equals(_currentMaterialName, StringComparison.Ordinal)) 
				return;

            // Get material thickness
            var materialThickness = CmdEndPoint.ReadCmdValue(s, 20, true);
            // Each new material moves the origin down by its thickness, or by 73 when the
            // thickness is missing or below 0.01. For example, two materials without a thickness
            // put the origin at Y = -146.
            _currentMaterialYPosition -= (double.IsNaN(materialThickness) || materialThickness < 0.01) ? 73 : materialThickness;
            _localOrigin = new Point2d(0, _currentMaterialYPosition);
            _currentMaterialName = materialNumberString;
		}
		#endregion ==========================================================
	}
}
