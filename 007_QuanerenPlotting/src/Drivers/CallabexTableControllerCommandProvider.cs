/*
 * Turns motion-engine elements into the text command lines of a table controller, and estimates
 * plotting time from the same elements. For each table pass, GenerateTablePassInstructions builds
 * one tool instance per mount point and emits set_tool_details lines. It then generates motion
 * copies, brackets each run of copies from one pattern with pattern start and end lines, and
 * writes every element as one or more command lines. From language version 3 on, some turn and
 * tool up/down sequences are folded into notch, slit or tool_turn. ControllerLanguageVersion, set
 * through SetLanguageVersion, decides which commands may appear. Speed and acceleration limits are
 * the smaller of tool settings, table machine info and the user plotter limits.
 */
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Quaneren.Core.Plotting.Sorting;
using Quaneren.MotionControl.Engine;
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Materials;
using Quaneren.MotionControl.Engine.ElementGeneration;
using Quaneren.MotionControl.Engine.MotionGeneration;
using Quaneren.Plotting.Info;
using Quaneren.Plotting.Plotters;
using Element = Quaneren.MotionControl.Engine.Elements.Element;
using ElementPath = Quaneren.MotionControl.Engine.Elements.ElementPath;
using Command = Quaneren.MotionControl.Engine.Elements.Command;
using StopAndTurn = Quaneren.MotionControl.Engine.Elements.StopAndTurn;
using InterCopyPath = Quaneren.MotionControl.Engine.Elements.InterCopyPath;
using Layer = Quaneren.Core.Layer;
using Entity = Quaneren.Core.Entities.Entity;
using PositiveDouble = Quaneren.Core.Mathematics.PositiveDouble;

namespace Quaneren.Plotting.Drivers
{
    /// <summary>
    /// The plotter name, machine info and element-generator config are read once in the constructor
    /// and stay fixed for this instance. Per-pass data arrives through CommandState.
    /// GetToolInstances reads commandState.MountPointMap, so that map must be filled before a pass
    /// is generated; GetTimeToPlot fills it itself.
    /// </summary>
    public class CallabexTableControllerCommandProvider : CommandProvider
    {
        /// <summary>
        /// Tokens written at the start of output lines. Several header commands, such as
        /// set_ps_display_speeds and the set_ps_table_* lines, are written as literals in the
        /// header methods instead of coming from here. SetDpi holds the token dot_scale.
        /// </summary>
        public static class Instructions
        {
            public const string Arc = "arc";
            public const string Bezier = "bezier";
            public const string Cutoff = "cutoff";
            public const string Delay = "delay";
            public const string EndJob = "end_job";
            public const string JobInit = "job_init";
            public const string Line = "line";
            public const string Message = "message";
            public const string Move = "move";
            public const string SelectTool = "select_tool";
            public const string SetMaxNestSize = "set_max_nest_size";
            public const string SetMaxStartBounds = "set_max_start_bounds";
            public const string SetPSJobOptions = "set_ps_job_options";
            public const string SetPSMaterialWidth = "set_ps_material_width";
            public const string SetToolDetails = "set_tool_details";
            public const string SetToolSpeeds = "set_tool_speeds";
            public const string ToolUp = "tool_up";
            public const string ToolDown = "tool_down";
            public const string ToolOn = "tool_on";
            public const string ToolOff = "tool_off";
            public const string SetDpi = "dot_scale";
            public const string ToolTurn = "tool_turn";
            public const string ToolChangePosition = "tool_change_position";
            public const string Turn = "turn";
            public const string SlitNotch = "slit";
            public const string Notch = "notch";
            public const string StartLabeling = "start_labeling";
            public const string CancelLabeling = "cancel_labeling";
            public const string GripperUp = "gripper_up";
            public const string GripperDown = "gripper_down";
        }

        /// <summary>
        /// Feature levels of the controller language. Every gate in this class compares
        /// ControllerLanguageVersion with &gt;= against one of these. For example, version 3
        /// enables notch, slit and tool_turn folding, but not set_tool_speeds (needs 4) or gripper
        /// commands (need 6).
        /// </summary>
        public const int InitialVersion = 1;
        public const int CutoffFixVersion = 2;
        public const int TurnAndNotchesVersion = 3;
        public const int ToolSpeedsVersion = 4;
        public const int QueryFirmwareVersion = 5;
        public const int DropGripperVersion = 6;
        /// <summary>
        /// SetLanguageVersion clamps to this ceiling. Raising it only makes sense together with
        /// matching output in GetInstructions(Command) and GetPlotToFileStartCommands.
        /// </summary>
        public const int CurrentLanguageVersion = DropGripperVersion;
        public const int MinConveyorSupportVersion = TurnAndNotchesVersion;

        /// <summary>
        /// Config for real output, built once in the constructor. GetTimeToPlot builds its own
        /// config with delays and Bezier subdivision turned on.
        /// </summary>
        private readonly ElementGeneratorConfig _elementGeneratorConfig;
        private readonly IPlottingCommandSettings _settings;
        /// <summary>
        /// Switches the job and pass headers between the file form (set_max_nest_size,
        /// $StartPlotFile) and the live form (set_max_start_bounds, ready-next text lines). It also
        /// enables the conveyor tool details line.
        /// </summary>
        private readonly bool _isPlotToFile;
        /// <summary>
        /// Snapshot taken at construction. IsConveyor gates the conveyor tool details line, and the
        /// version fields feed the plot-file header.
        /// </summary>
        private readonly QueryMachineInfoResult _machineInfo;
        private readonly string _plotterName;

        public CallabexTableControllerCommandProvider(Plotter plotter, IPlottingCommandSettings settings, bool isPlotToFile)
        {
            _settings = settings;
            _isPlotToFile = isPlotToFile;
            _machineInfo = plotter.MachineInfo;
            _plotterName = plotter.ConnectionInfo.Name;

            //Don't use inter-element moves in animation view so that any error in element end points can be easily seen (errors are just handled internally by moving the next element)
            _elementGeneratorConfig = new ElementGeneratorConfig(
                linearPulseDistance: plotter.ControllerSettings.LinearPulseDistance,
                enableFillets: plotter.ControllerSettings.EnableFillets,
                filletCloseness: plotter.ControllerSettings.FilletCloseness,
                filletMinimumRadius: plotter.ControllerSettings.FilletMinRadius,
                drillElementKeepOnDistance: plotter.ControllerSettings.KeepDrillOnElementDistance,
                plotDiscreteEntities: true,
                includeToolDelays: false,
                subdivideBeziers: false);
        }

        /// <summary>
        /// Clamps only from above: a request for version 9 stores 6. A value of 0 or below is kept
        /// as given; it then fails every &gt;= gate, and plot files get no language_version line.
        /// </summary>
        public override void SetLanguageVersion(int version)
        {
            ControllerLanguageVersion = version;
            if (ControllerLanguageVersion > CurrentLanguageVersion)
            {
                ControllerLanguageVersion = CurrentLanguageVersion;
            }
        }

        /// <summary>
        /// Starts at InitialVersion, so until SetLanguageVersion is called none of the gated
        /// commands are emitted.
        /// </summary>
        public int ControllerLanguageVersion { get; private set; } = 1;

        public override ControllerType ControllerType => ControllerType.Quaneren;

        /// <summary>
        /// F6 is the .NET fixed-point format with six decimals, so a parameter of 12.5 is written
        /// as 12.500000.
        /// </summary>
        protected override string ParameterStringFormat => "F6";

