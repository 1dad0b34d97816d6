/*
 * Turns sorted plot passes into a text command stream for one plotter controller. A table pass is
 * walked down through its grouping lists and entity collections. Each entity is shifted by its
 * tool's mount point, reached with a travel move (plus a printhead strip when the print mode
 * changes), and emitted as a firmware command: line, arc, Bezier, spline, notch, punch, drill or
 * printed text. A shared CommandState carries position, tool, tool index, speed, DPI and the last
 * tool parameters sent, so each step reads what the previous step left and re-sends parameter or
 * dot-scale commands only when a cached value changes. Speeds and acceleration factors come from
 * curve radius and segment length through GetMaxCurveSpeed and GetAccelerationFactor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Plotting;
using Quaneren.Core.Plotting.Printing;
using Quaneren.Core.Plotting.Sorting;
using static Quaneren.Core.Units;
using Quaneren.MotionControl.Engine.ElementGeneration;
using Quaneren.Plotting.Plotters;

namespace Quaneren.Plotting.Drivers
{
	/// <summary>
	/// Provider returned for the controller type below; every numeric command goes through the base
	/// GetCommandString, using the two format strings defined here.
	/// </summary>
	class ExtraTechControllerCommandProvider : CommandProvider
	{
		/// <summary>
		/// Chooses which acceleration factor AddPrinterToolParameterString sends: TextElement sends
		/// the small MaxPrinterTextAccelFactor, and PrinterDownMovement sends the full
		/// MaxPrinterAccelFactor.
		/// </summary>
		private enum PrinterElement
		{
			TextElement,
			PrinterDownMovement
		}

		/// <summary>
		/// Emitted first by AddFlushPlot and by every end-of-frame and end-of-table method below,
		/// ahead of the belt, convey or table-end command.
		/// </summary>
		internal const string FlushPlotCommand = "flush_plot";

		/// <summary>
		/// Maps the entity type given to AddToolParameterString to the element-type number sent as
		/// the third tool_params argument. The lookup uses the indexer, so an unmapped type throws
		/// KeyNotFoundException. Bezier paths from groups and ellipses are passed as BezierEntity,
		/// split spline pieces as SplineEntity, and cutoff lines as LineEntity. Printer parameters
		/// skip this map and send 2 directly.
		/// </summary>
		private static readonly Dictionary<Type, int> ToolParameterTypeMap = new Dictionary<Type, int>
		{
			{ typeof(NotchPrimitive), 2 },
			{ typeof(AlignLineEntity), 2 },
			{ typeof(LineEntity), 2 },
			{ typeof(PolyEntity), 3 },
			{ typeof(RectangleEntity), 3 },
			{ typeof(SplineEntity), 4 },
			{ typeof(ArcEntity), 5 },
			{ typeof(CircleEntity), 5 },
			{ typeof(BezierEntity), 6 },
			{ typeof(BezierGroupEntity), 6 }
		};

		// The acceleration and deceleration profiles correspond to the fact that we move all steppers at full speed (step clock wise)
		// in a conveyor plotter, the ratio of the X or Y component of the velocity vector corresponds to the scaling factor as in an H Bot
		// based on the diagonal line velocity, can find what the x/y speed as a percentage of max x/y speed are, and use those to find a dx/dt percentage
		// Using this percentage, can get the time in ms
		// The chain of equation are as follows
		// Vdiag > Vmax
		// Vx(as a % of Vmax) = Vx/Vmax = S.F
		// Current position = x
		// Next position = x' = x + Vdiag * 1ms
		// dx = x' - x
		// dx(as a % of Vmax dx) = dx/dx_max

		/// <summary>
		/// Lookup table for the accelerations-deceleration factors.  The acceleration factors ensure that the correct
		/// amount of power is supplied to the plotter's tool to create a defect-free path, given that real plotters have finite accelerations.
		/// </summary>
		private static readonly double[] AccelerationLookup =
		{
			0.1, 0.352742890178386, 0.438583559877497, 0.496869565863796, 0.54154272244558, 0.577683377578594, 0.607987041876891,
			0.634182183374229, 0.657232848887212, 0.677682364432077, 0.696112925695314, 0.71295343783045, 0.728385054399265,
			0.742550642343753, 0.755734215749151, 0.768060057266452, 0.779635356946543, 0.790552686225406, 0.80089207842301,
			0.810722794289184, 0.820100344062786, 0.829010141826198, 0.837566652141391, 0.845811116980931, 0.853779057641279,
			0.861500996087756, 0.86891838442255, 0.876164881325316, 0.883255613692804, 0.890189633021602, 0.896902803789564,
			0.903377748252244, 0.90962481746283, 0.915628983133739, 0.92137838198682, 0.926808978674961, 0.931926924925164,
			0.936770536253785, 0.941345907118749, 0.945654298762508, 0.94959753882701, 0.95330331482858, 0.956789715025015,
			0.960009879297942, 0.962961180545237, 0.965748001390439, 0.968319870235748, 0.970666606289376, 0.97290392582852,
			0.974911106753063, 0.976803024234902, 0.978561219309688, 0.980161928271134, 0.981693257050032, 0.983052280034834,
			0.984378225748342, 0.98553953896835, 0.986680634328881, 0.98768231472268, 0.988657952488108, 0.989532174091961,
			0.990360462043692, 0.991133772306502, 0.991831475955802, 0.992525237454571, 0.993107761108253, 0.993690284761935,
			0.994220092787843, 0.994701492654796, 0.995182892521749, 0.995586931416553, 0.995979981144349, 0.99636607457158,
			0.996682323595381, 0.996998572619183, 0.997304226481241, 0.99755407438609, 0.997803922290939, 0.998049435511637,
			0.998242223322619, 0.998435011133602, 0.998627798944584, 0.998780009405258, 0.99892409537629, 0.999068181347323,
			0.999194762991131, 0.999297622441403, 0.999400481891674, 0.999503341341945, 0.999577037999844, 0.999645327421247,
			0.999713616842649, 0.999779513040917, 0.999819161687607, 0.999858810334297, 0.999898458980986, 0.999934884876442,
			0.999951163657332, 0.999967442438221, 0.999983721219111, 1.0
		};
		/// <summary>
		/// lookup table: unit - set by trial and error on conveyor without much load.  Value is a ratio of the maximum accelerations
		/// relative to those specified in firmware. Multipled by dot_scale_factor in firmware.
		/// 0 = 0%   1 = 16000 mm/s/s 
		/// 3 = 50%  1 = 32000 mm/s/s 
		/// 6 = 100% 1 = 64000 mm/s/s
		/// </summary>
		private const double MaxPrinterAccelFactor = 1.0;
		/// <summary>
		/// Used for printed text and the short edge nudge. Any inkjet factor is also clamped to at
		/// most 1.0 in InternalAddToolParamStr.
		/// </summary>
		private const double MaxPrinterTextAccelFactor = 0.05;

		public override ControllerType ControllerType => ControllerType.ExtraTech;

		/// <summary>
		/// F4 is the standard fixed-point format with four decimals, so a value of 12.5 would
		/// appear as 12.5000.
		/// </summary>
		protected override string ParameterStringFormat => "F4";

		/// <summary>
		/// Composite format that places argument 1 before argument 0, separated by a space.
		/// </summary>
		protected override string CommandStringFormat => "{1} {0}";


		public ExtraTechControllerCommandProvider()
		{
		}
		
		/// <summary>
		/// The version is ignored, so output never varies with it.
		/// </summary>
		public override void SetLanguageVersion(int version)
		{
			// Not supported on ExtraTech
		}

		/// <summary>
		/// Writes the command first and its parameters after it in invariant culture, without
		/// CommandStringFormat. The header uses it for text fields such as nest name, nest number,
		/// project name and ready-next lines.
		/// </summary>
		private string GetUnformattedLegacyCommandString(string command, params object[] parameters)
		{
			return FormattableString.Invariant($"{command} {GetParameterString(parameters)}");
		}

		/// <summary>
		/// Runs each grouping list in order and copies its final location, tool and max speed back
		/// into commandState, so the next list starts from where the last one stopped. The returned
		/// result keeps the last list's final values but carries the whole pass's output; with no
		/// lists it is a default result wrapping whatever output exists.
		/// </summary>
		protected override GetInstructionsResult GenerateTablePassInstructions(TablePass<Entity> node, CommandState commandState, IJobOptions jobOptions)
		{
			var result = new List<string>();
			GetInstructionsResult instructionsResult = new GetInstructionsResult();

			foreach (PatternGroupingList<Entity> linkedList in node)
			{
				instructionsResult = GetPlotInstructionsForPatternGroupingList(linkedList, commandState, jobOptions);
				result.AddRange(instructionsResult.Output);
				commandState.CurrentPosition = instructionsResult.FinalLocation;
				commandState.CurrentTool = instructionsResult.FinalTool;
				commandState.CurrentMaxSpeed = instructionsResult.FinalMaxSpeed;
			}

			if (commandState.CurrentTool != null)
			{
				// Index of the still-active tool's mount point in the plotter's mount point list;
				// this is the index passed to the lift command.
				int toolIndex = commandState.Plotter.MountPoints.IndexOf(commandState.MountPointMap[commandState.CurrentTool]);
				ProcessType currentToolType = commandState.CurrentTool.ProcessType;

				// The marker is switched off before any lift, so the head does not stay marking
				// while it rises.
				MarkerOff(commandState, result);

				// Only continuous-contact, inkjet and print tools are lifted at the end of the
				// pass. Other process types get only the marker-off.
				if (IsContinuousContactTool(commandState.CurrentTool) || currentToolType == ProcessType.Inkjet || currentToolType == ProcessType.Print)
					result.AddRange(GetToolUpInstruction(toolIndex));
			}

			return instructionsResult.WithOutput(result);
		}

		private GetInstructionsResult GetPlotInstructionsForPatternGroupingList(PatternGroupingList<Entity> node, CommandState commandState, IJobOptions jobOptions)
		{
			var result = new List<string>();
			GetInstructionsResult instructionsResult = new GetInstructionsResult();

			// Output bound for a file gets no pattern start or end markers; every other driver
			// gets them around each collection.
			bool includePatternMarkers = commandState.Driver != PlotToFile;
			foreach (PlottableEntityCollection patternElements in node)
			{
				instructionsResult = GetEntityRepresentations(patternElements, commandState, jobOptions, includePatternMarkers);
				result.AddRange(instructionsResult.Output);
				commandState.CurrentPosition = instructionsResult.FinalLocation;
				commandState.CurrentTool = instructionsResult.FinalTool;
				commandState.CurrentMaxSpeed = instructionsResult.FinalMaxSpeed;
			}

			return instructionsResult.WithOutput(result);
		}

		/// <summary>
		/// Per entity: resolve the tool, expand non-inkjet text into primitives, shift by the mount
		/// offset, find the start point, lift the old tool on a change, travel to the start, select
		/// and lower a new tool, then emit the entity body. The tool, position and speed kept in
		/// commandState link one entity to the next. The returned result is built from that state.
		/// </summary>
		private GetInstructionsResult GetEntityRepresentations(PlottableEntityCollection entities, CommandState commandState, IJobOptions jobOptions, bool includeStartAndEndPatternMarkers)
		{
			var result = new List<string>();
			if (includeStartAndEndPatternMarkers)
				result.AddRange(GetPatternStartInstructions(entities.PatternInfo.Id, entities.PatternInfo.PatternName, commandState.Plotter.SupportsBeginEndPattern));

			// Travel speed is the plotter's free speed for the whole collection; it is compared
			// with CurrentMaxSpeed before each travel move.
			PositiveDouble currentMaxFeedRate = commandState.Plotter.MaxFreeSpeed;
			foreach (Entity entity in entities)
			{
				int modeSpeedIndex = 0;

				// Empty Bezier groups are dropped before the tool lookup, so they produce no
				// output and leave the state unchanged.
				if (entity is BezierGroupEntity bezierEntityGroup && !bezierEntityGroup.Geometry.Curves.Any())
					continue;

				Tool currentEntityTool = null;
				// Any exception from the layer lookup or from GetTrueTool leaves the tool null,
				// and the entity is then skipped below.
				try
				{
					currentEntityTool = commandState.ToolMap[entity.Layer].GetTrueTool;
				}
				catch (Exception)
				{
					//can't lookup tool for layer
				}

				if (currentEntityTool == null)
					continue;

				// Text drawn by a non-inkjet tool is stroked as its absolute primitives through a
				// recursive call with pattern markers off, wrapped in comment lines, and the state
				// is copied back. Inkjet text falls through and is printed as an
				// IDiscreteTextEntity.
				if (entity is TextEntity text && currentEntityTool.ProcessType != ProcessType.Inkjet)
				{
					result.Add(GetComment($"Text: {text.Text.ToUpper()}"));
					PlottableEntityCollection entityCollection = new PlottableEntityCollection(entities.PatternInfo, text.AbsolutePrimitives, commandState.ToolMap);
					GetInstructionsResult instructionsResult = GetEntityRepresentations(entityCollection, commandState, jobOptions, false);
					result.AddRange(instructionsResult.Output);
					commandState.CurrentTool = instructionsResult.FinalTool;
					commandState.CurrentMaxSpeed = instructionsResult.FinalMaxSpeed;
					commandState.CurrentPosition = instructionsResult.FinalLocation;
					result.Add(GetComment("End Text"));
					continue;
				}

				// currentToolIndex belongs to this entity's tool. toolIndex belongs to the tool
				// active before it and is used for lifts issued before switching.
				int currentToolIndex = commandState.Plotter.MountPoints.IndexOf(commandState.MountPointMap[currentEntityTool]);
				int toolIndex;

				// Needed for first entity on pass
				if (commandState.CurrentTool == null || !commandState.MountPointMap.ContainsKey(commandState.CurrentTool))
					toolIndex = currentToolIndex;
				else
					toolIndex = commandState.Plotter.MountPoints.IndexOf(commandState.MountPointMap[commandState.CurrentTool]);

				// The mount point is taken from the new tool's index. A tool with
				// MountpointOffsetOverride set supplies its own offset instead of the mount
				// point's.
				var mountPoint = commandState.Plotter.MountPoints.ElementAt(currentToolIndex);
				var mountPointTransform = new Transform2d();
				var mountPointOffset = currentEntityTool.MountpointOffsetOverride ? currentEntityTool.MountpointOffset : mountPoint.Offset;
				// Geometry is moved by minus the offset so the tool tip follows the path. For
				// example, an offset of (10, 5) moves a start of (100, 50) to (90, 45).
				mountPointTransform.Translate(-mountPointOffset);

				// On the first half of a glyph pass the geometry is also shifted by the printhead
				// glyph offset.
				bool linePassIsGlyphing = PrintingUtilities.IsGlyphing(entity, currentEntityTool, out var isDrawingFirstHalf);

				if (linePassIsGlyphing && isDrawingFirstHalf)
				{
					mountPointTransform.Translate(PrintingUtilities.PrintHeadGlyphOffset);
					if (modeSpeedIndex > 0)
						mountPointTransform.Translate(0, 0.04 * modeSpeedIndex);
				}

				// The transform is applied to a clone, so the caller's entity keeps its
				// coordinates; the punch branch still reads its notch angle from the original.
				Entity preEntity = entity.Clone();
				preEntity.Transform(mountPointTransform);

				// The start point depends on the shifted type. Discrete text also stores its
				// PrinterTextInfo in the state, which later marks inkjet text as pending. Any
				// other type throws.
				Point2d pos;
				if (preEntity is NotchPrimitive notch)
					pos = notch.Vertex;
				else if (preEntity is ContinuousEntity continuousEntity)
					pos = continuousEntity.Start;
				else if (preEntity is PointEntity point)
					pos = point.Center;
				else if (preEntity is IDiscreteTextEntity discreteText)
				{
					commandState.PrinterTextInfo = discreteText.GetTextEntityPrinterTextInfo();
					pos = commandState.PrinterTextInfo.StartPosition;
				}
				else
					throw new InvalidOperationException($"Attempted to generate a plot representation of an unplottable entity type: {preEntity.GetType()}");

				// On a tool switch the previous tool's marker is turned off and that tool is
				// lifted at its own index before any travel.
				if (commandState.CurrentTool != null && currentEntityTool != commandState.CurrentTool)
				{
					MarkerOff(commandState, result);
					result.AddRange(GetToolUpInstruction(toolIndex));
				}

				bool isPrinting = currentEntityTool.ProcessType == ProcessType.Inkjet;
				//move to next entity begining
				if (!commandState.CurrentPosition.IsWithinCircle(pos, 0.01))
				{
					// Stays true while the inkjet head is left down across the travel. It is set
					// false whenever a lift is emitted, so that the head is lowered again after
					// the move.
					bool commandsContainToolDown = true;
					if (commandState.CurrentTool != null && currentEntityTool == commandState.CurrentTool)
					{
						// A marker left on by a glyphing entity is turned off before traveling.
						if (commandState.PreviousEntityIsGlyphing)
							MarkerOff(commandState, result);

						// Continuous-contact tools always lift for travel.
						if (IsContinuousContactTool(commandState.CurrentTool))
						{
							result.AddRange(GetToolUpInstruction(toolIndex));
						}
						else if (commandState.CurrentTool.ProcessType == ProcessType.Inkjet)
						{
							// Determine whether we need to lift the tool or if the endpoint point is within the engagement distance
							if (!commandState.CurrentPosition.IsWithinCircle(pos, 24.0))
							{
								commandsContainToolDown = false;
								result.AddRange(GetToolUpInstruction(toolIndex));
							}
						}
					}

					// Speed is re-sent only when the cached speed differs from the free speed, and
					// the cache is then updated, so back-to-back travels send it once. With the
					// inkjet head still down, printer tool parameters (full factor, element 2) are
					// sent instead of a feedrate.
					if (!Equals(commandState.CurrentMaxSpeed, currentMaxFeedRate))
					{
						// ExtraTech uptown firmware sets the accelScale to new commands before accelerating backwards, so we need to update the accel and decel
						// profiles before the entity
						if (isPrinting && commandsContainToolDown)
							AddPrinterToolParameterString(commandState, result, currentMaxFeedRate, PrinterElement.PrinterDownMovement);
						else
							AddFeedRateString(commandState, result, currentMaxFeedRate);

						commandState.CurrentMaxSpeed = currentMaxFeedRate;
					}

					// Glyphing takes precedence over plain inkjet printing when the mode is
					// chosen.
					ElementGenerator.PrintMode currentMode;
					if (linePassIsGlyphing)
						currentMode = ElementGenerator.PrintMode.GlyphWithPrinter;
					else if (isPrinting)
						currentMode = ElementGenerator.PrintMode.SinglePrint;
					else
						currentMode = ElementGenerator.PrintMode.NotPrinting;

					// These detect a switch between glyph and single print, or a start of printing
					// after non-printing. LastElementMode is only ever set to a printing mode
					// here, so printerMovingUp can hold only while the state still carries
					// NotPrinting from earlier.
					var modeChange = commandState.LastElementMode == ElementGenerator.PrintMode.GlyphWithPrinter && currentMode == ElementGenerator.PrintMode.SinglePrint;
					var modeChangeBack = commandState.LastElementMode == ElementGenerator.PrintMode.SinglePrint && currentMode == ElementGenerator.PrintMode.GlyphWithPrinter;
					var printerMovingUp = commandState.LastElementMode == ElementGenerator.PrintMode.NotPrinting && isPrinting;

					// Printhead Workaround: Always have a descending strip to the start of each entity
					if (modeChange || modeChangeBack || printerMovingUp)
					{
						// A head left down is lifted first, and the flag is cleared so the head is
						// lowered again after the strip.
						if (commandsContainToolDown)
						{
							result.AddRange(GetToolUpInstruction(toolIndex));
							commandsContainToolDown = false;
						}

						// The image argument differs by mode: -5 when glyphing and -4 otherwise.
						// The same -5 is queued below for glyphing and for newly selected inkjet
						// tools.
						int esqueImageId = currentMode == ElementGenerator.PrintMode.GlyphWithPrinter ? -5 : -4;
						var toMoveDistance = commandState.CurrentPosition.DistanceTo(pos);
						// Glyph-mode travels longer than 6 take the jump branch. For example, a
						// 10-unit glyph travel jumps and nudges, a 3-unit glyph travel prints
						// along the move, and any travel under 0.4 jumps.
						var shiftToMove = toMoveDistance > 6 && currentMode == ElementGenerator.PrintMode.GlyphWithPrinter;
						// If the movement distance is greater than 0.4mm, do a linear movement with the esque strip instead of immediate jump
						if (toMoveDistance >= 0.4 && !shiftToMove)
						{
							// Strip branch: DPI, queued image and marker on come before the move,
							// so the image is laid along the travel itself.
							SetPrinterDpi(commandState, result);
							result.Add(GetCommandString(PrintQueuedImageInstruction, esqueImageId));
							MarkerOn(commandState, result);
							result.AddRange(GetMoveToInstructions(pos.X, pos.Y));
						}
						else
						{
							// Jump branch: the move happens first, then the image is queued and
							// marked in place with a 0.2 nudge in +X and back, for example (50,
							// 20) to (50.2, 20) and back to (50, 20).
							result.AddRange(GetMoveToInstructions(pos.X, pos.Y));
							SetPrinterDpi(commandState, result);
							result.Add(GetCommandString(PrintQueuedImageInstruction, esqueImageId));
							MarkerOn(commandState, result);
							// InternalAddToolParamStr reads CurrentTool.ProcessType, so the
							// entity's tool is swapped in for that call and the original tool is
							// restored after the nudge.
							var originalTool = commandState.CurrentTool;

							// Set the max printer speed to produce a clean edge
							commandState.CurrentTool = currentEntityTool;
							AddPrinterToolParameterString(commandState, result, currentMaxFeedRate, PrinterElement.TextElement);
							var orig = pos;
							var shiftedPos = orig + new Point2d(0.2, 0);
							result.AddRange(GetMoveToInstructions(shiftedPos.X, shiftedPos.Y));
							result.AddRange(GetMoveToInstructions(orig.X, orig.Y));
							commandState.CurrentTool = originalTool;
						}

						// Both branches end with the marker off, leaving the head positioned at
						// the entity start.
						MarkerOff(commandState, result);
					}
					else
					{
						result.AddRange(GetMoveToInstructions(pos.X, pos.Y));
					}

					// Prevent restarting once already down when printing
					if (currentEntityTool == commandState.CurrentTool)
					{
						// An inkjet head that stayed down within range is not lowered again;
						// continuous-contact tools always are.
						if (IsContinuousContactTool(currentEntityTool) || !commandsContainToolDown)
							result.AddRange(GetToolDownInstruction(toolIndex));

						if (linePassIsGlyphing)
						{
							// Only the first glyph half queues its image again; both halves switch
							// the marker on.
							if (isDrawingFirstHalf)
								result.Add(GetCommandString(PrintQueuedImageInstruction, -5));

							MarkerOn(commandState, result);
						}
					}

					// Non-printing travels leave the last print mode in place, so it carries
					// across cutting entities.
					if (currentMode != ElementGenerator.PrintMode.NotPrinting)
						commandState.LastElementMode = currentMode;
				}

				// Selection is compared against the previous tool, because the state is not
				// updated until after this block.
				if (currentEntityTool != commandState.CurrentTool)
				{
					result.Add(GetComment($"Selecting New Tool: {currentEntityTool.Name}"));

					// cutter_select is sent only for process types that support several mount
					// points, and only when the index actually changes.
					if (currentEntityTool.ProcessType.SupportsMultiMountPoints() && commandState.CurrentToolIndex != currentToolIndex)
					{
						commandState.CurrentToolIndex = currentToolIndex;
						result.Add(GetCommandString("cutter_select", currentToolIndex));
					}

					if (IsContinuousContactTool(currentEntityTool))
					{
						result.AddRange(GetToolDownInstruction(currentToolIndex));
					}
					else if (isPrinting)
					{
						// A newly selected inkjet tool sets DPI and lowers. Unless text is
						// pending, it also queues image -5 and starts marking; pending text is
						// handled by GetPrinterPlotInstructions instead.
						SetPrinterDpi(commandState, result);
						result.AddRange(GetToolDownInstruction(currentToolIndex));
						if (commandState.PrinterTextInfo == null)
						{
							result.Add(GetCommandString(PrintQueuedImageInstruction, -5));
							MarkerOn(commandState, result);
						}
					}
					else if (currentEntityTool is InkjetTool inkjetTool)
					{
						var dotScaleDpi = inkjetTool.DotsPerInch;
						if (!commandState.DotScaleDPI.Equals(dotScaleDpi))
						{
							commandState.DotScaleDPI = dotScaleDpi;
							// dot_scale is DPI times 0.0001, so 300 DPI sends 0.03. It is sent
							// only when the cached DPI changes.
							result.Add(GetCommandString("dot_scale", dotScaleDpi * 0.0001));
						}

						result.AddRange(GetToolDownInstruction(currentToolIndex));
						MarkerOn(commandState, result);
					}
				}

				// The state now reflects the entity's tool, and toolIndex is switched to it for
				// the commands that follow.
				commandState.CurrentTool = currentEntityTool;
				commandState.CurrentToolIndex = currentToolIndex;
				toolIndex = currentToolIndex;

				// Under a punch process only notch primitives emit a command; other entities
				// produce nothing and leave the position unchanged.
				if (commandState.CurrentTool.ProcessType == ProcessType.Punch)
				{
					if (entity is NotchPrimitive notchEntity)
					{
						double notchFlAngle = notchEntity.Angle;
						// Negative angles are brought into [0, 2π) and sent as a fraction of a
						// full turn. For example, -π/2 becomes 3π/2 and is sent as 0.75.
						if (notchFlAngle < 0)
							notchFlAngle += CallabexMath.TwoPi;

						result.Add(GetCommandString("u_notch", toolIndex, notchFlAngle / CallabexMath.TwoPi));

						commandState.CurrentPosition = pos;
					}
				}
				else
				{
					// The shifted clone is plotted. The glyph flag is saved so the next travel
					// knows to switch the marker off first.
					result.AddRange(GetEntityPlotInstructions(preEntity, toolIndex, commandState, jobOptions));
					commandState.PreviousEntityIsGlyphing = linePassIsGlyphing;
				}
			}

			if (includeStartAndEndPatternMarkers)
				result.AddRange(GetPatternEndInstructions(entities.PatternInfo.Id, entities.PatternInfo.PatternName, commandState.Plotter.SupportsBeginEndPattern));

			return new GetInstructionsResult(result, commandState.CurrentTool, commandState.CurrentMaxSpeed, commandState.CurrentPosition);
		}
		
		/// <summary>
		/// DPI is 600 when output goes to a file or no PrinterInfo is set; otherwise the printer's
		/// DPI is used. dot_scale is sent only when the cached DPI changes, for example 600 to
		/// 0.06.
		/// </summary>
		private void SetPrinterDpi(CommandState commandState, List<string> result)
		{
			double dpi = 600; // Default to 600 DPI, technically could be anything really
			if (commandState.Driver != PlotToFile)
			{
				var info = commandState.PrinterInfo;
				if (info != null)
				{
					dpi = info.DPI;
				}
			}

			if (!commandState.DotScaleDPI.Equals(dpi))
			{
				commandState.DotScaleDPI = dpi;
				result.Add(GetCommandString("dot_scale", dpi * 0.0001));
			}
		}

		/// <summary>
		/// Every move, including travel, tool-change moves and cutting lines, is a single ufacut
		/// command.
		/// </summary>
		public override IEnumerable<string> GetMoveToInstructions(double x, double y)
		{
			yield return GetCommandString("ufacut", x, y);
		}

		public override IEnumerable<string> GetMoveToInstructions(Point2d p)
		{
			return GetMoveToInstructions(p.X, p.Y);
		}

		/// <summary>
		/// A tool-change position is reached with a plain move.
		/// </summary>
		public override IEnumerable<string> GetToolChangeInstructions(double x, double y)
		{
			return GetMoveToInstructions(x, y);
		}

		/// <summary>
		/// Curve speed falls back to free speed when the plotter's curve speed is infinite, and
		/// acceleration comes from the job options, capped by the plotter. Each case skips
		/// zero-length geometry with a comment, sets CurrentMaxSpeed, and then needs
		/// AddToolParameterString to accept the length before it emits the motion and updates the
		/// position. Continuous cases cast the current tool to ContinuousTool to read its material
		/// speed.
		/// </summary>
		private IEnumerable<string> GetEntityPlotInstructions(Entity entity, int currentToolIndex, CommandState commandState, IJobOptions jobOptions)
		{
			PositiveDouble maxCurveSpeed = !double.IsPositiveInfinity(commandState.Plotter.MaxCurveSpeed) ? commandState.Plotter.MaxCurveSpeed : commandState.Plotter.MaxFreeSpeed;
			var maxAcceleration = new PositiveDouble(jobOptions.GetMaximumPlotterAcceleration(commandState.Plotter.MaxAcceleration));

			var outstring = new List<string>();
			switch (entity)
			{
			case ArcEntity arcEntity:
				{
					var entityArcLength = arcEntity.GetArcLength();
					if (arcEntity.Radius <= 0 || entityArcLength <= 0)
					{
						outstring.Add(GetComment("skipped Arc with 0 radius or length"));
						return outstring;
					}
					outstring.Add(GetComment("Arc"));

					// Arc speed is limited by its radius through GetMaxCurveSpeed, and the
					// acceleration factor is taken from the arc length.
					commandState.CurrentMaxSpeed = GetMaxCurveSpeed(new PositiveDouble(arcEntity.Radius), maxCurveSpeed, maxAcceleration, ((ContinuousTool)commandState.CurrentTool).GetMaxSpeed(commandState.CurrentMaterial.Template));
					if (AddToolParameterString(commandState, outstring, maxCurveSpeed, maxAcceleration, commandState.CurrentMaxSpeed, entityArcLength, entity.GetType()))
					{
						// ufarc sends center, radius and start and end angles converted to
						// degrees.
						outstring.Add(GetCommandString("ufarc", arcEntity.Center.X, arcEntity.Center.Y, arcEntity.Radius, Degrees.FromNative(arcEntity.StartAngle), Degrees.FromNative(arcEntity.EndAngle)));
						commandState.CurrentPosition = arcEntity.End;
					}
					else
					{
						outstring.Add(GetComment("skipped Arc with too short length"));
					}
				}
				break;
			case CircleEntity circleEntity:
				{
					var entityArcLength = circleEntity.GetArcLength();
					if (circleEntity.Radius <= 0 || entityArcLength <= 0)
					{
						outstring.Add(GetComment("skipped Circle with 0 radius or length"));
						return outstring;
					}
					outstring.Add(GetComment("Circle"));

					commandState.CurrentMaxSpeed = GetMaxCurveSpeed(new PositiveDouble(circleEntity.Radius), maxCurveSpeed, maxAcceleration, ((ContinuousTool)commandState.CurrentTool).GetMaxSpeed(commandState.CurrentMaterial.Template));
					if (AddToolParameterString(commandState, outstring, maxCurveSpeed, maxAcceleration, commandState.CurrentMaxSpeed, entityArcLength, entity.GetType()))
					{
						// A circle's end angle comes from EndAngleUsingStartVevtor rather than a
						// stored end angle.
						outstring.Add(GetCommandString("ufarc", circleEntity.Center.X, circleEntity.Center.Y, circleEntity.Radius, Degrees.FromNative(circleEntity.Geometry.StartAngle), Degrees.FromNative(circleEntity.Geometry.EndAngleUsingStartVevtor)));
						commandState.CurrentPosition = circleEntity.End;
					}
					else
					{
						outstring.Add(GetComment("skipped Circle with too short length"));
					}
				}
				break;
			case BezierEntity bezierEntity:
				{
					if (bezierEntity.Geometry.GetArcLength() <= 0)
					{
						outstring.Add(GetComment("skipped Bezier with 0 length"));
						return outstring;
					}
					outstring.Add(GetComment("Bezier"));
					Tuple<IEnumerable<string>, PositiveDouble> results = GetBezierPlotInstructions(commandState, bezierEntity.Geometry, maxCurveSpeed, maxAcceleration, ((ContinuousTool)commandState.CurrentTool).GetMaxSpeed(commandState.CurrentMaterial.Template));
					outstring.AddRange(results.Item1);
					commandState.CurrentMaxSpeed = results.Item2;
					commandState.CurrentPosition = bezierEntity.End;
				}
				break;
			case SplineEntity splineEntity:
				{
					// An over-long spline is split into nearly equal pieces. For example, 25
					// points with a limit of 10 gives 25/10+1 = 3 pieces of 25/3 = 8 points, so it
					// splits at indices 8 and 16, which are t = 8/24 and 16/24. Each piece is
					// plotted by recursion.
					if (splineEntity.Geometry.GetControlPointCount() > commandState.Plotter.MaxPointsPerSpline)
					{
						int numSplines = (splineEntity.Geometry.GetControlPointCount() / commandState.Plotter.MaxPointsPerSpline) + 1;
						int maxPtsPerSpline = splineEntity.Geometry.GetControlPointCount() / numSplines;

						var splitIndices = new int[numSplines - 1];
						for (int i = 0; i < numSplines - 1; i++)
						{
							splitIndices[i] = (i + 1) * maxPtsPerSpline;
						}

						// A spline's t runs evenly over its segments, so point index i sits at i / (count - 1).
						EntitySplitResult splitResult = splineEntity.Split(splitIndices.Select(index => (double)index / (splineEntity.Geometry.GetControlPointCount() - 1)).ToArray(), Entity.JoinTolerance);

						outstring.Add(GetComment($"Splitting spline with {splineEntity.Geometry.GetControlPointCount()} points into {numSplines} splines"));

						foreach (ContinuousEntity split in splitResult.Result)
						{
							outstring.AddRange(GetEntityPlotInstructions(split, currentToolIndex, commandState, jobOptions));
						}

						//leave plot function
						return outstring;
					}

					// The Spline comment is written before the length check, so a zero-length
					// spline leaves both comments.
					outstring.Add(GetComment("Spline"));
					if (splineEntity.GetArcLength() <= 0)
					{
						outstring.Add(GetComment("skipped Spline with 0 length"));
						return outstring;
					}
					Tuple<IEnumerable<string>, PositiveDouble> results = GetSplinePlotInstructions(commandState, splineEntity.Geometry, maxCurveSpeed, maxAcceleration, ((ContinuousTool)commandState.CurrentTool).GetMaxSpeed(commandState.CurrentMaterial.Template));
					outstring.AddRange(results.Item1);
					commandState.CurrentMaxSpeed = results.Item2;
					commandState.CurrentPosition = splineEntity.End;
				}
				break;
			case BezierGroupEntity bezierGroupEntity:
				if (bezierGroupEntity.Geometry.GetArcLength() <= 0)
				{
					outstring.Add(GetComment("skipped BezierGroup with 0 length"));
					return outstring;
				}

				outstring.Add(GetComment("BezierGroup"));

				Tuple<IEnumerable<string>, PositiveDouble> result = GetBezierPlotInstructions(commandState, bezierGroupEntity.Geometry, maxCurveSpeed, maxAcceleration, ((ContinuousTool)commandState.CurrentTool).GetMaxSpeed(commandState.CurrentMaterial.Template));
				outstring.AddRange(result.Item1);
				commandState.CurrentMaxSpeed = result.Item2;
				commandState.CurrentPosition = bezierGroupEntity.End;
				break;
			case EllipseEntity ellipseEntity:
				{
					// An ellipse is converted to a Bezier group and then plotted the same way as a
					// group.
					BezierGroup2d ellipseBezier = EntityToBezierConverter.BezierFromEllipse(ellipseEntity.Geometry);
					if (ellipseBezier.GetArcLength() <= 0)
					{
						outstring.Add(GetComment("skipped Ellipse with 0 length"));
						return outstring;
					}
					outstring.Add(GetComment("Ellipse"));

					Tuple<IEnumerable<string>, PositiveDouble> results = GetBezierPlotInstructions(commandState, ellipseBezier, maxCurveSpeed, maxAcceleration, ((ContinuousTool)commandState.CurrentTool).GetMaxSpeed(commandState.CurrentMaterial.Template));
					outstring.AddRange(results.Item1);
					commandState.CurrentMaxSpeed = results.Item2;
					commandState.CurrentPosition = ellipseBezier.End;
					break;
				}
			case NotchPrimitive notch:
				{
					var entityArcLength = notch.GetArcLength();
					if (entityArcLength <= 0)
					{
						outstring.Add(GetComment("skipped NotchLine with 0 length"));
						return outstring;
					}
					outstring.Add(GetComment("NotchLine"));
					// Straight paths take the lower of tool speed and curve speed, with no radius
					// limit.
					commandState.CurrentMaxSpeed = new PositiveDouble(Math.Min(((ContinuousTool)commandState.CurrentTool).GetMaxSpeed(commandState.CurrentMaterial.Template), maxCurveSpeed));

					if (AddToolParameterString(commandState, outstring, maxCurveSpeed, maxAcceleration, commandState.CurrentMaxSpeed, entityArcLength, entity.GetType()))
					{
						outstring.AddRange(GetMoveToInstructions(notch.Terminus));
						commandState.CurrentPosition = notch.Terminus;
					}
					else
					{
						outstring.Add(GetComment("skipped NotchLine with a too short length"));
					}
				}
				break;
			case AlignLineEntity alignLine:
				{
					var entityArcLength = alignLine.GetArcLength();
					if (entityArcLength <= 0)
					{
						outstring.Add(GetComment("skipped FramingAlignLine with 0 length"));
						return outstring;
					}
					outstring.Add(GetComment("FramingAlignLine"));
					commandState.CurrentMaxSpeed = new PositiveDouble(Math.Min(((ContinuousTool)commandState.CurrentTool).GetMaxSpeed(commandState.CurrentMaterial.Template), maxCurveSpeed));

					if (AddToolParameterString(commandState, outstring, maxCurveSpeed, maxAcceleration, commandState.CurrentMaxSpeed, entityArcLength, entity.GetType()))
					{
						outstring.AddRange(GetMoveToInstructions(alignLine.End));
						commandState.CurrentPosition = alignLine.End;
					}
					else
					{
						outstring.Add(GetComment("skipped FramingAlignLine with a too short length"));
					}
				}
				break;
			case LineEntity lineEntity:
				{
					var entityArcLength = lineEntity.GetArcLength();
					if (entityArcLength <= 0)
					{
						outstring.Add(GetComment("skipped Line with 0 length"));
						return outstring;
					}
					outstring.Add(GetComment("Line: " + lineEntity.PersistentId));
					commandState.CurrentMaxSpeed = new PositiveDouble(Math.Min(((ContinuousTool)commandState.CurrentTool).GetMaxSpeed(commandState.CurrentMaterial.Template), maxCurveSpeed));

					if (AddToolParameterString(commandState, outstring, maxCurveSpeed, maxAcceleration, commandState.CurrentMaxSpeed, entityArcLength, entity.GetType()))
					{
						outstring.AddRange(GetMoveToInstructions(lineEntity.End));
						commandState.CurrentPosition = lineEntity.End;
					}
					else
					{
						outstring.Add(GetComment("skipped Line with a length that was too short"));
					}
				}
				break;
			case PointEntity pointEntity:
				{
					// A punch tool sends u_punch with its index, and a drill tool sends air_drill
					// with its dwell time. Other tools send nothing, but the position still moves
					// to the point's center. No tool parameters are sent for points.
					Tool currentTool = commandState.CurrentTool;
					if (currentTool != null)
					{
						switch (currentTool)
						{
						case PunchTool _:
							outstring.Add(GetComment("Punch"));
							outstring.Add(GetCommandString("u_punch", currentToolIndex));
							break;
						case DrillTool drillTool:
							DrillTool drill = drillTool;
							outstring.Add(GetComment("Air Drill"));
							outstring.Add(GetCommandString("air_drill", drill.DwellTime));
							break;
						}
					}

					commandState.CurrentPosition = pointEntity.Center;
					break;
				}
			case RectangleEntity rectangleEntity:
				{
					Poly2d poly = rectangleEntity.GetPoly(new PositiveDouble(1));
					// One zero-length side drops the whole rectangle. Otherwise each side gets its
					// own acceleration factor based on its length.
					if (poly.Segments.Any(segment => segment.Length <= 0))
					{
						outstring.Add(GetComment("skipped Rectangle containing segment with 0 length"));
						return outstring;
					}

					outstring.Add(GetComment("Rectangle"));
					commandState.CurrentMaxSpeed = new PositiveDouble(Math.Min(((ContinuousTool)commandState.CurrentTool).GetMaxSpeed(commandState.CurrentMaterial.Template), maxCurveSpeed));

					foreach (Line2d segment in poly.Segments)
					{
						var entityArcLength = segment.Length;
						if (AddToolParameterString(commandState, outstring, maxCurveSpeed, maxAcceleration, commandState.CurrentMaxSpeed, entityArcLength, entity.GetType()))
						{
							outstring.AddRange(GetMoveToInstructions(segment.B));
							commandState.CurrentPosition = segment.B;
						}
						else
						{
							outstring.Add(GetComment("skipped Rectangle containing segment with a too short length"));
						}
					}
				}
				break;
			case PolyEntity polyEntity:
				{
					outstring.Add(GetComment("Polyline"));
					commandState.CurrentMaxSpeed = new PositiveDouble(Math.Min(((ContinuousTool)commandState.CurrentTool).GetMaxSpeed(commandState.CurrentMaterial.Template), maxCurveSpeed));

					foreach (Line2d segment in polyEntity.Geometry.Segments)
					{
						var entityArcLength = segment.Length;
						// Segments under 0.01 are skipped with a comment and their endpoints are
						// not visited. The position is still set to the poly's end afterwards.
						if (entityArcLength >= 0.01)
						{
							AddToolParameterString(commandState, outstring, maxCurveSpeed, maxAcceleration, commandState.CurrentMaxSpeed, segment.Length, entity.GetType());
							outstring.AddRange(GetMoveToInstructions(segment.B));
						}
						else
						{
							outstring.Add(GetComment("skipped a Line Segment with a too short length"));
						}
					}

					commandState.CurrentPosition = polyEntity.End;
					break;
				}
			case IDiscreteTextEntity text:
			{
				// Inkjet text with pending PrinterTextInfo is printed, and the pending info is
				// then cleared so the next inkjet selection queues its own image again. In any
				// other case only a comment is written.
				if (commandState.CurrentTool.ProcessType == ProcessType.Inkjet && (object)commandState.PrinterTextInfo != null)
				{
					var printerResult = GetPrinterPlotInstructions(text, commandState);
					outstring.AddRange(printerResult.Item1);
					commandState.CurrentMaxSpeed = printerResult.Item2;
					commandState.CurrentPosition = printerResult.Item3;
					commandState.PrinterTextInfo = null;
					return outstring;
				}
				outstring.Add(GetComment("Tried to plot text to file. Should be handled in GetEntityRepresentations."));
				return outstring;
			}
			default:
				outstring.Add(GetComment($"Tried to plot unknown entity type: {entity}"));
				break;
			}

			return outstring;
		}


		/// <summary>
		/// BZ2 takes start, start handle, end handle and end, each as an X, Y pair.
		/// </summary>
		private string GetBezierPlotInstructions(Bezier2d geometry)
		{
			return GetCommandString("BZ2", geometry.Start.X, geometry.Start.Y, geometry.StartHandle.X, geometry.StartHandle.Y, geometry.EndHandle.X, geometry.EndHandle.Y, geometry.End.X, geometry.End.Y);
		}

		//Calculates the accelleration capabilities of the plotter according to our position controller scale factor and gantry speed
		private Tuple<IEnumerable<string>, PositiveDouble> GetBezierPlotInstructions(CommandState commandState, Bezier2d geometry, PositiveDouble maxCurveSpeed, PositiveDouble maxAcceleration, PositiveDouble maxToolSpeed)
		{
			var result = new List<string>();
			// The average radius is made absolute and clamped to at least 0.01, so a nearly
			// straight curve with radius 0 still yields a finite speed. Tool parameters use the
			// curve's full length.
			PositiveDouble newMaxSpeed = GetMaxCurveSpeed(new PositiveDouble(Math.Max(Math.Abs(geometry.AverageRadiusForPlotting()), 0.01)), maxCurveSpeed, maxAcceleration, maxToolSpeed);
			if (AddToolParameterString(commandState, result, maxCurveSpeed, maxAcceleration, newMaxSpeed, geometry.GetArcLength(), typeof(BezierEntity)))
			{
				result.Add(GetBezierPlotInstructions(geometry));
			}
			else
			{
				result.Add(GetComment("skipped Bezier with a too short length"));
			}

			return new Tuple<IEnumerable<string>, PositiveDouble>(result, newMaxSpeed);
		}

		/// <summary>
		/// The first curve sends tool_params with the whole group's length as its acceleration
		/// basis, and later curves send only tool_speeds. Each tool_speeds also updates the cached
		/// speed, so a later tool_params comparison sees it. Because the length check uses the
		/// group length, a rejected first curve means every curve is rejected. An empty group
		/// returns maxToolSpeed.
		/// </summary>
		private Tuple<IEnumerable<string>, PositiveDouble> GetBezierPlotInstructions(CommandState commandState, BezierGroup2d geometry, PositiveDouble maxCurveSpeed, PositiveDouble maxAcceleration, PositiveDouble maxToolSpeed)
		{
			var result = new List<string>();
			var newMaxSpeed = maxToolSpeed;

			bool first = true;
			foreach (Bezier2d bezier in geometry.Curves.Cast<Bezier2d>())
			{
				newMaxSpeed = GetMaxCurveSpeed(new PositiveDouble(Math.Max(Math.Abs(bezier.AverageRadiusForPlotting()), 0.01)), maxCurveSpeed, maxAcceleration, maxToolSpeed);
				if (first)
				{
					if (!AddToolParameterString(commandState, result, maxCurveSpeed, maxAcceleration, newMaxSpeed, geometry.GetArcLength(), typeof(BezierEntity)))
					{
						result.Add(GetComment("skipped Bezier segment with a too short length"));
						continue;
					}

					first = false;
				}
				else
				{
					result.Add(GetCommandString("tool_speeds", (double)newMaxSpeed));
					commandState.ToolParamsCurrentSpeed = (double)newMaxSpeed;
				}

				result.Add(GetBezierPlotInstructions(bezier));
			}

			return new Tuple<IEnumerable<string>, PositiveDouble>(result, newMaxSpeed);
		}

		/// <summary>
		/// Open and closed splines send different start_spline arguments. The first accepted curve
		/// adds its start point, and every accepted curve adds its end point: three curves give
		/// four ufspline_pt lines. end_spline is always sent, even if every curve was skipped.
		/// </summary>
		private Tuple<IEnumerable<string>, PositiveDouble> GetSplinePlotInstructions(CommandState commandState, Spline2d spline, PositiveDouble maxCurveSpeed, PositiveDouble maxAcceleration, PositiveDouble maxToolSpeed)
		{
			var result = new List<string>();
			var newMaxSpeed = maxToolSpeed;

			bool first = true;
			result.Add(GetCommandString("start_spline", (spline.IsClosed) ? "0" : "3"));
			foreach (Bezier2d bezier in spline.Curves.Cast<Bezier2d>())
			{
				newMaxSpeed = GetMaxCurveSpeed(new PositiveDouble(Math.Max(Math.Abs(bezier.AverageRadiusForPlotting()), 0.01)), maxCurveSpeed, maxAcceleration, maxToolSpeed);
				if (first)
				{
					if (!AddToolParameterString(commandState, result, maxCurveSpeed, maxAcceleration, newMaxSpeed, spline.GetArcLength(), typeof(SplineEntity)))
					{
						result.Add(GetComment("skipped spline segment with a too short length"));
						continue;
					}

					first = false;
					result.Add(GetCommandString("ufspline_pt", bezier.Start.X, bezier.Start.Y));
				}
				else
				{
					result.Add(GetCommandString("tool_speeds", (double)newMaxSpeed));
					commandState.ToolParamsCurrentSpeed = (double)newMaxSpeed;
				}
				result.Add(GetCommandString("ufspline_pt", bezier.End.X, bezier.End.Y));
			}

			result.Add("end_spline");

			return new Tuple<IEnumerable<string>, PositiveDouble>(result, newMaxSpeed);
		}

		/// <summary>
		/// Needs pending PrinterTextInfo and throws when its image codes are missing. Each image is
		/// queued and marked while the head moves to the character position. The first image sets
		/// text parameters at speed 5. Between images, both positions step 0.5 down in Y.
		/// </summary>
		private Tuple<IEnumerable<string>, PositiveDouble, Point2d> GetPrinterPlotInstructions(IDiscreteTextEntity entity, CommandState commandState)
		{
			if (commandState.PrinterTextInfo == null)
				throw new ArgumentException(nameof(commandState.PrinterTextInfo));

			if (!commandState.PrinterTextInfo.PrintingId.TryGetImageCodes(out var data))
			{
				Debugger.Break();
				throw new InvalidOperationException($"No printer image data for element: {commandState.PrinterTextInfo.PrintingId}");
			}

			var result = new List<string>();
			const double printerTextSpeed = 5;
			result.Add(GetComment("Text: " + entity.Text));

			Point2d printheadPosition = commandState.PrinterTextInfo.StartPosition;
			Point2d characterPosition = commandState.PrinterTextInfo.EndPosition;
			Point2d offset = new Point2d(0, -0.5);

			for (int printImageIndex = 0; printImageIndex < data.Count; ++printImageIndex)
			{
				result.Add(commandState.PrinterTextInfo.PrintingId.GetQueueImageDataString(printImageIndex));

				MarkerOn(commandState, result);
				if (printImageIndex == 0)
					AddPrinterToolParameterString(commandState, result, printerTextSpeed, PrinterElement.TextElement);

				result.AddRange(GetMoveToInstructions(characterPosition));
				MarkerOff(commandState, result);

				// The printhead offset advances every time, but the return move and the character
				// step happen only between images. For example, three images from end Y 10 print
				// at 10, 9.5 and 9, and 9 is returned.
				printheadPosition += offset;
				if (printImageIndex < data.Count - 1)
				{
					result.AddRange(GetMoveToInstructions(printheadPosition));
					characterPosition += offset;
				}
			}

			result.Add(GetComment("End Text"));

			return new Tuple<IEnumerable<string>, PositiveDouble, Point2d>(result, new PositiveDouble(printerTextSpeed), characterPosition);
		}

		/// <summary>
		/// Inkjet factors above 1.0 are clamped to 1.0. tool_params is sent only when element type,
		/// tool index, factor or speed differ from the cached values. For example, two lines in a
		/// row with the same factor and speed produce the command once.
		/// </summary>
		private void InternalAddToolParamStr(CommandState commandState, List<string> result, double accelerationFactor, double currentSpeed, int elementType)
		{
			// ExtraTech doesn't have a mode parameter for ToolParam commands (it seems to use the last given mode setting), so only include the
			// accelerationFactor value for the printhead
			if (commandState.CurrentTool.ProcessType == ProcessType.Inkjet && accelerationFactor > 1.0)
			{
				accelerationFactor = 1.0;
			}

			if (commandState.ToolParamsElementType != elementType ||
				commandState.ToolParamsToolIndex != commandState.CurrentToolIndex ||
				!commandState.ToolParamsAccelerationFactor.Equals(accelerationFactor) ||
				!commandState.ToolParamsCurrentSpeed.Equals(currentSpeed))
			{
				commandState.ToolParamsElementType = elementType;
				commandState.ToolParamsToolIndex = commandState.CurrentToolIndex;
				commandState.ToolParamsAccelerationFactor = accelerationFactor;
				commandState.ToolParamsCurrentSpeed = currentSpeed;
				result.Add(GetCommandString("tool_params", accelerationFactor, currentSpeed, elementType));
			}
		}

		/// <summary>
		/// Printer parameters always use element type 2, the same number that lines use in
		/// ToolParameterTypeMap.
		/// </summary>
		private void AddPrinterToolParameterString(CommandState commandState, List<string> result, double currentSpeed, PrinterElement element)
		{
			// Calculate the factor from the printer speed and set the appropriate acceleration factor for the entity type
			var factor = element == PrinterElement.TextElement ? MaxPrinterTextAccelFactor : MaxPrinterAccelFactor;
			InternalAddToolParamStr(commandState, result, factor, currentSpeed, 2);
		}

		/// <summary>
		/// Lengths under 0.01 return false with no output, and callers then skip the motion.
		/// Otherwise the factor comes from the lookup and the element type from the map. True is
		/// returned even when the cache suppressed the command.
		/// </summary>
		protected override bool AddToolParameterString(CommandState commandState, List<string> result, PositiveDouble maxCurveSpeed, PositiveDouble maxAcceleration, double currentSpeed, double segmentLength, Type entityType)
		{
			if (segmentLength < 0.01) //prevent overflow, [0,1] lookup table (low possibility) there is no value less than 0
			{
				return false;
			}

			double accelerationFactor = GetAccelerationFactor(maxCurveSpeed, maxAcceleration, segmentLength);
			int elementType = ToolParameterTypeMap[entityType];

			InternalAddToolParamStr(commandState, result, accelerationFactor, currentSpeed, elementType);

			return true;
		}

		/// <summary>
		/// With a null state an explicit rate is required, otherwise ArgumentException is thrown.
		/// With a state, the rate defaults to free speed and is stored as ToolParamsCurrentSpeed,
		/// so the next tool_params comparison sees it.
		/// </summary>
		protected override void AddFeedRateString(CommandState commandState, List<string> result, double? maxFeedRate = null)
		{
			// commandState is allowed to be null for this methods, having the overload is a very
			// easy way to be able to pass override max feed rate to the output command.
			double runningFeedRate;
			if (commandState == null)
			{
				if (!maxFeedRate.HasValue)
					throw new ArgumentException();

				runningFeedRate = maxFeedRate.Value;
			}
			else
			{
				runningFeedRate = maxFeedRate ?? commandState.Plotter.MaxFreeSpeed;
				commandState.ToolParamsCurrentSpeed = runningFeedRate;
			}

			result.Add(GetCommandString("feedrate", runningFeedRate));
		}

		/// <summary>
		/// The name argument is not used; only the index is sent.
		/// </summary>
		protected override IEnumerable<string> GetSelectToolInstruction(int toolIndex, string c)
		{
			var result = new List<string>();
			result.Add(GetCommandString("cutter_select", toolIndex));
			return result;
		}

		protected override IEnumerable<string> GetToolUpInstruction(int toolIndex)
		{
			var result = new List<string>();
			result.Add(GetCommandString("penup", toolIndex));
			return result;
		}

		protected override IEnumerable<string> GetToolDownInstruction(int toolIndex)
		{
			var result = new List<string>();
			result.Add(GetCommandString("pendown", toolIndex));
			return result;
		}

		/// <summary>
		/// Order: display speeds, job options when non-negative, then the start bounds as min X,
		/// min Y, max X, max Y.
		/// </summary>
		public override IEnumerable<string> GetPassHeader(int jobOptionValue, RectangularBounds maxStartBounds, double maxPlotSpeed, double maxCutSpeed, double maxFreeSpeed)
		{
			yield return GetCommandString("set_ps_display_speeds", maxPlotSpeed, maxCutSpeed, maxFreeSpeed);
			if (jobOptionValue >= 0)
				yield return GetCommandString("set_ps_job_options", jobOptionValue);
			yield return GetCommandString("max_start_bound", maxStartBounds.Min.X, maxStartBounds.Min.Y, maxStartBounds.Max.X, maxStartBounds.Max.Y);
		}

		/// <summary>
		/// Header order is display speeds, table width, nest name, optional project name, nest
		/// number, optional job options, start bounds, two ready-next lines, and then power levels
		/// only when enabled. An empty ready-next line sends its clear command instead of text.
		/// </summary>
		public override IEnumerable<string> GetJobHeader(double displayWidth, string currentNestName, string currentNestNumber, int jobOptionValue, RectangularBounds maxStartBounds, double maxPlotSpeed, double maxCutSpeed, double maxFreeSpeed, string firstLine, string secondLine, string projectName, PowerLevelSettings powerSettings)
		{
			yield return GetCommandString("set_ps_display_speeds", maxPlotSpeed, maxCutSpeed, maxFreeSpeed);
			yield return GetCommandString("set_ps_table_display_width", displayWidth);
			yield return GetUnformattedLegacyCommandString("set_ps_table_display_name", currentNestName);

			if (!string.IsNullOrEmpty(projectName))
				yield return GetUnformattedLegacyCommandString("set_ps_table_project_name", projectName);

			yield return GetUnformattedLegacyCommandString("set_ps_table_number", currentNestNumber);

			if (jobOptionValue >= 0)
				yield return GetCommandString("set_ps_job_options", jobOptionValue);

			yield return GetCommandString("max_start_bound", maxStartBounds.Min.X, maxStartBounds.Min.Y, maxStartBounds.Max.X, maxStartBounds.Max.Y);

			if (string.IsNullOrEmpty(firstLine))
				yield return "text_clear_RdyNxtInstr1";
			else
				yield return GetUnformattedLegacyCommandString("set_ready_next_line_1", firstLine);

			if (string.IsNullOrEmpty(secondLine))
				yield return "text_clear_RdyNxtInstr2";
			else
				yield return GetUnformattedLegacyCommandString("set_ready_next_line_2 ", secondLine);

			if (powerSettings != null && powerSettings.EnablePowerSettings)
			{
				yield return GetCommandString("set_us_power_level", powerSettings.MinimumPower, powerSettings.MaximumPower);
			}
		}

		/// <summary>
		/// Options add up as bit flags. For example, home when finished, cutoff enabled and not the
		/// first pass gives 1 + 4 + 32 = 37. Values 2 and 16 are never set here.
		/// </summary>
		public override int GetJobOptionValue(bool isConveyor, PlotOptions plotOptions, bool isFirstPass, bool startJobAtLocalHome, bool moreTablesAvailable)
		{
			var result = 0;
			if (plotOptions.ParkPosition == MachineParkOptions.HomeWhenFinished)
				result += 1;
			if (plotOptions.IsCutoffEnabled)
				result += 4;
			if (plotOptions.ManualFrameConvey && isConveyor)
				result += 8;
			if (!isFirstPass || startJobAtLocalHome)
				result += 32;
			if (!moreTablesAvailable && !plotOptions.ClosePlotDialogOnJobComplete)
				result += 64;
			return result;
		}

		public override void AddFlushPlot(List<string> commands)
		{
			commands.Add(FlushPlotCommand);
		}

		private static double GetAccelerationFactor(PositiveDouble maxCurveSpeed, PositiveDouble maxAcceleration, double segmentLength)
		{
			// Speed over acceleration is the time to reach speed. Multiplying acceleration by that
			// time squared gives v²/a, the distance scale the segment length is measured against.
			var calculatedMaxCurveSpeed = maxCurveSpeed / maxAcceleration; // This is in seconds
			var weightedMaxAcceleration = maxAcceleration * Math.Pow(calculatedMaxCurveSpeed, 2); // Set the overall acceleration
			var lookUpValue = segmentLength / weightedMaxAcceleration;
			// Out-of-range ratios are returned before indexing, so the +1 index below never passes
			// the last entry.
			if (lookUpValue < 0)
				return 0;
			if (lookUpValue >= 1)
				return 1;

			var maxIndex = AccelerationLookup.Length - 1;
			// The table has 101 entries, so maxIndex is 100. For example, speed 500 and
			// acceleration 10000 give a scale of 25; a 6-unit segment gives 0.24, index 24, and a
			// value interpolated between entries 24 and 25.
			var lookUpIndex = (uint)Math.Floor(lookUpValue * maxIndex);

			var a = new Point2d(lookUpIndex / (double)maxIndex, AccelerationLookup[lookUpIndex]);
			var b = new Point2d((lookUpIndex + 1) / (double)maxIndex, AccelerationLookup[lookUpIndex + 1]);

			var ab = b - a;

			// Use the slope of the found point to determine the between-index interpolated acceleration factor
			return (ab.Y / ab.X) * (lookUpValue - a.X) + a.Y;
		}

		// Firmware applies additional scaling to speed and acceleration based on arc radius
		// Mimic that behavior to know the resulting speed
		private static PositiveDouble GetMaxCurveSpeed(PositiveDouble radius, PositiveDouble maxCurveSpeed, PositiveDouble maxAcceleration, PositiveDouble maxToolSpeed)
		{
			// The first limit is the square root of radius times acceleration, a centripetal
			// limit. For example, radius 4 and acceleration 10000 give 200, the 4πr cap of about
			// 50.3 applies, and then the lower of tool and curve speed wins.
			var circularMaxSpeed = Math.Sqrt(radius * maxAcceleration);
			var pathLengthMaxSpeed = 4 * Math.PI * radius; //Circumference here applies to Path Length not Radius * 2Pi
			circularMaxSpeed = Math.Min(circularMaxSpeed, pathLengthMaxSpeed);
			return new PositiveDouble(Math.Min(circularMaxSpeed, Math.Min(maxToolSpeed, maxCurveSpeed)));
		}

		protected override IEnumerable<string> GetCutOffLineInstructions(CommandState commandState, PlotOptions plotOptions, Point2d localOrigin, double materialWidth, Tool cutoffTool, int cutoffToolIndex, Point2d cutoffMountPointOffset, double xPosCutEdge, Point2d finalLocation)
		{
			// The cutoff is a vertical line at the cut edge spanning the material width, shifted
			// by the cutoff mount offset.
			Line2d cutoffLine = new Line2d(xPosCutEdge, localOrigin.Y, xPosCutEdge, localOrigin.Y + materialWidth);
			cutoffLine -= cutoffMountPointOffset;

			// Table height comes from queried machine info when supported and from the plotter
			// width otherwise. A line reaching it is trimmed to 0.01 below it.
			double initTableHeight = commandState.Plotter.IsQueryMachineSupported ? commandState.Plotter.MachineInfo.TableWidth : (double)commandState.Plotter.Width;

			if (cutoffLine.B.Y >= initTableHeight)
				cutoffLine = new Line2d(cutoffLine.A.X, cutoffLine.A.Y, cutoffLine.B.X, initTableHeight - 0.01);

			var result = new List<string> { GetComment("CutOffLine") };
			string toolParamString = string.Empty;

			PositiveDouble maxFeedRate = double.IsPositiveInfinity(commandState.Plotter.MaxCurveSpeed) ? commandState.Plotter.MaxFreeSpeed : commandState.Plotter.MaxCurveSpeed;
			double maxPlotSpeed = Math.Min(((ContinuousTool)cutoffTool).GetMaxSpeed(commandState.CurrentMaterial.Template), maxFeedRate);
			var tempList = new List<string>();
			// Parameters are built into a scratch list and only the first string is reused for
			// each cut. If the cache suppresses the command, the string stays empty and no
			// parameters are sent, although the cache has already been updated.
			AddToolParameterString(commandState, tempList, maxFeedRate, commandState.Plotter.MaxAcceleration, maxPlotSpeed, cutoffLine.Length, typeof(LineEntity));
			if (tempList.Count > 0)
				toolParamString = tempList[0];

			// Cutoff travel runs at free speed, followed by normal_speeds.
			AddFeedRateString(commandState, result);
			result.Add("normal_speeds");

			if (plotOptions.CutoffIsCenterOut)
			{
				// Center-out cuts start at 33% of the top Y; for example, a top of 1500 starts at
				// 495. They cut up to B, then back down to A.
				var midPoint = new Point2d(cutoffLine.B.X, cutoffLine.B.Y * 0.33);
				result.AddRange(GetLineCutPlotInstructions(commandState, cutoffToolIndex, cutoffTool, midPoint, cutoffLine.B, toolParamString));

				// The state is set to the cutoff tool so the second half does not select it again,
				// and the feedrate is re-sent before that half.
				commandState.CurrentTool = cutoffTool;
				commandState.CurrentToolIndex = cutoffToolIndex;
				AddFeedRateString(commandState, result);

				result.AddRange(GetLineCutPlotInstructions(commandState, cutoffToolIndex, cutoffTool, midPoint, cutoffLine.A, toolParamString));
			}
			else
			{
				// The line is reversed when the last plotted point lies above its midpoint, so the
				// cut starts at the nearer end. For example, a top of 1800 with a final Y of 1200
				// starts at the top.
				if (finalLocation.Y > cutoffLine.B.Y / 2)
				{
					cutoffLine = new Line2d(cutoffLine.B, cutoffLine.A);
				}
				result.AddRange(GetLineCutPlotInstructions(commandState, cutoffToolIndex, cutoffTool, cutoffLine.A, cutoffLine.B, toolParamString));
			}

			return result;
		}

		/// <summary>
		/// Sequence: move to start, select the tool if needed, lower it, send optional parameters,
		/// cut to the end, and lift.
		/// </summary>
		protected IEnumerable<string> GetLineCutPlotInstructions(CommandState commandState, int cutoffToolIndex, Tool cutoffTool,
			Point2d startPoint, Point2d endPoint, string toolParamString)
		{
			var result = new List<string>();
			result.AddRange(GetMoveToInstructions(startPoint));

			if (cutoffTool != commandState.CurrentTool && commandState.CurrentToolIndex != cutoffToolIndex)
				result.AddRange(GetSelectToolInstruction(cutoffToolIndex, cutoffTool.Name));

			result.AddRange(GetToolDownInstruction(cutoffToolIndex));

			if (!string.IsNullOrEmpty(toolParamString))
				result.Add(toolParamString);

			result.AddRange(GetMoveToInstructions(endPoint));
			result.AddRange(GetToolUpInstruction(cutoffToolIndex));
			return result;
		}

		/// <summary>
		/// The file starts with a start marker and explanatory comments, and ends with a table-end
		/// line that carries its own comment.
		/// </summary>
		public override IEnumerable<string> GetPlotToFileStartCommands()
		{
			yield return "start_job_file";
			yield return GetComment("NOTE: this output does not include the instructions and logic to prompt the user for tool changes:");
			yield return GetComment("the current firmware interface does not support tool changes without interaction from the plotting host (e.g. PatternSmith).");
			yield return GetComment("This output is for diagnostic purposes only, and should never be sent directly to a plotter.");
			yield return "#EndTable " + GetComment("Disable execution (see above comment)");
		}

		/// <summary>
		/// Belt advance by distance, after the flush.
		/// </summary>
		public override IEnumerable<string> GetEndConveyorFrameInstruction(double conveyDistance)
		{
			yield return FlushPlotCommand;
			yield return GetCommandString("belt_advance", conveyDistance);
		}

		/// <summary>
		/// Conveyor frame end at a point with a convey distance, after the flush.
		/// </summary>
		public override IEnumerable<string> GetEndConveyorFrameInstruction(double x, double y, double conveyDistance)
		{
			yield return FlushPlotCommand;
			yield return GetCommandString("#endconveyorframe", x, y, conveyDistance);
		}

		public override IEnumerable<string> GetEndConveyorTableInstruction()
		{
			yield return FlushPlotCommand;
			yield return "#endtable";
		}

		public override IEnumerable<string> GetEndConveyorTableInstruction(double conveyDistance)
		{
			yield return FlushPlotCommand;
			yield return GetCommandString("#endconveyortable", conveyDistance);
		}

		/// <summary>
		/// Moves to the end point before flushing and ending the table; the other overloads send
		/// the flush first.
		/// </summary>
		public override IEnumerable<string> GetEndConveyorTableInstruction(double endPointX, double endPointY)
		{
			foreach (string command in GetMoveToInstructions(endPointX, endPointY))
				yield return command;

			yield return FlushPlotCommand;
			yield return "#endtable";
		}

		/// <summary>
		/// Flushes, advances the conveyor to the given point by the distance, and then ends the
		/// table.
		/// </summary>
		public override IEnumerable<string> GetEndConveyorTableInstruction(double endPointX, double endPointY, double conveyDistance)
		{
			yield return FlushPlotCommand;
			yield return GetCommandString("convey_advance", endPointX, endPointY, conveyDistance);
			yield return "#endtable";
		}
	}
}
