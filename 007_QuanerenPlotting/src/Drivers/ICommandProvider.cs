using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Plotting;
using Quaneren.Core.Plotting.Sorting;
using Quaneren.Plotting.Plotters;

namespace Quaneren.Plotting.Drivers
{
    /// <summary>
    /// Controller Types that can be configured to use
    /// </summary>
    public enum ControllerType
    {
        /// <summary>
        /// Uses the language provided by ExtraTech
        /// </summary>
        ExtraTech,

        /// <summary>
        /// Uses the language provided by Quaneren
        /// </summary>
        Quaneren
    }

    /// <summary>
    /// Interface for the CommandProvider.
    /// </summary>
    public interface ICommandProvider
    {
        /// <summary>
        /// Config file indicating what controller type has been selected to by used to construct the commands
        /// </summary>
        ControllerType ControllerType { get; }

        /// <summary>
        /// Y coordinate that the tool-change position uses.
        /// </summary>
        double ToolChangeYPosition { get; }

        /// <summary>
        /// This driver is used when plotting to a file instead of to a plotter.
        /// </summary>
        PolarisDriver PlotToFile { get; }

        /// <summary>
        /// RTDS (This next line supports drilling only.
        /// Rotary /   /   Special /   /   Dual   /   Tool Pairing  /   Tool A  /   Tool A Height)
        /// </summary>
        string GetCommandString(string command, params object[] parameters);

        /// <summary>
        /// Reset instructions cached in the command provider.
        /// This is useful for resetting the class in between instruction sets.
        /// </summary>
        void Reset();

        /// <summary>
        /// Sets the language version (i.e. 600) for the command provider
        /// </summary>
        /// <param name="version">The language value to set</param>
        void SetLanguageVersion(int version);

        /// <summary>
        /// This function returns the amount of time required to plot the job without changing any parameters in the driver.
        /// </summary>
        double GetTimeToPlot(IProcessTreeRoot<Entity> input, CommandProvider.CommandState commandState, IJobOptions jobOptions, PlotOptions plotOptions, SortingOptions sortOptions);

        /// <summary>
        /// Takes the intermediate command representation from the priority list and produces the commands that will be sent to the plotter.
        /// Optionally stores the duration of the plot in the command provider. This can be retrieved by calling GetTimeToPlot(). It is
        /// necessary to request it explicitly to avoid taking the cost of computing it more often than needed.
        /// </summary>
        /// <param name="input">The priority list representing the plot commands.</param>
        /// <param name="plotter">The destination plotter for the job.</param>
        /// <param name="driver">The driver that will be used to provide the command interface.</param>
        /// <param name="toolMap">A collection of MountPoints.</param>
        /// <param name="currentMaterial">The material the material type for the commands.</param>
        /// <param name="nestedLength">The current length of the nest, 0 if this is not a conveyor plotting session.</param>
        /// <param name="localOrigin">The machine coordinate which is the zero point for this job.</param>
        /// <param name="startPoint">The point from which the job begins relative to the LocalOrigin.</param>
        /// <param name="plotOptions">Options set for the plot.</param>
        /// <param name="jobOptions">Plot job options.</param>
        /// <param name="firstTableInJob">Indicates whether this is the first table in the job.</param>
        /// <param name="cutOffTool">The tool to use to cut off on any conveyors, if cutting off material.</param>
        /// <param name="endPointOverride">An optional override of the end point being used for the end of the bounds.</param>
        /// <param name="skipInitialMoveToElement">Skip adding the move to element on the first section?</param>
        /// <returns>Instructions to the selected plotter.</returns>
        GetInstructionsResult GetCommands(IProcessTreeRoot<Entity> input, QuanerenRectangularPlotter plotter, PolarisDriver driver, ToolMap toolMap, MaterialInstance currentMaterial,
            double nestedLength, Point2d localOrigin, Point2d startPoint, PlotOptions plotOptions, IJobOptions jobOptions, bool firstTableInJob,
            PolarisDriver.JobFinalizationMode finalizationMode, Tool cutOffTool, Point2d? endPointOverride = null, bool skipInitialMoveToElement = false);

        /// <summary>
        /// Gets an instruction to request the plotter to move absolutely on both axes to a specific point.
        /// </summary>
        /// <param name="x">The absolute x coordinate to move to.</param>
        /// <param name="y">The absolute y coordinate to move to.</param>
        IEnumerable<string> GetMoveToInstructions(double x, double y);

        /// <summary>
        /// Gets an instruction to request the plotter to move absolutely on both axes to a specific point.
        /// </summary>
        /// <param name="thePoint">The absolute coordinates to move to.</param>
        IEnumerable<string> GetMoveToInstructions(Point2d thePoint);

        /// <summary>
        /// Pairs each referenced tool with the mount point it is loaded on.
        /// </summary>
        Dictionary<Tool, MountPoint> GetMountPointMap(IEnumerable<Tool> referencedTools, ReadOnlyCollection<MountPoint> mountPoints);

        /// <summary>
        /// Gives the lowest maximum speed among the mapped mount points of the given type, so the
        /// pass runs no faster than its slowest head allows.
        /// </summary>
        double GetMinMountPointMaxSpeed(MountPointType mountPointType, Dictionary<Tool, MountPoint> mountPointMap, QuanerenRectangularPlotter plotter, MaterialTemplate material);