        /// <summary>
        /// Command name followed by its parameter text, separated by one space.
        /// </summary>
        protected override string CommandStringFormat => "{0} {1}";
        /// <summary>
        /// Returns -1 when no free-tool settings exist at index -1. Otherwise it returns a fixed
        /// overhead plus conveyor, cutoff and gripper allowances plus the summed velocity-profile
        /// times. As a side effect it rebuilds commandState.MountPointMap, which GetToolInstances
        /// then reads.
        /// </summary>
        public override double GetTimeToPlot(IProcessTreeRoot<Entity> input, CommandState commandState, IJobOptions jobOptions,
            PlotOptions plotOptions, SortingOptions sortOptions)
        {
            if (!commandState.Plotter.ControllerSettings.TryGetToolSettings(-1, out var freeToolSettings, true))
            {
                return -1;
            }

            // Each referenced tool is mapped to the first mount point whose type matches the
            // tool's process type. A tool with no match maps to null and so gets no tool instance
            // in GetToolInstances.
            IReadOnlyList<Tool> referencedTools = input.Leaves.GetReferencedTools(commandState.ToolMap).ToList();
            commandState.MountPointMap = referencedTools.
                ToDictionary(t => t,
                    t => commandState.Plotter.MountPoints.FirstOrDefault(m => m.MountPointType == MountPoint.GetMountPointType(t.ProcessType)));

            GetToolInstances(commandState, jobOptions, out List<ToolInstance> toolInstances, out Dictionary<Layer, int> layerToToolInstanceMap);

            // Unlike the configuration used for real output, this one adds the tool delays and
            // splits Beziers into segments the motion engine can time, so the estimate includes
            // those.
            var config = new ElementGeneratorConfig(
                linearPulseDistance: commandState.Plotter.ControllerSettings.LinearPulseDistance,
                enableFillets: commandState.Plotter.ControllerSettings.EnableFillets,
                filletCloseness: commandState.Plotter.ControllerSettings.FilletCloseness,
                filletMinimumRadius: commandState.Plotter.ControllerSettings.FilletMinRadius,
                drillElementKeepOnDistance: commandState.Plotter.ControllerSettings.KeepDrillOnElementDistance,
                plotDiscreteEntities: true,
                includeToolDelays: true,
                subdivideBeziers: true);

            // Only conveyor-frame input adds conveyor time; any other root leaves it at 0.
            double conveyTime = 0;
            if (input is ConveyerFrames<Entity> conveyerFrames)
            {
                // With 4 frames and DoNotConveyLastFrame set, 3 frames are counted, adding 3 ×
                // 5.26 = 15.78 to the estimate.
                int numberOfConveyedFrames = plotOptions.DoNotConveyLastFrame
                    ? conveyerFrames.Count - 1
                    : conveyerFrames.Count;
                const double estimatedConveyTimeMs = 5.26;
                conveyTime = estimatedConveyTimeMs * numberOfConveyedFrames;
            }

            // Each leaf is converted into plottable entities with the estimation config, so tool
            // delays and subdivided Beziers are part of the timed elements.
            List<PlottableEntity> plottableEntities = input.Leaves.
                SelectMany(i => ElementGenerator.GetPlottableEntities(i.Clone(), null, config, commandState.ToolMap)).ToList();

            // A local theta vector is used so the estimate does not touch
            // commandState.CurrentThetaVector. Pass generation passes that field by ref and
            // carries it from pass to pass. The last location and tool are discarded here.
            var zeroThetaVector = ElementGenerator.GetZeroThetaVector();
            Point2d lastLocation = default;
            Tool lastTool = default;
            List<MotionCopy> motionCopies = ElementGenerator.GenerateElements(
                plottableEntities,
                commandState.ToolMap,
                _settings,
                sortOptions.HorizontalVerticalSortingEnabled,
                config,
                toolInstances,
                layerToToolInstanceMap,
                commandState.PrinterInfo,
                out lastLocation,
                out lastTool,
                ref zeroThetaVector,
                false,
                false);

            // Free-move limits clamped by the table and user limits, the same values
            // InsertFreeToolDetailsCommand sends to the controller.
            var freeToolSettingsInclusiveOfUserLimits = GetUserDefinedFreeToolSettings(commandState, freeToolSettings);

            // Free moves are modelled as theta-capable but not steered, using the clamped
            // free-tool limits.
            var freeToolProfile = new ToolProfile(
                supportsTheta: true,
                isSteered: false,
                maxAcceleration: freeToolSettingsInclusiveOfUserLimits.MaxAcceleration,
                maxDeceleration: freeToolSettingsInclusiveOfUserLimits.MaxDeceleration,
                maxVelocity: freeToolSettingsInclusiveOfUserLimits.MaxVelocity,
                maxThetaAcceleration: freeToolSettingsInclusiveOfUserLimits.MaxThetaAcceleration,
                maxThetaDeceleration: freeToolSettingsInclusiveOfUserLimits.MaxThetaDeceleration,
                maxThetaVelocity: freeToolSettingsInclusiveOfUserLimits.MaxThetaVelocity,
                reducedAccelerationElementLength: freeToolSettingsInclusiveOfUserLimits.ReducedAccelerationElementLength,
                accelerationLengthFractions: freeToolSettingsInclusiveOfUserLimits.AccelerationElementLengthFractions,
                accelerationFractions: freeToolSettingsInclusiveOfUserLimits.AccelerationFractions);

            // One gantry consumer with no angular pulse distance. Conveyor motion is not profiled;
            // conveyTime above accounts for it.
            MotionConsumer consumer = new MotionConsumer(ConsumerType.Gantry, freeToolProfile, toolInstances,
                linearPulseDistance: commandState.Plotter.ControllerSettings.LinearPulseDistance,
                angularPulseDistance: 0);
            MotionSettings motionSettings = new MotionSettings(new[] { consumer }, minimumConstantVelocityFraction: commandState.Plotter.ControllerSettings.MinimumConstantVelocityDistance);

            var copies = new List<Copy>();
            // These hold seconds-style allowances as doubles rather than counts, since each
            // command adds a fractional amount.
            double numCutOffs = 0;
            double numMessages = 0;
            foreach (MotionCopy copy in motionCopies)
            {
                Element[] motionControlCopy = copy.Elements.Select(e => e.Element).ToArray();

                List<Command> commands = motionControlCopy.OfType<Command>().ToList();

                // Tags 10 and 11 are the raw-message and print-queued-image commands in
                // GetInstructions(Command); tags 14 and 15 are gripper up and down. Two tag-10
                // commands and one tag-14 command add 2 × 0.373 + 1 × 2.0 = 2.746.
                int numCutOffCmds = commands.Count(c => c.CommandTag == 10 || c.CommandTag == 11);
                int numMessageCmds = commands.Count(c => c.CommandTag == 14 || c.CommandTag == 15);

                numCutOffs += numCutOffCmds * 0.373;
                numMessages += numMessageCmds * 2.0;

                // Each motion copy becomes one Copy, so the velocity profiles follow the same copy
                // boundaries as the output.
                copies.Add(new Copy(motionControlCopy));
            }

            // Velocity profiles for every copy. The total time of each profile is summed below.
            List<ElementMotionContainer> motions = MotionGenerator.CreateVelocityProfiles(copies, motionSettings);

            // The constant 1.67 is added once per call. With conveyTime 15.78, cutoffs 0.746,
            // messages 2.0 and profiles totalling 100, the result is 120.196.
            var estimationResult = 1.67 + conveyTime + numCutOffs + numMessages + motions.Sum(c => c.Profiles.Values.Sum(p => p.Profile.GetTotalTime()));


            return estimationResult;
        }

