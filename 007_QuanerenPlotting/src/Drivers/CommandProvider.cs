/*
 * Abstract base for controller-specific command generators that turn a process tree of entities
 * into lines of controller instructions. GetCommands translates each leaf entity to the local
 * origin and, for cutting tools, adds or trims heel and toe extensions unless the entity joins
 * smoothly to its neighbour. It then builds one CommandState and sends the tree to per-pass
 * generation, which derived classes supply through GenerateTablePassInstructions. The CommandState
 * is shared by every pass, and the final tool, position and speed of each pass are copied back
 * into it. After plotting, the finalization mode picks the tail: a tool-change move, a cutoff line
 * with a park move, a return to origin, or nothing. Helper methods format commands, comments and
 * pattern brackets with the invariant culture.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Plotting;
using Quaneren.Core.Plotting.Printing;
using Quaneren.Core.Plotting.Sorting;
using Quaneren.MotionControl.Engine.ElementGeneration;
using Quaneren.Plotting.Info;
using Quaneren.Plotting.Plotters;
using Quaneren.Plotting.Sorting;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Quaneren.Plotting.Drivers
{
    /// <summary>
    /// The base class owns the shared workflow; derived classes supply the controller syntax
    /// (format strings, tool up/down, headers, conveyor endings) and the per-pass generator.
    /// </summary>
    public abstract class CommandProvider : ICommandProvider
    {
        #region Constants
        /// <summary>
        /// Keywords written as the first word of the pattern bracket lines produced by
        /// GetPatternStartInstructions and GetPatternEndInstructions.
        /// </summary>
        public const string StartPattern = "start_pattern";
        public const string EndPattern = "end_pattern";
        /// <summary>
        /// GetPrintImageDataCommand chooses between this keyword and QueueTextInstruction,
        /// depending on what the printer queue parser returns.
        /// </summary>
        public const string PrintQueuedImageInstruction = "print_qued";
        public const string QueueTextInstruction = "que_text";
        /// <summary>
        /// The marker keywords are private, so derived classes can only emit them through MarkerOn
        /// and MarkerOff, which keep IsMarkerOn in step with the output.
        /// </summary>
        private const string MarkerOffInstruction = "marker_off";
        private const string MarkerOnInstruction = "marker_on";
        #endregion
        #region Static Methods
        /// <summary>
        /// Adds marker_on only when the state says the marker is off, so repeated calls never emit
        /// duplicate instructions; the flag and the output change together.
        /// </summary>
        protected static void MarkerOn(CommandState commandState, List<string> result)
        {
            if (!commandState.IsMarkerOn)
            {
                commandState.IsMarkerOn = true;
                result.Add(MarkerOnInstruction);
            }
        }
        /// <summary>
        /// Mirror of MarkerOn: marker_off is added only on a true on-to-off change, and the flag is
        /// cleared at the same time.
        /// </summary>
        protected static void MarkerOff(CommandState commandState, List<string> result)
        {
            if (commandState.IsMarkerOn)
            {
                commandState.IsMarkerOn = false;
                result.Add(MarkerOffInstruction);
            }
        }

        #endregion
        /// <summary>
        /// GetCommands compares this with ControllerType.Quaneren to decide whether to emit the
        /// feed-rate preamble, normal_speeds and pickup_all_devices.
        /// </summary>
        public abstract ControllerType ControllerType { get; }

        /// <summary>
        /// Numeric format string that GetParameterString applies to float and double parameters
        /// only.
        /// </summary>
        protected abstract string ParameterStringFormat { get; }

        /// <summary>
        /// Composite format string that receives the command name as {0} and the space-joined
        /// parameter string as {1}.
        /// </summary>
        protected abstract string CommandStringFormat { get; }

        public abstract void SetLanguageVersion(int version);

        public abstract IEnumerable<string> GetMoveToInstructions(double x, double y);

        public abstract IEnumerable<string> GetMoveToInstructions(Point2d thePoint);

        public abstract IEnumerable<string> GetToolChangeInstructions(double x, double y);

        protected abstract bool AddToolParameterString(CommandState commandState, List<string> result, PositiveDouble maxCurveSpeed, PositiveDouble maxAcceleration, double currentSpeed, double segmentLength, Type entityType);

        /// <summary>
        /// GetConveyorJobHeader calls this with a null state and an explicit maxFeedRate, so
        /// implementations must handle a null commandState on that path.
        /// </summary>
        protected abstract void AddFeedRateString(CommandState commandState, List<string> result, double? maxFeedRate = null);

        protected abstract IEnumerable<string> GetSelectToolInstruction(int toolIndex, string toolName);

        protected abstract IEnumerable<string> GetToolUpInstruction(int toolIndex);

        protected abstract IEnumerable<string> GetToolDownInstruction(int toolIndex);

        public abstract IEnumerable<string> GetPlotToFileStartCommands();

        public abstract void AddFlushPlot(List<string> commands);

        /// <summary>
        /// The only per-pass generator, called by GetPlotInstructionsForTablePass after
        /// MountPointMap has been rebuilt for the pass; commandState arrives holding the position
        /// and tool left by the previous pass.
        /// </summary>
        protected abstract GetInstructionsResult GenerateTablePassInstructions(TablePass<Entity> node, CommandState commandState, IJobOptions jobOptions);

        public abstract IEnumerable<string> GetPassHeader(int jobOptionValue, RectangularBounds maxStartBounds, double maxPlotSpeed, double maxCutSpeed, double maxFreeSpeed);

        public abstract IEnumerable<string> GetJobHeader(double displayWidth, string currentNestName, string currentNestNumber, int jobOptionValue, RectangularBounds maxStartBounds, double maxPlotSpeed, double maxCutSpeed, double maxFreeSpeed, string firstLine, string secondLine, string projectName, PowerLevelSettings powerSettings);

        public abstract int GetJobOptionValue(bool isConveyor, PlotOptions plotOptions, bool isFirstPass, bool startJobAtLocalHome, bool moreTablesAvailable);

        /// <summary>
        /// Called by GetCutOffInstructions with the roll width, the cutoff tool's mount point index
        /// and offset, and the cut X position already placed past the nest.
        /// </summary>
        protected abstract IEnumerable<string> GetCutOffLineInstructions(CommandState commandState, PlotOptions plotOptions, Point2d localOrigin, double materialWidth, Tool cutoffTool, int cutoffToolIndex, Point2d cutoffMountPointOffset, double xPosCutEdge, Point2d finalLocation);

        public abstract IEnumerable<string> GetEndConveyorFrameInstruction(double conveyDistance);

        public abstract IEnumerable<string> GetEndConveyorFrameInstruction(double x, double y, double conveyDistance);

        public abstract IEnumerable<string> GetEndConveyorTableInstruction();

        public abstract IEnumerable<string> GetEndConveyorTableInstruction(double conveyDistance);

        public abstract IEnumerable<string> GetEndConveyorTableInstruction(double endPointX, double endPointY);

        public abstract IEnumerable<string> GetEndConveyorTableInstruction(double endPointX, double endPointY, double conveyDistance);

        /// <summary>
        /// Fixed Y coordinate used for the end-of-pass tool-change or move instructions and for
        /// parking beyond the nest.
        /// </summary>
        public double ToolChangeYPosition => 12;

        public PolarisDriver PlotToFile => null;

        /// <summary>
        /// Mutable state that one GetCommands call creates and threads through every pass, the
        /// cutoff and the marker helpers. Index fields use -1 to mean that nothing has been
        /// selected or emitted yet.
        /// </summary>
        public class CommandState
        {
            /// <summary>
            /// GetCommands sets this to -1 before plotting, so the first pass always starts with no
            /// tool selected.
            /// </summary>
            public int CurrentToolIndex = -1;
            public Tool CurrentTool;
            public Point2d CurrentPosition;
            public PositiveDouble CurrentMaxSpeed;

            public QuanerenRectangularPlotter Plotter;
            public PolarisDriver Driver;
            /// <summary>
            /// Starts at the zero vector and is reset to it after each pass by
            /// GetPlotInstructionsForTablePass.
            /// </summary>
            public Point2d CurrentThetaVector = ElementGenerator.GetZeroThetaVector();
            public double ToolParamsAccelerationFactor;
            public double ToolParamsCurrentSpeed;
            /// <summary>
            /// ToolParamsElementType and ToolParamsToolIndex record the last tool parameters
            /// emitted. GetCommands and GetCutOffInstructions set them back to -1, so the next
            /// element must emit its parameters again.
            /// </summary>
            public int ToolParamsElementType = -1;
            public int ToolParamsToolIndex = -1;
            public ToolMap ToolMap;
            public MaterialInstance CurrentMaterial;
            /// <summary>
            /// Left null by GetCommands and replaced at the start of every pass.
            /// GetCutOffInstructions adds the cutoff tool to it, so it must already be set when the
            /// cutoff runs.
            /// </summary>
            public Dictionary<Tool, MountPoint> MountPointMap;
            public bool IsMarkerOn;
            /// <summary>
            /// Copied from GetCommands' skipInitialMoveToElement argument.
            /// </summary>
            public bool SkipInitialMove;
            public ElementGenerator.PrintMode LastElementMode = ElementGenerator.PrintMode.NotPrinting;
            public double DotScaleDPI;
            public PrinterTextInformation PrinterTextInfo;
            /// <summary>
            /// Null whenever Driver is null.
            /// </summary>
            public PrinterInfo PrinterInfo => Driver?.PrinterInfo;
            public bool PreviousEntityIsGlyphing;
        }

        /// <summary>
        /// Calls the static PrintedTextUtilities.Reset. Overrides should call base so that this
        /// shared reset still happens.
        /// </summary>
        public virtual void Reset()
        {
            PrintedTextUtilities.Reset();
        }

        /// <summary>
        /// For GetCommandString("set_ps_cutoff_location", 2105.0), the name fills {0} and the
        /// double, formatted with ParameterStringFormat, fills {1}.
        /// </summary>
        public string GetCommandString(string command, params object[] parameters)
        {
            return string.Format(CultureInfo.InvariantCulture, CommandStringFormat, command, GetParameterString(parameters));
        }

        /// <summary>
        /// Joins the parameters with single spaces. Floats and doubles use ParameterStringFormat,
        /// and all values use the invariant culture, so the decimal separator stays '.' under any
        /// locale.
        /// </summary>
        protected string GetParameterString(params object[] parameters)
        {
            var result = string.Empty;
            for (var i = 0; i < parameters.Length; ++i)
            {

                // The separator depends on the text built so far, not on the index. A leading
                // value that formats as empty adds no space, while an empty value later in the
                // list still gets one.
                if (!string.IsNullOrEmpty(result))
                {
                    result += " ";
                }

                // With an int 2 and a double 3.5, and a ParameterStringFormat of "F3", the result
                // is "2 3.500".
                switch (parameters[i])
                {
                    case float floatParameter:
                        result += floatParameter.ToString(ParameterStringFormat, CultureInfo.InvariantCulture);
                        break;
                    case double doubleParameter:
                        result += doubleParameter.ToString(ParameterStringFormat, CultureInfo.InvariantCulture);
                        break;
                    default:
                        // Any other type, for example an int, decimal, string or Guid, goes
                        // through invariant composite formatting; a null value formats as an empty
                        // string.
                        result += FormattableStringFactory.Create("{0}", parameters[i]).ToString(CultureInfo.InvariantCulture);
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Comment lines for the controller start with a backtick followed by a space, for example
        /// "` Start Pass Component".
        /// </summary>
        public string GetComment(string comment)
        {
            return FormattableStringFactory.Create("` {0}", comment).ToString(CultureInfo.InvariantCulture);
        }

        #region Instructions
        /// <summary>
        /// The default returns -1 to mean that no time estimate is available; derived classes may
        /// override it.
        /// </summary>
        public virtual double GetTimeToPlot(IProcessTreeRoot<Entity> input, CommandState commandState, IJobOptions jobOptions, PlotOptions plotOptions, SortingOptions sortOptions)
        {
            return -1;
        }
        public GetInstructionsResult GetCommands(
            IProcessTreeRoot<Entity> input,
            QuanerenRectangularPlotter plotter,
            PolarisDriver driver,
            ToolMap toolMap,
            MaterialInstance currentMaterial,
            double nestedLength,
            Point2d localOrigin,
            Point2d startPoint,
            PlotOptions plotOptions,
            IJobOptions jobOptions,
            bool firstTableInJob,
            PolarisDriver.JobFinalizationMode finalizationMode,
            Tool cutOffTool,
            Point2d? endPointOverride = null,
            bool skipInitialMoveToElement = false)
        {
            var result = new List<string>();

            // input is the only argument checked for null; plotter, toolMap and currentMaterial
            // are dereferenced directly below.
            if (input == null)
            {
                throw new ArgumentNullException();
            }

            // This is the largest change of direction that still counts as a continuous cut:
            // 2·acos((R−c)/R) for minimum radius R and closeness c. For R = 1 and c = 0.01,
            // acos(0.99) ≈ 0.1415, giving about 0.283 rad (about 16°). When R ≤ 0 the limit is 0,
            // so no joint ever counts as continuous.
            var maximumAngleForContinuousCut = plotter.OverUnderCutMinRadius > 0 ? 2 * Math.Acos((plotter.OverUnderCutMinRadius - plotter.OverUnderCutCloseness) / plotter.OverUnderCutMinRadius) : 0;
            // Each fragment is rebuilt as a PlottableEntityCollection that keeps its PatternInfo.
            // Every entity expands to zero or more output entities, and GetOutputEntities is also
            // given the untransformed input so it can find each entity's neighbours.
            var translatedOutput = input.Transform(copyFragment => new PlottableEntityCollection(
                copyFragment.PatternInfo,
                copyFragment.SelectMany(
                  entity =>
                  GetOutputEntities(
                      entity,
                      localOrigin,
                      toolMap,
                      currentMaterial.Template,
                      input,
                      maximumAngleForContinuousCut,
                      plotter.MachineInfo.SupportsSteeredBeziers)),
                toolMap));

            // The state starts at the given start point with the plotter's free speed;
            // MountPointMap stays null until the first pass builds it.
            CommandState commandState = new CommandState
            {
                Plotter = plotter,
                Driver = driver,
                CurrentPosition = startPoint,
                CurrentMaxSpeed = plotter.MaxFreeSpeed,
                ToolMap = toolMap,
                CurrentMaterial = currentMaterial,
                SkipInitialMove = skipInitialMoveToElement
            };


            // The preamble runs on the first table of a job and for every non-conveyor mode. Later
            // conveyor tables skip the feed rate and normal_speeds.
            if (firstTableInJob || (finalizationMode != PolarisDriver.JobFinalizationMode.ConveyorFrame && finalizationMode != PolarisDriver.JobFinalizationMode.ConveyorTable && finalizationMode != PolarisDriver.JobFinalizationMode.ConveyorPrintShotFrame))
            {
                if (ControllerType == ControllerType.Quaneren)
                {
                    AddFeedRateString(commandState, result);
                    result.Add("normal_speeds");
                }

                commandState.ToolParamsToolIndex = -1;
                commandState.ToolParamsElementType = -1;
            }

            commandState.CurrentToolIndex = -1;
            // pickup_all_devices is emitted for Quaneren controllers on every call, and for other
            // controllers only in the conveyor frame modes.
            if (ControllerType == ControllerType.Quaneren || finalizationMode == PolarisDriver.JobFinalizationMode.ConveyorFrame || finalizationMode == PolarisDriver.JobFinalizationMode.ConveyorPrintShotFrame)
            {
                result.Add("pickup_all_devices");
            }

            // The final tool, speed and position of the plotted tree are stored back into the
            // state, because the finalization steps below start from where plotting ended.
            GetInstructionsResult plotInstructions = GetPlotInstructions(translatedOutput, commandState, jobOptions);
            commandState.CurrentTool = plotInstructions.FinalTool;
            commandState.CurrentMaxSpeed = plotInstructions.FinalMaxSpeed;
            commandState.CurrentPosition = plotInstructions.FinalLocation;

            // The output order is preamble, plot commands, then finalization.
            result.AddRange(plotInstructions.Output);

            switch (finalizationMode)
            {
                case PolarisDriver.JobFinalizationMode.Pass:
                    // Move in toward the start of the cut line.
                    if (input.TablePassOptions != PassOptions.ContinueOnComplete)
                    {
                        // On the first table, a Quaneren controller that groups marks by tool and
                        // has only marking mount points needs a plain move rather than a tool
                        // change. MountPointMap is set during pass generation, so it must not be
                        // null here.
                        if (firstTableInJob && ControllerType == ControllerType.Quaneren &&
                            translatedOutput.SortingOptions.MarkingOrder == MarkSortOrder.MarkAllFirstThenPause &&
                            commandState.MountPointMap.All(m => m.Value.MountPointType == MountPointType.Marking))
                        {
                            result.AddRange(GetMoveToInstructions(localOrigin.X, ToolChangeYPosition));
                        }
                        else
                        {
                            result.AddRange(GetToolChangeInstructions(localOrigin.X, ToolChangeYPosition));
                        }
                    }

                    break;
                case PolarisDriver.JobFinalizationMode.Table:
                    // Cut the end off the nest.
                    result.AddRange(GetCutOffInstructions(commandState, cutOffTool, nestedLength, localOrigin, plotInstructions.FinalLocation, plotOptions));

                    // The park move follows the cutoff, so it starts from wherever the cutoff line
                    // left the head.
                    switch (plotOptions.ParkPosition)
                    {
                        case MachineParkOptions.HomeWhenFinished:
                            result.AddRange(GetMoveToInstructions(localOrigin.X, localOrigin.Y));
                            break;
                        case MachineParkOptions.ParkBeyondNest:
                            // The park position is clamped to the machine length. For origin X
                            // 100, nested length 2000, distance beyond 50 and plotter length 2100,
                            // the result is min(2150, 2100) = 2100.
                            double xpos = Math.Min(localOrigin.X + nestedLength + plotOptions.DistanceBeyondNest, plotter.Length);
                            result.AddRange(GetMoveToInstructions(xpos, ToolChangeYPosition));
                            break;
                        default:
                            // Do nothing
                            break;
                    }

                    break;
                case PolarisDriver.JobFinalizationMode.Frame:
                    // Without an override, the head returns to the local origin. With an override,
                    // only its X is added to the origin X, and the origin's Y is kept.
                    if (endPointOverride == null)
                    {
                        result.AddRange(GetMoveToInstructions(localOrigin.X, localOrigin.Y));
                    }
                    else
                    {
                        var newX = localOrigin.X + endPointOverride.Value.X;
                        result.AddRange(GetMoveToInstructions(newX, localOrigin.Y)); //Cover the end points of the nests for conveyor jobs.
                    }

                    break;
                // Conveyor tables get the cutoff but no park move, unlike the Table mode.
                case PolarisDriver.JobFinalizationMode.ConveyorTable:
                    result.AddRange(GetCutOffInstructions(commandState, cutOffTool, nestedLength, localOrigin, plotInstructions.FinalLocation, plotOptions));
                    break;
                case PolarisDriver.JobFinalizationMode.ConveyorPrintShotFrame:
                    //Don't need to do any conveyor cutting in print shot mode
                    break;
                case PolarisDriver.JobFinalizationMode.ConveyorFrame:
                    break;
            }

            // The returned result carries the full command list, including the preamble and the
            // finalization steps.
            return plotInstructions.WithOutput(result);
        }

        /// <summary>
        /// Checks two consecutive entities. Both must be continuous, the first must end within
        /// 0.011 of the second's start, and the change of direction must be under maximumAngle. A
        /// null entity fails the type test and returns false.
        /// </summary>
        private bool IsContinuousWithNext(Entity entity, Entity nextEntity, double maximumAngle)
        {
            var isContinuousWithNext = false;
            if (entity is ContinuousEntity leadingEntity && nextEntity is ContinuousEntity followingEntity)
            {
                if (leadingEntity.End.IsWithinCircle(followingEntity.Start, 0.011))
                {
                    var outAngle = leadingEntity.EndVector.Angle;
                    var inAngle = followingEntity.StartVector.Angle;
                    var differenceAngle = Math.Abs(outAngle - inAngle);
                    // The second test handles the wrap at 2π. With an out angle of 0.1 and an in
                    // angle of 6.2, the difference is 6.1, and 2π − 6.1 ≈ 0.183, which is under a
                    // limit of 0.283, so the pair counts as continuous.
                    if (differenceAngle < maximumAngle || CallabexMath.TwoPi - differenceAngle < maximumAngle)
                    {
                        isContinuousWithNext = true;
                    }
                }
            }

            return isContinuousWithNext;
        }

        /// <summary>
        /// Works on a clone moved by localOffset, so the input tree is never changed. When the
        /// machine supports steered Beziers, a spline is replaced by the first Bezier that the
        /// converter produces.
        /// </summary>
        private IEnumerable<Entity> GetOutputEntities(Entity entity, Point2d localOffset, ToolMap toolMap, MaterialTemplate template, IProcessTreeRoot<Entity> input, double maximumAngleForContinuousCut, bool machineSupportsSteeredBeziers)
        {
            var transform = new Transform2d();
            transform.Translate(localOffset);
            var localEntity = entity.Clone();
            localEntity.Transform(transform);
            if (machineSupportsSteeredBeziers)
            {
                if (localEntity is SplineEntity spline)
                {
                    localEntity = new EntityToBezierConverter().Convert(spline).First();
                }
            }
            //check if next, previous line is also continuous with this line
            var isContinuousWithPrevious = false;
            var isContinuousWithNext = false;
            // Neighbours are looked up only for cutting tools, because GetExtendedEntities only
            // extends entities on cutting tools. The lookup uses the original, untranslated
            // entities; a common translation does not change the distances or angles it compares.
            if (toolMap[entity.Layer] is CuttingTool)
            {
                // Each lookup scans input.Leaves by position, so the previous and next entities
                // are taken from leaf order, not from geometric nearness.
                var index = input.Leaves.IndexOf(entity);
                var previousEntity = index > 0 ? input.Leaves.Skip(index - 1).First() : null;
                var nextEntity = index < input.Leaves.Count() - 1 ? input.Leaves.Skip(index + 1).First() : null;
                isContinuousWithPrevious = IsContinuousWithNext(previousEntity, entity, maximumAngleForContinuousCut);
                isContinuousWithNext = IsContinuousWithNext(entity, nextEntity, maximumAngleForContinuousCut);
            }

            return GetExtendedEntities(localEntity, toolMap, template, isContinuousWithPrevious, isContinuousWithNext, machineSupportsSteeredBeziers);
        }

        /// <summary>
        /// Returns the entity unchanged unless it is continuous and drawn by a cutting tool.
        /// Otherwise it returns up to three entities in cut order: a separate heel line, the body
        /// (possibly lengthened or shortened), and a separate toe line.
        /// </summary>
        private IEnumerable<Entity> GetExtendedEntities(Entity entity, ToolMap toolMap, MaterialTemplate template, bool continuousWithPrevious, bool continuousWithNext, bool machineSupportsSteeredBeziers)
        {
            if (entity is ContinuousEntity continuousEntity && toolMap[entity.Layer] is CuttingTool cuttingTool)
            {
                // Every cutting tool that reaches this point must be a ContinuousSteeredTool, or
                // this cast throws InvalidCastException.
                var extension = ((ContinuousSteeredTool)cuttingTool).Extension;
                var final = continuousEntity;

                ContinuousEntity heelExtension = null;
                // A heel is applied only when the entity does not continue from its predecessor,
                // the extension magnitude is at least 0.01, and the entity's style allows
                // extension.
                if (!continuousWithPrevious && extension.Start != 0.0 && Math.Abs(extension.Start) >= 0.01 && final.ExtensionStyles.HeelExtensionStyle != ExtensionStyle.Unextended)
                {
                    if (extension.Start < 0.0)
                    {
                        // A negative value shortens the entity. If the shortening reaches the
                        // whole arc length, the entity is dropped. For example, a length of 0.5
                        // with Start −0.6 gives null, while Start −0.2 trims 0.2.
                        final = final.GetArcLength() <= -extension.Start ? null : final.WithHeelExtension(extension.Start);
                    }
                    else if (final is CurveEntity)
                    {
                        // For curves, a positive heel becomes a separate straight line that runs
                        // back along the start direction for Start units and ends at the curve's
                        // start, leaving the curve itself unchanged.
                        heelExtension = new LineEntity(final.Layer, new List<Layer>().AsReadOnly(), final.Start - final.StartVector * extension.Start, final.Start, Seam.EmptySeam, new DynamicEntityCollection().AsReadOnly());
                    }
                    else
                    {
                        final = final.WithHeelExtension(extension.Start);
                    }
                }

                ContinuousEntity toeExtension = null;
                // Skipped when the heel step has already dropped the entity; otherwise it follows
                // the same rules as the heel, using End and the entity's end point.
                if (final != null && !continuousWithNext && extension.End != 0.0 && Math.Abs(extension.End) >= 0.01 && final.ExtensionStyles.ToeExtensionStyle != ExtensionStyle.Unextended)
                {
                    if (extension.End < 0.0)
                    {
                        final = final.GetArcLength() <= -extension.End ? null : final.WithToeExtension(extension.End);
                    }
                    else if (final is CurveEntity)
                    {
                        // The toe line starts at the curve's end and runs End units along the end
                        // direction.
                        toeExtension = new LineEntity(final.Layer, new List<Layer>().AsReadOnly(), final.End, final.End + final.EndVector * extension.End, Seam.EmptySeam, new DynamicEntityCollection().AsReadOnly());
                    }
                    else
                    {
                        final = final.WithToeExtension(extension.End);
                    }
                }

                #region Controller Specific Bezier Conversions
                // On machines without steered Bezier support, Bezier entities are converted to
                // splines with tolerance 0.02 after extending. If the converter yields nothing,
                // final becomes null and the entity is dropped.
                if (!machineSupportsSteeredBeziers)
                {
                    if (final is BezierGroupEntity || final is BezierEntity)
                    {
                        final = (ContinuousEntity)new EntityToSplineConverter(0.02).Convert(final).FirstOrDefault();
                    }
                }
                #endregion

                // A dropped body also drops any heel line already built for it.
                if (final == null)
                {
                    yield break;
                }

                if (heelExtension != null)
                {
                    yield return heelExtension;
                }

                yield return final;

                if (toeExtension == null)
                {
                    yield break;
                }

                yield return toeExtension;
                yield break;
            }

            // Entities that are not continuous, or that are not on a cutting tool, pass through
            // unchanged apart from the earlier translation.
            yield return entity;
        }

        /// <summary>
        /// Dispatches on the root type. Frame lists and any unrecognized root throw
        /// ArgumentException; only a TablePasses collection or a single TablePass is plotted.
        /// </summary>
        private GetInstructionsResult GetPlotInstructions(IProcessTreeRoot<Entity> tree, CommandState commandState, IJobOptions jobOptions)
        {
            #region SinglePass
            if (tree is FrameList<Entity>)
            {
                throw new ArgumentException("Direct generation of instructions for frame list not supported (plotter interaction required).");
            }

            if (tree is TablePasses<Entity> passes)
            {
                return GetPlotInstructionsForTablePasses(passes, commandState, jobOptions);
            }

            if (tree is TablePass<Entity> pass)
            {
                // A single pass runs with the plotter's free speed as its current maximum, and the
                // caller's value is restored afterwards.
                var tempSpeed = commandState.CurrentMaxSpeed;
                commandState.CurrentMaxSpeed = commandState.Plotter.MaxFreeSpeed;
                var result = GetPlotInstructionsForTablePass(pass, commandState, jobOptions);
                commandState.CurrentMaxSpeed = tempSpeed;
                return result;
            }

            throw new ArgumentException("Unrecognized tree root type");

            #endregion
        }

        /// <summary>
        /// Runs the passes in order and carries each pass's final position, tool and speed into the
        /// state for the next one. Only the last pass's result is returned, with all the commands
        /// attached; with no passes, a fresh GetInstructionsResult holding only the comments and
        /// the feed-rate line is returned.
        /// </summary>
        private GetInstructionsResult GetPlotInstructionsForTablePasses(TablePasses<Entity> node, CommandState commandState, IJobOptions jobOptions)
        {
            var result = new GetInstructionsResult();
            var commands = new List<string>()
            {
                GetComment("Start multiple Passes")
            };

            foreach (var table in node)
            {
                result = GetPlotInstructionsForTablePass(table, commandState, jobOptions);
                commands.AddRange(result.Output);
                commandState.CurrentPosition = result.FinalLocation;
                commandState.CurrentTool = result.FinalTool;
                commandState.CurrentMaxSpeed = result.FinalMaxSpeed;
            }

            // The feed-rate line is emitted once, after all passes, using the state left by the
            // last pass.
            AddFeedRateString(commandState, commands);
            commands.Add(GetComment("End multiple Passes"));
            return result.WithOutput(commands);
        }

        private GetInstructionsResult GetPlotInstructionsForTablePass(TablePass<Entity> node, CommandState commandState, IJobOptions jobOptions)
        {
            var commands = new List<string>()
            {
                GetComment("Start Pass Component")
            };

            // The mount point map is rebuilt for each pass from the tools its leaves reference,
            // and it throws if any of those tools cannot be mounted.
            commandState.MountPointMap = GetMountPointMap(node.Leaves.GetReferencedTools(commandState.ToolMap), commandState.Plotter.MountPoints);
            var result = GenerateTablePassInstructions(node, commandState, jobOptions);
            commands.AddRange(result.Output);
            // The theta vector is reset after the pass so that the next pass starts from the zero
            // vector.
            commandState.CurrentThetaVector = ElementGenerator.GetZeroThetaVector();
            commands.Add(GetComment("End Pass Component"));

            return result.WithOutput(commands);
        }

        /// <summary>
        /// True only for cutting and creasing processes.
        /// </summary>
        protected bool IsContinuousContactTool(Tool tool)
        {
            return tool.ProcessType == ProcessType.Cut || tool.ProcessType == ProcessType.Crease;
        }

        /// <summary>
        /// Throws ArgumentException when MountPointsContainer cannot assign a mount point to every
        /// referenced tool.
        /// </summary>
        public Dictionary<Tool, MountPoint> GetMountPointMap(IEnumerable<Tool> referencedTools, ReadOnlyCollection<MountPoint> mountPoints)
        {
            var container = new MountPointsContainer(mountPoints);
            if (!container.CreateMountPointDictionary(referencedTools, out var result))
            {
                throw new ArgumentException("Cannot find mount points for all tools in the specified pass.");
            }

            return result;
        }

        /// <summary>
        /// Returns the lowest speed limit among the mapped tools on mount points of the given type.
        /// Limits come from the controller tool settings (when supported) and from each continuous
        /// tool's speed for the material, and the result is capped at the plotter's free speed. For
        /// a controller limit of 800, a tool limit of 600 and a free speed of 1000, the result is
        /// 600. A result of 0 means "not yet set", so the first real limit replaces it. Null
        /// arguments, or no matching mount points, give 0.
        /// </summary>
        public double GetMinMountPointMaxSpeed(MountPointType mountPointType, Dictionary<Tool, MountPoint> mountPointMap, QuanerenRectangularPlotter plotter, MaterialTemplate material)
        {
            double result = 0.0;
            if (mountPointMap == null || plotter == null || material == null)
            {
                return result;
            }

            foreach (var item in mountPointMap)
            {
                if (item.Value.MountPointType == mountPointType)
                {
                    if (plotter.IsControllerSettingsSupported)
                    {
                        var index = plotter.MountPoints.IndexOf(item.Value);
                        if (index >= 0 && plotter.ControllerSettings.TryGetToolSettings(index, out ControllerToolSettingsResult settingsResult, true))
                        {
                            result = result == 0 ? settingsResult.MaxVelocity : Math.Min(result, settingsResult.MaxVelocity);
                        }
                    }

                    if (item.Key is ContinuousTool continuousTool)
                    {
                        var mountPointMaxSpeed = (double)continuousTool.GetMaxSpeed(material);
                        result = result == 0 ? mountPointMaxSpeed : Math.Min(result, mountPointMaxSpeed);
                    }
                }
            }

            result = Math.Min(plotter.MaxFreeSpeed, result);
            return result;
        }

        /// <summary>
        /// Builds a pass header with empty bounds; the marking and steering speeds come from the
        /// current mount point map.
        /// </summary>
        public IEnumerable<string> GetPlotToFilePassHeader(Dictionary<Tool, MountPoint> mountPointMap, QuanerenRectangularPlotter plotter, MaterialTemplate material, int jobOptionValue)
        {
            var markingMaxSpeed = GetMinMountPointMaxSpeed(MountPointType.Marking, mountPointMap, plotter, material);
            var steeringMaxSpeed = GetMinMountPointMaxSpeed(MountPointType.Steering, mountPointMap, plotter, material);
            var freeMaxSpeed = plotter.MaxFreeSpeed;

            return GetPassHeader(
                jobOptionValue,
                new RectangularBounds(),
                markingMaxSpeed,
                steeringMaxSpeed,
                freeMaxSpeed);
        }

        /// <summary>
        /// The body is an iterator, so the speed lookups and the rest of this method only run when
        /// the caller enumerates the result.
        /// </summary>
        public IEnumerable<string> GetPlotToFileJobHeader(Dictionary<Tool, MountPoint> mountPointMap, QuanerenRectangularPlotter plotter, MaterialTemplate material, double displayWidth, string projectName, string currentNestName, string currentNestNumber, int jobOptionValue, RectangularBounds maxNestSize)
        {
            var markingMaxSpeed = GetMinMountPointMaxSpeed(MountPointType.Marking, mountPointMap, plotter, material);
            var steeringMaxSpeed = GetMinMountPointMaxSpeed(MountPointType.Steering, mountPointMap, plotter, material);
            var freeMaxSpeed = plotter.MaxFreeSpeed;
            // Power settings are passed only when the plotter has an ultrasonic head and the
            // material enables them; otherwise null is passed.
            var powerSetting = plotter.HasUltrasonicHead && material.PowerSettings.EnablePowerSettings ? material.PowerSettings : null;
            // When the plotter can show a project name, only the file name without directory or
            // extension is passed, for example "job" from a full path ending in "job.qnp".
            var finalProjectName = plotter.SupportsProjectNameOnDisplay && !string.IsNullOrWhiteSpace(projectName) ? System.IO.Path.GetFileNameWithoutExtension(projectName) : null;

            foreach (var line in
                GetJobHeader(
                    displayWidth,
                    currentNestName,
                    currentNestNumber,
                    jobOptionValue,
                    maxNestSize,
                    markingMaxSpeed,
                    steeringMaxSpeed,
                    freeMaxSpeed,
                    null,
                    null,
                    finalProjectName,
                    powerSetting))
            {
                yield return line;
            }
        }

        /// <summary>
        /// Unlike the other header methods, this one builds the list eagerly and appends a
        /// feed-rate line set to maxFreeSpeed, with no command state.
        /// </summary>
        public IEnumerable<string> GetConveyorJobHeader(double displayWidth, string currentNestName, string currentNestNumber, int jobOptionValue, RectangularBounds maxStartBounds, double maxPlotSpeed, double maxCutSpeed, double maxFreeSpeed, string firstLine, string secondLine, string projectName, PowerLevelSettings powerLevelSettings)
        {
            var commands = new List<string>(
                GetJobHeader(
                    displayWidth,
                    currentNestName,
                    currentNestNumber,
                    jobOptionValue,
                    maxStartBounds,
                    maxPlotSpeed,
                    maxCutSpeed,
                    maxFreeSpeed,
                    firstLine,
                    secondLine,
                    projectName,
                    powerLevelSettings));

            AddFeedRateString(null, commands, maxFreeSpeed);

            return commands;
        }

        /// <summary>
        /// Returns an empty list when the cutoff is disabled, when there is no tool after
        /// GetTrueTool, or when the tool neither cuts nor marks.
        /// </summary>
        protected IEnumerable<string> GetCutOffInstructions(CommandState commandState, Tool cutOffTool, double nestedLength, Point2d localOrigin, Point2d finalLocation, PlotOptions plotOptions)
        {
            var result = new List<string>();

            if (!plotOptions.IsCutoffEnabled)
            {
                return result;
            }

            cutOffTool = cutOffTool?.GetTrueTool;
            if (cutOffTool == null)
            {
                return result;
            }

            if (!(cutOffTool.ProcessType == ProcessType.Cut || cutOffTool.ProcessType.IsMarkingProcess()))
            {
                return result;
            }

            // The current material must be a RollInstance, or this cast throws.
            var rollWidth = ((RollInstance)commandState.CurrentMaterial).Width;
            // A nest or roll of 0.01 or less produces only a comment, and the state is left as it
            // was.
            if (nestedLength <= 0.01 || rollWidth <= 0.01)
            {
                result.Add(GetComment("skipped CutOffLine with 0 length"));
                return result;
            }

            //get mountpoint information
            var referencedTools = new List<Tool>() { cutOffTool };
            // A one-tool map is built only to find the cutoff tool's mount point and its index on
            // the plotter.
            var referencedToolMountPointMap = GetMountPointMap(referencedTools, commandState.Plotter.MountPoints);
            var cutOffToolIndex = commandState.Plotter.MountPoints.IndexOf(referencedToolMountPointMap[cutOffTool]);
            // The cutoff tool is added to the pass's map, so later lookups by the derived
            // generator can find it.
            if (!commandState.MountPointMap.ContainsKey(cutOffTool))
            {
                commandState.MountPointMap.Add(cutOffTool, referencedToolMountPointMap[cutOffTool]);
            }

            var mountpoint = commandState.Plotter.MountPoints.ElementAt(cutOffToolIndex);
            // A tool that overrides its mount point offset uses its own offset instead of the
            // mount point's.
            var mountpointOffset = cutOffTool.MountpointOffsetOverride ? cutOffTool.MountpointOffset : mountpoint.Offset;

            // For origin X 100, nested length 2000 and a cutoff gap of 5, the cut is made at X
            // 2105.
            var xpos = localOrigin.X + nestedLength + plotOptions.CutoffGap;

            if (commandState.Plotter.HasFusionGripper)
            {
                //Set cutoff location for gripper release when using the Fusion Gripper. Note gripping tip move while holding the web off of the table using soft hold.
                result.Add(GetSetCutoffLocationInstruction(xpos));
            }

            result.AddRange(GetCutOffLineInstructions(commandState, plotOptions, localOrigin, rollWidth, cutOffTool, cutOffToolIndex, mountpointOffset, xpos, finalLocation));

            // The cutoff leaves its tool selected. Clearing the tool-parameter cache forces the
            // next element to emit its parameters again.
            commandState.CurrentTool = cutOffTool;
            commandState.CurrentToolIndex = cutOffToolIndex;
            commandState.ToolParamsToolIndex = -1;
            commandState.ToolParamsElementType = -1;

            return result;
        }

        protected string GetSetCutoffLocationInstruction(double xPosition)
        {
            return GetCommandString("set_ps_cutoff_location", xPosition);
        }

        /// <summary>
        /// Yields nothing when the plotter lacks the instruction or the id is Guid.Empty.
        /// patternName must not be null, because its Length is read when the sequence is
        /// enumerated.
        /// </summary>
        public IEnumerable<string> GetPatternStartInstructions(Guid patternId, string patternName, bool plotterSupportsInstruction)
        {
            if (!plotterSupportsInstruction || patternId.Equals(Guid.Empty))
            {
                yield break;
            }

            if (patternName.Length > 0)
            {
                yield return GetComment("Start pattern: " + patternName);
            }

            // The Guid is written in its default hyphenated form after the keyword and a space.
            yield return $"{StartPattern} {patternId}";
        }

        /// <summary>
        /// Matches GetPatternStartInstructions, so every start line has a matching end line for the
        /// same id.
        /// </summary>
        public IEnumerable<string> GetPatternEndInstructions(Guid patternId, string patternName, bool plotterSupportsInstruction)
        {
            if (!plotterSupportsInstruction || patternId.Equals(Guid.Empty))
            {
                yield break;
            }
            if (patternName.Length > 0)
            {
                yield return GetComment("End pattern: " + patternName);
            }

            yield return $"{EndPattern} {patternId}";
        }

        /// <summary>
        /// When the parser returns null, an index of -1 gives an error comment, and any other index
        /// gives a print_qued command for that index. A non-null parse result gives a que_text
        /// command for the parsed index.
        /// </summary>
        public string GetPrintImageDataCommand(string command)
        {
            if (PrinterQueue.ParseQueueImageDataString(command, out var index) == null)
            {
                if (index == -1)
                {
                    return GetComment("ERROR: Malformed Print Text Command: " + command);
                }

                return GetCommandString(PrintQueuedImageInstruction, index);
            }

            return GetCommandString(QueueTextInstruction, index);
        }
        #endregion
    }
}