        /// <summary>
        /// Retrieves the "Pass Header" which is the limits and
        /// velocity for the file.
        /// </summary>
        IEnumerable<string> GetPlotToFilePassHeader(Dictionary<Tool, MountPoint> mountPointMap, QuanerenRectangularPlotter plotter, MaterialTemplate material, int jobOptionValue);

        /// <param name="jobOptionValue">set 1 for feeder, set 4 for exit if using the conveyor material release mechanism</param>
        IEnumerable<string> GetPassHeader(int jobOptionValue, RectangularBounds maxStartBounds, double maxPlotSpeed, double maxCutSpeed, double maxFreeSpeed);

        /// <summary>
        /// Retrieves the (sheet feed) "Job Header".
        /// </summary>
        IEnumerable<string> GetPlotToFileJobHeader(Dictionary<Tool, MountPoint> mountPointMap, QuanerenRectangularPlotter plotter, MaterialTemplate material, double displayWidth, string projectName, string currentNestName, string currentNestNumber, int jobOptionValue, RectangularBounds maxNestSize);

        /// <summary>
        /// Retrieves the (sheet feed) "Job Header".
        /// </summary>
        IEnumerable<string> GetJobHeader(double displayWidth, string currentNestName, string currentNestNumber, int jobOptionValue,
            RectangularBounds maxStartBounds, double maxPlotSpeed, double maxCutSpeed, double maxFreeSpeed, string firstLine, string secondLine, string projectName, PowerLevelSettings powerSettings);

        /// <summary>
        /// Retrieves the (conveyor) "Job Header".
        /// </summary>
        IEnumerable<string> GetConveyorJobHeader(double displayWidth, string currentNestName, string currentNestNumber, int jobOptionValue,
            RectangularBounds maxStartBounds, double maxPlotSpeed, double maxCutSpeed, double maxFreeSpeed, string firstLine, string secondLine, string projectName, PowerLevelSettings powerLevelSettings);

        /// <summary>
        /// This function returns the job option value based on the information provided.
        /// </summary>
        int GetJobOptionValue(bool isConveyor, PlotOptions plotOptions, bool isFirstPass, bool startJobAtLocalHome, bool moreTablesAvailable);

        /// <summary>
        /// Wraps free text in the controller's comment syntax.
        /// </summary>
        string GetComment(string comment);

        /// <summary>
        /// Appends flush commands to the list in place instead of returning new ones.
        /// </summary>
        void AddFlushPlot(List<string> commands);

        IEnumerable<string> GetPlotToFileStartCommands();

        /// <summary>
        /// Instructs the conveyor to convey the nested element through the enclosure before ending the plot.
        /// 
        /// Sends ZT then ZA.
        /// </summary>
        IEnumerable<string> GetEndConveyorFrameInstruction(double conveyDistance);

        /// <summary>
        /// Performed instead of GetEndConveyorFrameInstruction(When last element fails) Instructs the controller to move to a specific point and then instructs the conveyor to convey the nested material currently on the bed through the conveyor before completing the job.
        /// </summary>
        IEnumerable<string> GetEndConveyorFrameInstruction(double x, double y, double conveyDistance);

        /// <summary>
        /// Instructs the conveyor to convey the element to the feeder but not through the enclosure.
        /// 
        /// Sends ZT then ZP.
        /// </summary>
        IEnumerable<string> GetEndConveyorTableInstruction();

        /// <summary>
        /// Instructs the conveyor to convey the element to the feeder but not through the enclosure.
        /// 
        /// Sends ZT then ZP.
        /// </summary>
        /// <param name="conveyDistance">the distance to move if conveying a specific distance</param>
        IEnumerable<string> GetEndConveyorTableInstruction(double conveyDistance);

        /// <summary>
        /// Instructs the histogram to plot to the current point and then instructs the conveyor to convey the element to the feeder but not through the enclosure before ending the job.
        /// </summary>
        IEnumerable<string> GetEndConveyorTableInstruction(double endPointX, double endPointY);

        /// <summary>
        /// Instructs the histogram to plot to the current point and then instructs the conveyor to convey the element to the feeder but not through the enclosure before ending the job.
        /// </summary>
        /// <param name="endPointX">a specified endpoint</param>
        /// <param name="endPointY">a specified endpoint</param>
        /// <param name="conveyDistance">the distance to move if conveying a specific distance</param>
        IEnumerable<string> GetEndConveyorTableInstruction(double endPointX, double endPointY, double conveyDistance);

        /// <param name="patternId">the identifier of the pattern being started</param>
        /// <param name="patternName">the name of the pattern being started</param>
        /// <param name="plotterSupportsInstruction">whether the plotter supports this legacy instruction</param>
        IEnumerable<string> GetPatternStartInstructions(Guid patternId, string patternName, bool plotterSupportsInstruction);

        /// <param name="patternId">the identifier of the pattern being ended</param>
        /// <param name="patternName">the name of the pattern being ended</param>
        /// <param name="plotterSupportsInstruction">whether the plotter supports this legacy instruction</param>
        IEnumerable<string> GetPatternEndInstructions(Guid patternId, string patternName, bool plotterSupportsInstruction);

        /// <summary>
        /// Builds the command that sends print image data from the given command text.
        /// </summary>
        string GetPrintImageDataCommand(string command);
    }
}