        /// <summary>
        /// Looks at the elements starting at elementIdx and returns how many of them can be
        /// replaced by one notch or slit command, or 0 when the pattern does not fit. A notch is
        /// [turn] down, up, turn, down, up; a slit is [turn] down, up. The leading turn is optional
        /// and counts as one element. turn1 comes from the leading turn (0 without one) and turn2
        /// from the middle turn. The caller must still advance past the returned count.
        /// </summary>
        private int CanBeReplacedWithNotch(List<MotionElement> elements, int elementIdx,
            out string cmdName, out double turn1, out double turn2)
        {
            cmdName = String.Empty;
            turn1 = 0;
            turn2 = 0;
            int numSegments = 0;

            // An optional leading turn shifts the pattern one element on and adds it to the count;
            // its angle becomes the first turn parameter.
            if (elements[elementIdx].Element is StopAndTurn stopTurn) // optional
            {
                turn1 = stopTurn.IndependentThetaChange;
                elementIdx++;
                numSegments++;
            }

            // Makes sure elementIdx + 1 is in range before the two tool commands are read. Near
            // the end of a copy this returns 0 and the element is written normally.
            if (elementIdx + 2 > elements.Count)
            {
                return 0;
            }

            // tool down
            if (elements[elementIdx].Element is Command cmd1 && cmd1.CommandTag == 2)
            {
                // Tag 2 is tool down and tag 1 is tool up, matching GetInstructions(Command). A
                // down/up pair is the least a slit needs.
                if (elements[elementIdx + 1].Element is Command cmd2 && cmd2.CommandTag == 1)
                {
                    // A notch needs elements up to elementIdx + 4, so this check guarantees
                    // index elementIdx + 4 is in range before it is read.
                    if (elementIdx + 4 < elements.Count)
                    {
                        // When a turn follows the down/up pair, only a full notch is accepted. If
                        // the last down/up pair does not match, the method returns 0 rather than a
                        // slit.
                        if (elements[elementIdx + 2].Element is StopAndTurn t) // required
                        {
                            turn2 = t.IndependentThetaChange;
                            if (elements[elementIdx + 3].Element is Command cmd3 && cmd3.CommandTag == 2)
                            {
                                if (elements[elementIdx + 4].Element is Command cmd4 && cmd4.CommandTag == 1)
                                {
                                    cmdName = "notch";

                                    //!! now the element index is pointing on a command element after the notch is completed 
                                    return numSegments + 5;
                                }
                            }

                            return 0;
                        }
                    }

                    // Reached when there are too few elements for a notch or no turn at elementIdx
                    // + 2. Example: turn, down, up at the end of a copy gives "slit" and a count
                    // of 3.
                    cmdName = "slit";

                    //!! now the element index is pointing on a command element after the notch is completed 
                    return numSegments + 2;
                }
            }

            return 0;
        }

        /// <summary>
        /// Builds one entry per mount point, so a tool instance's list index equals its mount point
        /// index. The second output maps each layer to the index of the instance that serves its
        /// tool.
        /// </summary>
        private void GetToolInstances(CommandState commandState, IJobOptions jobOptions,
            out List<ToolInstance> toolInstances, out Dictionary<Layer, int> layerToToolInstanceMap)
        {
            toolInstances = new List<ToolInstance>();
            var usedTools = new Dictionary<Tool, int>();
            // Throws if any mount point lacks tool settings, even one no tool uses.
            for (int toolIndex = 0; toolIndex < commandState.Plotter.MountPoints.Count; toolIndex++)
            {
                if (!commandState.Plotter.ControllerSettings.TryGetToolSettings(toolIndex, out ControllerToolSettingsResult toolSettings, true))
                {
                    throw new InvalidOperationException(string.Format("No valid tool settings for index: {0}.", toolIndex));
                }

                MountPoint mountPoint = commandState.Plotter.MountPoints[toolIndex];
                // All tools whose mapped mount point is this one. Tools mapped to null match no
                // mount point.
                List<Tool> tools = commandState.MountPointMap.Keys.Where(k => commandState.MountPointMap[k] == mountPoint).ToList();
                if (tools.Any())
                {
                    // The first tool on the mount point sets the instance's profile, offset and
                    // delays, and every tool on that mount point shares this instance.
                    toolInstances.Add(GetUserDefinedToolInstance(
                        commandState: commandState,
                        jobOptions: jobOptions,
                        toolIndex: toolIndex,
                        tool: tools[0],
                        toolSettings: toolSettings,
                        mountPoint: mountPoint));

                    foreach (var t in tools)
                    {
                        // Each tool key in MountPointMap has one mount point, so each tool lands
                        // in exactly one list and is added here only once.
                        usedTools.Add(t, toolInstances.Count - 1);
                    }
                }
                else
                {
                    // A null placeholder keeps list indexes aligned with mount point indexes. The
                    // pass loop skips nulls when writing tool details.
                    toolInstances.Add(null);
                }
            }

            layerToToolInstanceMap = new Dictionary<Layer, int>();
            // Layers whose tool has no instance are left out of the map.
            foreach (KeyValuePair<Layer, Tool> pair in commandState.ToolMap)
            {
                Layer layer = pair.Key;
                Tool tool = pair.Value;

                if (usedTools.TryGetValue(tool, out int toolInstance))
                {
                    layerToToolInstanceMap.Add(layer, toolInstance);
                }
            }
        }
        /// <summary>
        /// Writes one table pass in this order: optional conveyor tool details, free tool details,
        /// details for each used mount point, then motion elements between start and end comment
        /// markers. Returns the lines with the new last position and tool.
        /// </summary>
        protected override GetInstructionsResult GenerateTablePassInstructions(TablePass<Entity> node, CommandState commandState, IJobOptions jobOptions)
        {
            GetToolInstances(commandState, jobOptions, out List<ToolInstance> toolInstances, out Dictionary<Layer, int> layerToToolInstanceMap);

            var commands = new List<string>();
            // Conveyor details (index -2) are written only for plot files on conveyor machines.
            if (_isPlotToFile && _machineInfo.IsConveyor)
                InsertConveyorToolDetailsCommand(commandState, commands);

            // Free-tool details (index -1) are always written and throw if undefined, before the
            // per-mount-point details.
            InsertFreeToolDetailsCommand(commandState, commands);

            for (int toolIndex = 0; toolIndex < toolInstances.Count; toolIndex++)
            {
                ToolInstance instance = toolInstances[toolIndex];
                if (instance == null)
                {
                    continue;
                }

                InsertToolDetailsCommand(commandState, toolIndex, commands, instance);
            }

            Point2d newLastPosition = default;
            Tool newLastTool = default;
            // commandState.CurrentThetaVector is passed by ref, so the tool angle left by this
            // pass becomes the starting angle of the next. SkipInitialMove is passed straight
            // through to the generator.
            List<MotionCopy> motionCopies = ElementGenerator.GenerateElements(
                node,
                commandState.ToolMap,
                _settings,
                _elementGeneratorConfig,
                toolInstances,
                layerToToolInstanceMap,
                commandState.PrinterInfo,
                out newLastPosition,
                out newLastTool,
                ref commandState.CurrentThetaVector,
                false,
                commandState.SkipInitialMove);

            commands.Add(GetComment("------------ Start Motion Elements In Pass ------------"));
            // Id of the pattern whose start lines were last written. Together with the look-ahead
            // below, it brackets each run of consecutive copies from one pattern exactly once.
            Guid previousPattern = Guid.Empty;

            for (int copyIdx = 0; copyIdx < motionCopies.Count; copyIdx++)
            {
                MotionCopy motionCopy = motionCopies[copyIdx];

                // Start lines are written for the first copy and whenever the pattern changes.
                // Copies A, A, B give start A, A, A, end A, start B, B, end B.
                if (copyIdx == 0 || previousPattern != motionCopy.ParentPatternInfo.Id)
                {
                    commands.AddRange(GetPatternStartInstructions(
                        motionCopy.ParentPatternInfo.Id,
                        motionCopy.ParentPatternInfo.PatternName,
                        commandState.Plotter.SupportsBeginEndPattern));

                    previousPattern = motionCopy.ParentPatternInfo.Id;
                }

                for (var elementIdx = 0; elementIdx < motionCopy.Elements.Count; elementIdx++)
                {
                    Element element = motionCopy.Elements[elementIdx].Element;

                    // All folding below needs language version 3 or higher; older versions write
                    // each element on its own.
                    if (this.ControllerLanguageVersion >= TurnAndNotchesVersion)
                    {
                        // converting sequences of <turn, [tool down, tool up]> to notch or slit
                        int skipIdx = CanBeReplacedWithNotch(
                            elements: motionCopy.Elements,
                            elementIdx: elementIdx,
                            cmdName: out string cmdName, out double turn1, out double turn2);
                        // The loop's own increment adds one more, so the index moves forward by
                        // exactly skipIdx. A six-element notch at index 4 leaves elementIdx at 9,
                        // and the next pass reads index 10.
                        if (skipIdx > 0)
                        {
                            commands.AddRange(GetNotchInstructions(cmdName, turn1, turn2));
                            elementIdx += skipIdx - 1;
                            continue;
                        }

                        // converting tool up, turn, tool down -> tool_turn;
                        // converting tool down, turn, tool up -> tool_turn + optionally tool down (if tool down is the last command)
                        if (elementIdx + 1 < motionCopy.Elements.Count)
                        {
                            if (element is Command cmd1 && cmd1.CommandTag == 1 &&
                                motionCopy.Elements[elementIdx + 1].Element is StopAndTurn stopTurn)
                            {
                                Command cmd2 = null;
                                // When tool up and turn are followed by tool down, that down
                                // command is consumed too, and tool_turn is written without the
                                // false flag.
                                if (elementIdx + 2 < motionCopy.Elements.Count)
                                {
                                    cmd2 = motionCopy.Elements[elementIdx + 2].Element as Command;
                                    if (cmd2 != null && cmd2.CommandTag == 2)
                                    {
                                        elementIdx++;
                                    }
                                }

                                commands.AddRange(GetToolTurnInstructions(cmd1, stopTurn, cmd2));
                                // Together with the loop increment this skips the turn. Up, turn,
                                // down consumes three elements; up, turn, other consumes two and
                                // writes tool_turn with false.
                                elementIdx++;
                                continue;
                            }

                            if (element is StopAndTurn firstStopAndTurn &&
                                motionCopy.Elements[elementIdx + 1].Element is Command cmd)
                            {
                                // A turn is folded only when tool down follows it. A turn followed
                                // by any other command is written as a plain turn line.
                                if (cmd.CommandTag == 2)
                                {
                                    commands.AddRange(GetToolTurnInstructions(null, firstStopAndTurn, cmd));
                                    elementIdx++;
                                    continue;
                                }
                            }
                        }
                    }

                    // Elements not folded are dispatched by type; unknown element types throw.
                    commands.AddRange(GetInstructions(element, toolInstances));
                }

                //this is the last element from the last pattern that was motion copied
                if (copyIdx >= motionCopies.Count - 1 || motionCopies[copyIdx + 1].ParentPatternInfo.Id != previousPattern)
                {
                    commands.AddRange(GetPatternEndInstructions(motionCopy.ParentPatternInfo.Id, motionCopy.ParentPatternInfo.PatternName, commandState.Plotter.SupportsBeginEndPattern));
                }
            }

            commands.Add(GetComment("------------ End Motion Elements In Pass ------------"));
            // newLastTool and newLastPosition come from the element generator, so the caller can
            // continue from where this pass ends.
            return new GetInstructionsResult(commands, newLastTool, new PositiveDouble(1), newLastPosition);
        }

        /// <summary>
        /// Free-tool limits are clamped by GetUserDefinedFreeToolSettings before being sent, so the
        /// controller gets the same values the time estimate uses.
        /// </summary>
        private void InsertFreeToolDetailsCommand(CommandState commandState, ICollection<string> commands)
        {
            if (!commandState.Plotter.ControllerSettings.TryGetToolSettings(-1, out ControllerToolSettingsResult toolSettings, true))
            {
                throw new InvalidOperationException("No free tool settings defined.");
            }

            ControllerToolSettingsResult toolSettingsInclusiveOfUserLimits = GetUserDefinedFreeToolSettings(commandState, toolSettings);

            string command = GetSetToolDetailsInstruction(-1, toolSettingsInclusiveOfUserLimits);
            commands.Add(command);
        }

        /// <summary>
        /// The controller settings are fetched only to check that the index exists. The values
        /// written come from the tool instance built in GetToolInstances.
        /// </summary>
        private void InsertToolDetailsCommand(CommandState commandState, int toolIndex, ICollection<string> commands, ToolInstance instance)
        {
            if (!commandState.Plotter.ControllerSettings.TryGetToolSettings(toolIndex, out ControllerToolSettingsResult toolSettingsInclusiveThetaAdjustment, true))
            {
                throw new ArgumentOutOfRangeException(
                    paramName: nameof(toolIndex),
                    message: string.Format("No tool settings defined for the given index: {0}.", toolIndex));
            }

            // Delays go back from seconds to whole milliseconds by truncation. 0.25 s becomes 250
            // ms, matching the division in GetUserDefinedToolInstance.
            ControllerToolSettingsResult toolSettings = new ControllerToolSettingsResult(
                xOffset: instance.Offset.X,
                yOffset: instance.Offset.Y,
                thetaAdjustment: instance.ThetaAdjustment,
                upDelayMs: (int)(instance.UpDelay * 1000),
                downDelayMs: (int)(instance.DownDelay * 1000),
                maxVelocity: instance.Profile.MaxVelocity,
                maxAcceleration: instance.Profile.MaxAcceleration,
                maxDeceleration: instance.Profile.MaxDeceleration,
                maxThetaVelocity: instance.Profile.MaxThetaVelocity,
                maxThetaAcceleration: instance.Profile.MaxThetaAcceleration,
                maxThetaDeceleration: instance.Profile.MaxThetaDeceleration,
                reducedAccelerationElementLength: instance.Profile.ReducedAccelerationElementLength,
                accelerationElementLengthFractions: instance.Profile.AccelerationElementLengthFractions,
                accelerationFractions: instance.Profile.AccelerationFractions);

            string command = GetSetToolDetailsInstruction(toolIndex, toolSettings);
            commands.Add(command);
        }
        /// <summary>
        /// Conveyor settings at index -2 are sent exactly as stored, with no user or table limits
        /// applied.
        /// </summary>
        private void InsertConveyorToolDetailsCommand(CommandState commandState, ICollection<string> commands)
        {
            if (!commandState.Plotter.ControllerSettings.TryGetToolSettings(-2, out ControllerToolSettingsResult toolSettingsOfConveyor, true))
            {
                throw new InvalidOperationException("No conveyor tool settings defined.");
            }

            string command = GetSetToolDetailsInstruction(-2, toolSettingsOfConveyor);
            commands.Add(command);
        }

        /// <summary>
        /// Builds the instance for one mount point from the tool and its controller settings. Speed
        /// and acceleration limits come from GetUserDefinedToolProfile.
        /// </summary>
        private ToolInstance GetUserDefinedToolInstance(CommandState commandState, IJobOptions jobOptions, int toolIndex, Tool tool,
            ControllerToolSettingsResult toolSettings, MountPoint mountPoint)
        {
            ToolProfile toolProfile = GetUserDefinedToolProfile(commandState, jobOptions, tool, toolSettings);

            // A tool with MountpointOffsetOverride set uses its own offset in place of the mount
            // point's.
            Point2d mountpointOffset = tool.MountpointOffsetOverride ? tool.MountpointOffset : mountPoint.Offset;
            var elementToolOffset = new Quaneren.MotionControl.Engine.Elements.Point(mountpointOffset.X, mountpointOffset.Y);

            // Controller delays are in milliseconds and the motion engine takes seconds: 250 ms
            // becomes 0.25.
            double upDelay = toolSettings.UpDelayMs / 1000.0;
            double downDelay = toolSettings.DownDelayMs / 1000.0;

            return new ToolInstance(GetToolInstanceType(toolIndex), toolProfile, elementToolOffset, toolSettings.ThetaAdjustment, upDelay,
                downDelay);
        }

        /// <summary>
        /// Names the instance type by mount point index. Any index other than -1 to 3 throws, so a
        /// plotter with more than four mount points fails in GetToolInstances.
        /// </summary>
        private static string GetToolInstanceType(int toolIndex)
        {
            switch (toolIndex)
            {
                case -1:
                    return "Free";
                case 0:
                    return "Mark";
                case 1:
                    return "Steered 1";
                case 2:
                    return "Steered 2";
                case 3:
                    return "Drill";
            }

            throw new ArgumentOutOfRangeException(
                paramName: nameof(toolIndex),
                message: string.Format("No tool type defined for the given index: {0}.", toolIndex));
        }

        /// <summary>
        /// For a QuanerenRectangularPlotter, the user limit can only lower the machine limit: a
        /// user value of 2000 with a machine value of 1500 gives 1500. Other plotters use the
        /// machine value directly.
        /// </summary>
        private double GetUserDefinedTableMaxAcceleration(CommandState commandState)
        {
            return commandState.Plotter is QuanerenRectangularPlotter plotter
                ? Math.Min(plotter.MaxAcceleration, commandState.Plotter.MachineInfo.MaxAccel)
                : commandState.Plotter.MachineInfo.MaxAccel;
        }

        /// <summary>
        /// Same rule as the acceleration limit, applied to free-move speed.
        /// </summary>
        private double GetUserDefinedTableMaxFreeSpeed(CommandState commandState)
        {
            return commandState.Plotter is QuanerenRectangularPlotter plotter
                ? Math.Min(plotter.MaxFreeSpeed, commandState.Plotter.MachineInfo.MaxFreeSpeed)
                : commandState.Plotter.MachineInfo.MaxFreeSpeed;
        }

        /// <summary>
        /// Velocity is the tool's setting, lowered further by a continuous tool's maximum speed for
        /// the current material template. Both accelerations are first capped by the table limit
        /// and then passed through the job options.
        /// </summary>
        private ToolProfile GetUserDefinedToolProfile(CommandState commandState, IJobOptions jobOptions, Tool tool,
            ControllerToolSettingsResult toolSettings)
        {
            double maxPlotSpeed = toolSettings.MaxVelocity;
            if (tool is ContinuousTool continuousTool)
            {
                maxPlotSpeed = Math.Min(maxPlotSpeed, continuousTool.GetMaxSpeed(commandState.CurrentMaterial.Template));
            }

            double maxTablePlotAcceleration = GetUserDefinedTableMaxAcceleration(commandState);
            double maxAcceleration = jobOptions.GetMaximumPlotterAcceleration(Math.Min(toolSettings.MaxAcceleration, maxTablePlotAcceleration));
            double maxDeceleration = jobOptions.GetMaximumPlotterAcceleration(Math.Min(toolSettings.MaxDeceleration, maxTablePlotAcceleration));

            // Cut, notch, crease and punch tools get both theta support and steering; all other
            // process types get neither.
            bool supportsTranslation = tool.ProcessType == ProcessType.Cut ||
                                       tool.ProcessType == ProcessType.Notch ||
                                       tool.ProcessType == ProcessType.Crease ||
                                       tool.ProcessType == ProcessType.Punch;

            return new ToolProfile(
                supportsTheta: supportsTranslation,
                isSteered: supportsTranslation,
                maxAcceleration: maxAcceleration,
                maxDeceleration: maxDeceleration,
                maxVelocity: maxPlotSpeed,
                maxThetaAcceleration: toolSettings.MaxThetaAcceleration,
                maxThetaDeceleration: toolSettings.MaxThetaDeceleration,
                maxThetaVelocity: toolSettings.MaxThetaVelocity,
                reducedAccelerationElementLength: toolSettings.ReducedAccelerationElementLength,
                accelerationLengthFractions: toolSettings.AccelerationElementLengthFractions,
                accelerationFractions: toolSettings.AccelerationFractions);
        }

        /// <summary>
        /// Free-move velocity, acceleration and deceleration each become the smaller of the table
        /// limit and the stored value. Deceleration is capped by the table acceleration, as there
        /// is no separate table deceleration limit.
        /// </summary>
        private ControllerToolSettingsResult GetUserDefinedFreeToolSettings(CommandState commandState,
            ControllerToolSettingsResult existingToolSettings)
        {
            double maxVelocity = GetUserDefinedTableMaxFreeSpeed(commandState);
            double maxAcceleration = GetUserDefinedTableMaxAcceleration(commandState);
            double maxDeceleration = maxAcceleration; //table or plane goes under the hood and prevents the tool from exceeding the table's deceleration limit

            return existingToolSettings.With(
                maxVelocity: Math.Min(maxVelocity, existingToolSettings.MaxVelocity),
                maxAcceleration: Math.Min(maxAcceleration, existingToolSettings.MaxAcceleration),
                maxDeceleration: Math.Min(maxDeceleration, existingToolSettings.MaxDeceleration));
        }

        /// <summary>
        /// Only the end point of the path is written, so this yields a single "move x y" line. The
        /// zero start point is never output.
        /// </summary>
        public override IEnumerable<string> GetMoveToInstructions(double x, double y)
        {
            return GetInstructions(new InterCopyPath(Quaneren.MotionControl.Engine.Elements.Point.Zero,
                new Quaneren.MotionControl.Engine.Elements.Point(x, y), 0, -1));
        }

        public override IEnumerable<string> GetMoveToInstructions(Point2d p) => GetMoveToInstructions(p.X, p.Y);

        /// <summary>
        /// x and y are not written; the controller moves to its own tool-change position.
        /// </summary>
        public override IEnumerable<string> GetToolChangeInstructions(double x, double y)
        {
            yield return GetCommandString("tool_change_position");
        }

        /// <summary>
        /// Adds no per-segment speed parameters. Limits reach this controller through
        /// set_tool_details and set_tool_speeds lines.
        /// </summary>
        protected override bool AddToolParameterString(CommandState commandState, List<string> result, PositiveDouble maxCurveSpeed, PositiveDouble maxAcceleration, double currentSpeed, double segmentLength, Type entityType) => true;

        /// <summary>
        /// No feed-rate lines are written for this controller.
        /// </summary>
        protected override void AddFeedRateString(CommandState commandState, List<string> result, double? maxFeedRate = null) { }

        /// <summary>
        /// Routes an element to the overload for its type. Any type not listed throws
        /// NotImplementedException naming that type.
        /// </summary>
        private IEnumerable<string> GetInstructions(Element element, IReadOnlyList<ToolInstance> toolInstances)
        {
            if (element is Quaneren.MotionControl.Engine.Elements.Convey convey)
            {
                return GetInstructions(convey);
            }

            if (element is InterCopyPath interCopyPath)
            {
                return GetInstructions(interCopyPath);
            }

            if (element is StopAndTurn stopAndTurn)
            {
                return GetInstructions(stopAndTurn);
            }

            if (element is Quaneren.MotionControl.Engine.Elements.Delay delay)
            {
                return GetInstructions(delay);
            }

            if (element is Quaneren.MotionControl.Engine.Elements.Line line)
            {
                return GetInstructions(line);
            }

            if (element is Command command)
            {
                return GetInstructions(command, toolInstances);
            }

            if (element is Quaneren.MotionControl.Engine.Elements.Arc arc)
            {
                return GetInstructions(arc);
            }

            if (element is Quaneren.MotionControl.Engine.Elements.Bezier bezier)
            {
                return GetInstructions(bezier);
            }

            throw new NotImplementedException(string.Format("Element type: {0} not implemented.", element.GetType()));
        }

        private IEnumerable<string> GetInstructions(InterCopyPath interCopyPath)
        {
            yield return GetCommandString(Instructions.Move, interCopyPath.End.X, interCopyPath.End.Y);
        }

        private IEnumerable<string> GetInstructions(StopAndTurn stopAndTurn)
        {
            yield return GetCommandString(Instructions.Turn, stopAndTurn.IndependentThetaChange);
        }

        /// <summary>
        /// toolUpCommand is not written. Only a following tool-down decides the form: with tool
        /// down, "tool_turn angle" is written; otherwise "tool_turn angle false".
        /// </summary>
        private IEnumerable<string> GetToolTurnInstructions(Command toolUpCommand, StopAndTurn stopAndTurn, Command toolDownCommand)
        {
            if ((toolDownCommand != null) && (toolDownCommand.CommandTag == 2))
            {
                yield return GetCommandString(Instructions.ToolTurn, stopAndTurn.IndependentThetaChange);
            }
            else
            {
                yield return GetCommandString(Instructions.ToolTurn, stopAndTurn.IndependentThetaChange, "false");
            }
        }

        /// <summary>
        /// A slit carries only the first turn angle; a notch carries both.
        /// </summary>
        private IEnumerable<string> GetNotchInstructions(string cmdName, double turn1, double turn2)
        {
            if (cmdName == Instructions.SlitNotch)
            {
                yield return GetCommandString(cmdName, turn1);
            }
            else
            {
                yield return GetCommandString(cmdName, turn1, turn2);
            }
        }

        /// <summary>
        /// Seconds are truncated to whole milliseconds (0.5 s gives 500). Consumer types are packed
        /// into the bit field documented in the plot-file header.
        /// </summary>
        private IEnumerable<string> GetInstructions(Quaneren.MotionControl.Engine.Elements.Delay delay)
        {
            int types = GetConsumerTypesBitField(delay.SupportedTypes);
            int millisecondTime = (int)(delay.TimeDelay * 1000);
            yield return GetCommandString(Instructions.Delay, millisecondTime, types);
        }

        /// <summary>
        /// Start points are implied by the previous element, so a line carries only its end point
        /// and the angle change into the next element.
        /// </summary>
        private IEnumerable<string> GetInstructions(Quaneren.MotionControl.Engine.Elements.Line line)
        {
            yield return GetCommandString(Instructions.Line, line.End.X, line.End.Y, line.NextElementAngleChange);
        }

        /// <summary>
        /// Maps command tags to lines. Tags 1, 2 and 8 go to the tool overrides and may yield
        /// several lines. Tags 6, 7 and any tag above 15 throw. Version-gated tags yield nothing on
        /// older controllers.
        /// </summary>
        private IEnumerable<string> GetInstructions(Command command, IReadOnlyList<ToolInstance> toolInstances)
        {
            string message;
            switch (command.CommandTag)
            {
                case 0:
                    message = Instructions.EndJob;
                    break;
                case 1:
                    return GetToolUpInstruction(command.AffectedToolIndex);
                case 2:
                    return GetToolDownInstruction(command.AffectedToolIndex);
                case 3:
                    message = Instructions.ToolOn;
                    break;
                case 4:
                    message = Instructions.ToolOff;
                    break;
                case 5:
                    // An empty or whitespace-only message is written as "-", so the message line
                    // always has a parameter.
                    string messageContent = string.IsNullOrWhiteSpace(command.Message) ? "-" : command.Message;
                    message = GetCommandString(Instructions.Message, messageContent);
                    break;
                case 8:
                    return GetSelectToolInstruction(command.AffectedToolIndex, command.Message);
                case 9:
                    message = GetCommandString(Instructions.SetDpi, command.Message);
                    break;
                case 10:
                    // Tag 10 carries a ready-made command line in Message, which is written
                    // unchanged.
                    message = command.Message;
                    break;
                case 11:
                    message = GetCommandString(PrintQueuedImageInstruction, command.Message);
                    break;
                case 12:
                    if (ControllerLanguageVersion < ToolSpeedsVersion)
                    {
                        return new string[0];
                    }

                    // Tag 12 writes fixed speeds of 5, 20 and 20 for the affected tool; tag 13
                    // restores the tool instance's own limits.
                    message = GetCommandString(Instructions.SetToolSpeeds, command.AffectedToolIndex,
                        /*Velocity*/ 5.0, /*Acceleration*/ 20.0, /*Deceleration*/ 20.0);
                    break;
                case 13:
                    if (ControllerLanguageVersion < ToolSpeedsVersion)
                    {
                        return new string[0];
                    }

                    // The affected index must point at a non-null instance; a mount point without
                    // tools holds null here.
                    ToolProfile toolProfile = toolInstances[command.AffectedToolIndex].Profile;
                    message = GetCommandString(Instructions.SetToolSpeeds, command.AffectedToolIndex,
                        toolProfile.MaxVelocity, toolProfile.MaxAcceleration, toolProfile.MaxDeceleration);
                    break;
                case 14:
                    // Gripper commands need version 6 or higher; older versions drop them without
                    // output.
                    if (ControllerLanguageVersion < DropGripperVersion)
                    {
                        return new string[0];
                    }

                    message = Instructions.GripperUp;
                    break;
                case 15:
                    if (ControllerLanguageVersion < DropGripperVersion)
                    {
                        return new string[0];
                    }

                    message = Instructions.GripperDown;
                    break;
                default:
                    throw new NotImplementedException(string.Format("Motion control command {0} not implemented", command.CommandTag));
            }

            return new[] { message };
        }

        private IEnumerable<string> GetInstructions(Quaneren.MotionControl.Engine.Elements.Arc arc)
        {
            yield return GetCommandString(Instructions.Arc, arc.Center.X, arc.Center.Y, arc.Sweep, arc.NextElementAngleChange);
        }

        private IEnumerable<string> GetInstructions(Quaneren.MotionControl.Engine.Elements.Bezier bezier)
        {
            yield return GetCommandString(Instructions.Bezier, bezier.StartHandle.X, bezier.StartHandle.Y, bezier.EndHandle.X,
                bezier.EndHandle.Y, bezier.End.X, bezier.End.Y, bezier.NextElementAngleChange);
        }

        /// <summary>
        /// Parameter order matches the set_tool_details description in the plot-file header: index,
        /// x and y offset, theta offset, delays in ms, then velocity, acceleration and
        /// deceleration.
        /// </summary>
        private string GetSetToolDetailsInstruction(int toolIndex, ControllerToolSettingsResult toolSettings)
        {
            return GetCommandString(
                Instructions.SetToolDetails,
                toolIndex,
                toolSettings.XOffset,
                toolSettings.YOffset,
                toolSettings.ThetaAdjustment,
                toolSettings.UpDelayMs,
                toolSettings.DownDelayMs,
                toolSettings.MaxVelocity,
                toolSettings.MaxAcceleration,
                toolSettings.MaxDeceleration);
        }

        /// <summary>
        /// A comment line naming the tool ("Unknown" when the name is empty) comes before the
        /// select_tool line.
        /// </summary>
        protected override IEnumerable<string> GetSelectToolInstruction(int toolIndex, string toolName)
        {
            yield return GetComment("Selecting New Tool: " + (string.IsNullOrEmpty(toolName) ? "Unknown" : toolName));
            yield return GetCommandString(Instructions.SelectTool, toolIndex);
        }

        /// <summary>
        /// The index is not written; tool up and tool down act on the tool chosen by the latest
        /// select_tool.
        /// </summary>
        protected override IEnumerable<string> GetToolUpInstruction(int toolIndex)
        {
            yield return Instructions.ToolUp;
        }

        protected override IEnumerable<string> GetToolDownInstruction(int toolIndex)
        {
            yield return Instructions.ToolDown;
        }

        /// <summary>
        /// Duplicates are removed first, so the sum equals a bitwise OR. Two distinct types with
        /// values 0 and 1 give 1 + 2 = 3.
        /// </summary>
        private static int GetConsumerTypesBitField(IEnumerable<ConsumerType> consumerTypes)
        {
            return consumerTypes.Distinct().Sum(consumerType => 1 << (int)consumerType);
        }

        /// <summary>
        /// Repeats the display speeds and job options for a later pass. A negative jobOptionValue
        /// leaves out the job-options line, and start bounds are sent only for live plotting.
        /// </summary>
        public override IEnumerable<string> GetPassHeader(int jobOptionValue, RectangularBounds maxStartBounds,
            double maxPlotSpeed, double maxCutSpeed, double maxFreeSpeed)
        {
            yield return GetCommandString("set_ps_display_speeds", maxPlotSpeed, maxCutSpeed, maxFreeSpeed);
            if (jobOptionValue >= 0)
            {
                yield return GetCommandString(Instructions.SetPSJobOptions, jobOptionValue);
            }

            if (!_isPlotToFile)
            {
                yield return GetCommandString(Instructions.SetMaxStartBounds,
                    maxStartBounds.Min.X,
                    maxStartBounds.Min.Y,
                    maxStartBounds.Max.X,
                    maxStartBounds.Max.Y);
            }
        }

        /// <summary>
        /// The job always starts with job_init, followed by the size or bounds line, display speeds
        /// and material width. Optional naming, job-option, text and power lines follow, and plot
        /// files end with $StartPlotFile.
        /// </summary>
        public override IEnumerable<string> GetJobHeader(
            double displayWidth,
            string currentNestName,
            string currentNestNumber,
            int jobOptionValue,
            RectangularBounds maxStartBounds,
            double maxPlotSpeed,
            double maxCutSpeed,
            double maxFreeSpeed,
            string firstLine,
            string secondLine,
            string projectName,
            PowerLevelSettings powerSettings)
        {
            yield return Instructions.JobInit;
            // A plot file gets only the maximum corner as the nest size, while live plotting gets
            // the full start bounds.
            yield return _isPlotToFile
                ? GetCommandString(Instructions.SetMaxNestSize, maxStartBounds.Max.X, maxStartBounds.Max.Y)
                : GetCommandString(Instructions.SetMaxStartBounds, maxStartBounds.Min.X, maxStartBounds.Min.Y, maxStartBounds.Max.X, maxStartBounds.Max.Y);

            yield return GetCommandString("set_ps_display_speeds", maxPlotSpeed, maxCutSpeed, maxFreeSpeed);
            yield return GetCommandString(Instructions.SetPSMaterialWidth, displayWidth);

            // The name "Default" and the number "1" count as unset, so no line is written for
            // them.
            if (currentNestName != "Default")
            {
                yield return GetCommandString("set_ps_table_display_name", currentNestName);
            }

            if (!String.IsNullOrEmpty(projectName))
            {
                yield return GetCommandString("set_ps_table_project_name", projectName);
            }

            if (currentNestNumber != "1")
            {
                yield return GetCommandString("set_ps_table_number", currentNestNumber);
            }

            if (jobOptionValue >= 0)
            {
                yield return GetCommandString(Instructions.SetPSJobOptions, jobOptionValue);
            }

            if (!_isPlotToFile)
            {
                // Live plotting always sends both ready-next text lines, writing a clear command
                // when the text is empty.
                yield return (string.IsNullOrEmpty(firstLine)) ? "text_clear_RdyNxtInstr1" : GetCommandString("set_ready_next_line_1", firstLine);
                yield return (string.IsNullOrEmpty(secondLine)) ? "text_clear_RdyNxtInstr2" : GetCommandString("set_ready_next_line_2", secondLine);
            }

            // Power levels are sent only when power settings exist and are turned on.
            if (powerSettings != null && powerSettings.EnablePowerSettings)
            {
                yield return GetCommandString("set_us_power_level", powerSettings.MinimumPower,
                    powerSettings.MaximumPower);
            }

            if (_isPlotToFile)
            {
                yield return "$StartPlotFile";
            }
        }

        /// <summary>
        /// Adds one value per condition into a sum. Home-when-finished (1) plus cutoff enabled (4)
        /// on a later pass (32), with no more tables and the dialog kept open (64), gives 101.
        /// </summary>
        public override int GetJobOptionValue(bool isConveyor, PlotOptions plotOptions, bool isFirstPass, bool startJobAtLocalHome,
            bool moreTablesAvailable)
        {
            var jobOptionValue = 0;
            if (plotOptions.ParkPosition == MachineParkOptions.HomeWhenFinished)
            {
                jobOptionValue += 1;
            }

            if (plotOptions.IsCutoffEnabled)
            {
                jobOptionValue += 4;
            }

            if (plotOptions.ManualFrameConvey && isConveyor)
            {
                jobOptionValue += 8;
            }

            // Any pass after the first sets 32, and so does the first pass when the job starts at
            // local home.
            if (!isFirstPass || startJobAtLocalHome)
            {
                jobOptionValue += 32;
            }

            if (plotOptions.CutoffIsCenterOut)
            {
                jobOptionValue += 128;
            }

            if (!moreTablesAvailable && !plotOptions.ClosePlotDialogOnJobComplete)
            {
                jobOptionValue += 64;
            }

            return jobOptionValue;
        }

        /// <summary>
        /// The cutoff position is the cut edge minus the cutoff mount point's x offset: an edge at
        /// 1200 with offset 35 gives 1165. Version 2 and above passes the tool index inside the
        /// cutoff line; older versions select the tool first.
        /// </summary>
        protected override IEnumerable<string> GetCutOffLineInstructions(CommandState commandState,
            PlotOptions plotOptions, Point2d localOrigin,
            double materialWidth, Tool cutoffTool,
            int cutoffToolIndex, Point2d cutoffMountPointOffset, double xPosCutEdge, Point2d finalLocation)
        {
            var commands = new List<string>();
            var position = xPosCutEdge - cutoffMountPointOffset.X;

            if (this.ControllerLanguageVersion >= CutoffFixVersion)
            {
                commands.Add(GetCommandString(Instructions.Cutoff, position, cutoffToolIndex));
            }
            else
            {
                commands.AddRange(GetSelectToolInstruction(cutoffToolIndex, cutoffTool.Name));
                commands.Add(GetCommandString(Instructions.Cutoff, position));
            }

            return commands;
        }

        /// <summary>
        /// No flush command exists for this controller, so nothing is added.
        /// </summary>
        public override void AddFlushPlot(List<string> commands) { }

        /// <summary>
        /// Header comments for plot files describing each command. Version-gated entries appear
        /// under the same gates that decide whether those commands are emitted.
        /// </summary>
        public override IEnumerable<string> GetPlotToFileStartCommands()
        {
            yield return GetComment("CallabexTableController");
            yield return GetComment("");
            yield return GetComment("   Plotter Name: " + _plotterName);
            yield return GetComment("   Plotter Type: " + _machineInfo.PlotterTypeName);
            yield return GetComment("   Table Controller Version: " + _machineInfo.FirmwareVersion);
            yield return GetComment("   Motion Controller Version: " + _machineInfo.InitVersion);
            yield return GetComment("");
            yield return GetComment("Explanation of new controller commands");
            yield return GetComment("");
            yield return GetComment("   Note: The inferred start point for each move or element is the final location from the previous move or element");
            yield return GetComment("   Note: For angles, negative is clockwise, positive is counter-clockwise");
            yield return GetComment("");
            yield return GetComment("   job_init                 - Performs job-related initialization, including clearing any previous job-related state.");
            yield return GetComment("   select_tool            [tool_index]");
            yield return GetComment("                            - Sets the tool index that all subsequent commands will use.");
            yield return GetComment("   move                   [end_x] [end_y]");
            yield return GetComment("                            - Performs a free move between entities.");
            yield return GetComment("   turn                   [theta_angle_change_revs]");
            yield return GetComment("                            - Rotates theta.");
            yield return GetComment("   delay                  [delay_ms] [consumers]");
            yield return GetComment("   line                   [end_x] [end_y] [next_element_angle_change_revs]");
            yield return GetComment("   arc                    [center_x] [center_y] [sweep_radians] [next_element_angle_change_revs]");
            yield return GetComment("   bezier                 [start_handle_x] [start_handle_y] [end_handle_x] [end_handle_y] [end_x] [end_y] [next_element_angle_change_revs]");
            yield return GetComment("   message                [message_text]");
            yield return GetComment("                            - Sends a message back to PatternSmith.");
            yield return GetComment("   tool_up                  - Raises the selected tool. Includes the tool-up delay.");
            yield return GetComment("   tool_down                - Lowers the selected tool. Includes the tool-down delay.");
            yield return GetComment("   tool_on                  - Turns the tool on. Includes the tool-on delay.");
            yield return GetComment("   tool_off                 - Turns the tool off. Includes the tool-off delay.");
            yield return GetComment("   dot_scale                  - Sets the dots per inch of the marking tool.");
            // Folded turn commands are described only for versions that can produce them.
            if (this.ControllerLanguageVersion >= TurnAndNotchesVersion)
            {
                yield return GetComment("   tool_turn              [theta_angle_change_revs] [optional boolean tool_down]");
                yield return GetComment("                            - internally generates: tool_up, turn, and optionally tool_down.");
                yield return GetComment("   notch                  [theta_angle_change_revs1] [theta_angle_change_revs2]");
                yield return GetComment("                            - internally generates: turn, tool_down, tool_up, turn, tool_down & tool_up.");
                yield return GetComment("   slit                   [theta_angle_change_revs]");
                yield return GetComment("                            - internally generates: turn, tool_down, and optionally tool_up.");
            }
            yield return GetComment("   cutoff                 [x_position]");
            yield return GetComment("                            - Moves the gantry to the specified x-axis position and performs a cutoff.");
            yield return GetComment("                            - Will perform a center-out cutoff if the appropriate bit is set in ps_set_job_options.");
            yield return GetComment("   tool_change_position");
            yield return GetComment("                            - Moves the gantry to the tool change position and rotates the current tool for access.");
            yield return GetComment("   set_tool_details       [tool_index] [tool_offset_x] [tool_offset_y] [theta_offset] [up_delay_ms] [down_delay_ms] [max_velocity] [max_acceleration] [max_deceleration]");
            yield return GetComment("                            - Optional. Allows overriding tool offsets and tool delays from what is encoded on the controller.");
            if (ControllerLanguageVersion >= ToolSpeedsVersion)
            {
                yield return GetComment("   set_tool_speeds       [tool_index] [max_velocity] [max_acceleration] [max_deceleration]");
                yield return GetComment("                            - Optional. Allows overriding tool speeds and accelerations from what is encoded on the controller.");
            }
            yield return GetComment("   set_max_nest_size      [max_x] [max_y]");
            yield return GetComment("                            - The maximum X/Y coordinates that a tool will move to during the job.");
            yield return GetComment("                            - Required when running a job from a .plot file, not used when sending a job from PatternSmith.");
            yield return GetComment("                            - Used to validate that a .plot file will fit on the table.");
            yield return GetComment("                            - It is the responsibility of the creator of the plot file to ensure that no motion is made beyond the values set through this command.");
            yield return GetComment("");
            yield return GetComment("Bit field values:");
            yield return GetComment("");
            yield return GetComment("      - [consumers] is a bit field, where each bit corresponds to a motion consumer:");
            yield return GetComment("          1 - Gantry");
            yield return GetComment("          2 - Conveyor");
            yield return GetComment("");
            yield return GetComment(" ----------------------------------------------------------------------------------------------------");
            // Version 1 files carry no language_version line; any higher version is announced
            // after the description block.
            if (ControllerLanguageVersion > InitialVersion)
            {
                yield return GetCommandString("language_version " + ControllerLanguageVersion);
            }
        }

        /// <summary>
        /// Conveyor frame and table end markers take the leading #, with whichever distance and
        /// end-point parameters the overload receives.
        /// </summary>
        public override IEnumerable<string> GetEndConveyorFrameInstruction(double conveyDistance)
        {
            yield return GetCommandString("#endconveyorframe", conveyDistance);
        }

        public override IEnumerable<string> GetEndConveyorFrameInstruction(double x, double y, double conveyDistance)
        {
            yield return GetCommandString("#endconveyorframe", x, y, conveyDistance);
        }

        public override IEnumerable<string> GetEndConveyorTableInstruction()
        {
            yield return "#endconveyortable";
        }

        public override IEnumerable<string> GetEndConveyorTableInstruction(double conveyDistance)
        {
            yield return GetCommandString("#endconveyortable", conveyDistance);
        }

        public override IEnumerable<string> GetEndConveyorTableInstruction(double endPointX, double endPointY)
        {
            yield return GetCommandString("#endconveyortable", endPointX, endPointY);
        }

        public override IEnumerable<string> GetEndConveyorTableInstruction(double endPointX, double endPointY, double conveyDistance)
        {
            yield return GetCommandString("#endconveyortable", endPointX, endPointY, conveyDistance);
        }
    }
}
