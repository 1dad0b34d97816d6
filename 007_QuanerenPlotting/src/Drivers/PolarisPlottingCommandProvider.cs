/*
 * Static front end that passes every plotting command request to a single ICommandProvider held in
 * a process-wide slot. Initialize must run first and picks the provider from plotter.IsKinematix.
 * Every other member calls CommandProvider.Get(), which throws until a provider has been set. A
 * later Initialize replaces the provider for all callers. Reset forwards to the provider and
 * leaves the slot filled.
 */
namespace Quaneren.Plotting.Drivers
{
	using System;
    using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.IO;

	using Quaneren.Core.Geometry;
	using Quaneren.Core.Mathematics;
	using Quaneren.Core.Nesting.Materials;
	using Quaneren.Core.Plotting;
	using Quaneren.Core.Plotting.Sorting;
	using Quaneren.Plotting.Plotters;

    public static class PolarisPlottingCommandProvider
    {
		/// <summary>
		/// Holder for the one provider shared by all members of the outer class.
		/// </summary>
		private static class CommandProvider
		{
			private	static ICommandProvider _commandProvider;

			/// <summary>
			/// Throws instead of returning null, so a missing Initialize shows up at the first
			/// command request rather than later.
			/// </summary>
			public static ICommandProvider Get()
			{
				if (_commandProvider == null)
				{
					throw new NullReferenceException("No instance of ICommandProvider has been set");
				}

				return _commandProvider;
			}

			/// <summary>
			/// Accepts any value, including null; after a null, every Get throws again.
			/// </summary>
			public static void Set(ICommandProvider commandProvider)
			{
				_commandProvider = commandProvider;
			}
		}

        #region Initialize
        /// <summary>
        /// Calling this again replaces the provider for every later call; isPlotToFile only reaches
        /// the CALLABEX provider.
        /// </summary>
        public static void Initialize(Plotter plotter, IPlottingCommandSettings settings, bool isPlotToFile = false)
        {
			// Kinematix plotters get the CALLABEX provider, built from the plotter, settings and
			// plot-to-file flag. Every other plotter gets the ExtraTech provider, which receives
			// none of these arguments.
			if (plotter.IsKinematix)
			{
				CommandProvider.Set(new CallabexTableControllerCommandProvider(plotter, settings, isPlotToFile));
			}
			else
			{
				CommandProvider.Set(new ExtraTechControllerCommandProvider());
			}
		}

        /// <summary>
        /// Resets the current provider's own state; the slot keeps the same provider, so later
        /// calls still reach it.
        /// </summary>
        public static void Reset()
        {
			CommandProvider.Get().Reset();
		}
		#endregion Initialize

		/// <summary>
		/// Read from whichever provider was set last.
		/// </summary>
		public static ControllerType GetControllerType()
		{
			return CommandProvider.Get().ControllerType;
		}

		#region GetCommandString, SetLanguageVersion
		/// <summary>
		/// The params array is passed straight through, so the provider decides how the parameters
		/// fill the command.
		/// </summary>
		public static string GetCommandString(string command, params object[] parameters)
        {
			return CommandProvider.Get().GetCommandString(command, parameters);
		}

		/// <summary>
		/// Changes the current provider's state, so it affects later command strings from that
		/// provider only.
		/// </summary>
		public static void SetLanguageVersion(int version)
		{
			CommandProvider.Get().SetLanguageVersion(version);
		}
		#endregion GetCommandString, SetLanguageVersion

		#region Polaris controller's Y move when changing tool in job
		/// <summary>
		/// Read afresh from the current provider on each access, never cached here.
		/// </summary>
		public static double ToolChangeYPosition
		{
			get { return CommandProvider.Get().ToolChangeYPosition; }
		}
		#endregion

		#region PlotToFile Controller
		public static PolarisDriver PlotToFile
		{
			get { return CommandProvider.Get().PlotToFile; }
        }
		#endregion

		#region GetTimeToPlot
		/// <summary>
		/// The provider estimates the time from the same tree and option objects used to generate
		/// commands.
		/// </summary>
		public static double GetTimeToPlot(IProcessTreeRoot<Core.Entities.Entity> input, Quaneren.Plotting.Drivers.CommandProvider.CommandState commandState, IJobOptions jobOptions, PlotOptions plotOptions, SortingOptions sortOptions)
		{
			return CommandProvider.Get().GetTimeToPlot(input, commandState, jobOptions, plotOptions, sortOptions);
		}
		#endregion

		#region GetCommands
		/// <summary>
		/// Shorter overload that uses localOrigin as the start point too. Example: with localOrigin
		/// (10, 20), the second overload gets (10, 20) for both localOrigin and startPoint.
		/// </summary>
		public static GetInstructionsResult GetCommands(this IProcessTreeRoot<Core.Entities.Entity> input,
			QuanerenRectangularPlotter plotter,
			PolarisDriver driver,
			ToolMap toolMap,
			MaterialInstance currentMaterial,
			double nestedLength,
			Point2d localOrigin,
			PlotOptions plotOptions,
			IJobOptions jobOptions,
			bool firstTableInJob,
			PolarisDriver.JobFinalizationMode finalizationMode,
			Tool cutOffTool,
			Point2d? endPointOverride = null,
			bool skipInitialMoveToElement = false)
		{
			return GetCommands(input, plotter, driver, toolMap, currentMaterial, nestedLength, localOrigin, localOrigin, plotOptions, jobOptions, firstTableInJob, finalizationMode, cutOffTool, endPointOverride, skipInitialMoveToElement);
		}

		/// <summary>
		/// Passes every argument to the provider in the same order; endPointOverride and
		/// skipInitialMoveToElement keep their defaults of null and false unless given.
		/// </summary>
		public static GetInstructionsResult GetCommands(this IProcessTreeRoot<Core.Entities.Entity> input,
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
			return CommandProvider.Get().GetCommands(input, plotter, driver, toolMap, currentMaterial, nestedLength, localOrigin, startPoint, plotOptions, jobOptions, firstTableInJob, finalizationMode, cutOffTool, endPointOverride, skipInitialMoveToElement);
		}
		#endregion GetCommands

		#region MoveTo
		/// <summary>
		/// Both MoveTo overloads return the provider's move lines for one target, given as
		/// coordinates here or as a point below.
		/// </summary>
		public static IEnumerable<string> MoveTo(double x, double y)
		{
			return CommandProvider.Get().GetMoveToInstructions(x, y);
		}

		public static IEnumerable<string> MoveTo(Point2d p)
		{
			return CommandProvider.Get().GetMoveToInstructions(p);
		}
		#endregion MoveTo

		#region PlotToFile
		public static IEnumerable<string> GetPlotToFileStartCommands()
		{
			return CommandProvider.Get().GetPlotToFileStartCommands();
		}

		/// <summary>
		/// Asks the provider to assign mount points to the tools in use; the map it returns feeds
		/// the speed and header methods below.
		/// </summary>
		public static Dictionary<Tool, MountPoint> GetMountPointMap(IEnumerable<Tool> referencedTools, ReadOnlyCollection<MountPoint> mountPoints)
		{
			return CommandProvider.Get().GetMountPointMap(referencedTools, mountPoints);

		}

		/// <summary>
		/// Takes the mount point map built by GetMountPointMap along with the plotter and material,
		/// and returns the provider's value.
		/// </summary>
		public static double GetMinMountpointMaxSpeed(MountPointType mountPointType, Dictionary<Tool, MountPoint> mountPointMap, QuanerenRectangularPlotter plotter, MaterialTemplate material)
		{
			return CommandProvider.Get().GetMinMountPointMaxSpeed(mountPointType, mountPointMap, plotter, material);
		}

		/// <summary>
		/// Uses the same mount point map and job option value as the plot-to-file job header.
		/// </summary>
		public static IEnumerable<string> GetPlotToFilePassHeader(Dictionary<Tool, MountPoint> mountPointMap, QuanerenRectangularPlotter plotter, MaterialTemplate material, int jobOptionValue)
		{
			return CommandProvider.Get().GetPlotToFilePassHeader(mountPointMap, plotter, material, jobOptionValue);
		}

		public static IEnumerable<string> GetPassHeader(int jobOptionValue, RectangularBounds maxStartBounds, double maxPlotSpeed, double maxCutSpeed, double maxFreeSpeed)
		{
			return CommandProvider.Get().GetPassHeader(jobOptionValue, maxStartBounds, maxPlotSpeed, maxCutSpeed, maxFreeSpeed);

		}

		/// <summary>
		/// File job header: built from the mount point map, names and the largest nest size; the
		/// live job headers below take speeds and bounds instead.
		/// </summary>
		public static IEnumerable<string> GetPlotToFileJobHeader(
			Dictionary<Tool, MountPoint> mountPointMap,
			QuanerenRectangularPlotter plotter,
			MaterialTemplate material,
			double displayWidth,
			string projectName,
			string currentNestName,
			string currentNestNumber,
			int jobOptionValue,
			RectangularBounds maxNestSize)
		{
			return CommandProvider.Get().GetPlotToFileJobHeader(mountPointMap, plotter, material, displayWidth, projectName, currentNestName, currentNestNumber, jobOptionValue, maxNestSize);
		}

		public static IEnumerable<string> GetJobHeader(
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
			return CommandProvider.Get().GetJobHeader(displayWidth, currentNestName, currentNestNumber, jobOptionValue, maxStartBounds, maxPlotSpeed, maxCutSpeed, maxFreeSpeed, firstLine, secondLine, projectName, powerSettings);
		}

		/// <summary>
		/// Same argument list as GetJobHeader; the provider decides how the conveyor header
		/// differs.
		/// </summary>
		public static IEnumerable<string> GetConveyorJobHeader(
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
			PowerLevelSettings powerLevelSettings)
		{
			return CommandProvider.Get().GetConveyorJobHeader(displayWidth, currentNestName, currentNestNumber, jobOptionValue, maxStartBounds, maxPlotSpeed, maxCutSpeed, maxFreeSpeed, firstLine, secondLine, projectName, powerLevelSettings);
		}
		#endregion PlotToFile

		#region GetJobOptionValue
		/// <summary>
		/// Folds the conveyor, pass and table flags plus the plot options into one integer, which
		/// the header methods take as jobOptionValue.
		/// </summary>
		public static int GetJobOptionValue(bool isConveyor, PlotOptions plotOptions, bool isFirstPass, bool startJobAtLocalHome, bool moreTablesAvailable)
		{
			return CommandProvider.Get().GetJobOptionValue(isConveyor, plotOptions, isFirstPass, startJobAtLocalHome, moreTablesAvailable);
		}
		#endregion GetJobOptionValue

		#region Helpers
		/// <summary>
		/// Appends the provider's formatted comment as a single entry of the list.
		/// </summary>
		public static void AddComment(this List<string> commands, string comment)
		{
			commands.Add(CommandProvider.Get().GetComment(comment));
		}

		/// <summary>
		/// The provider adds to the list itself, so it decides what and how many lines a flush
		/// adds.
		/// </summary>
		public static void AddFlushPlot(this List<string> commands)
		{
			CommandProvider.Get().AddFlushPlot(commands);
		}
		#endregion
		
		#region Plot To File End Frame/Table
		/// <summary>
		/// End-of-frame overloads differ only in whether an end point is given along with the
		/// convey distance.
		/// </summary>
		public static IEnumerable<string> GetEndConveyorFrameInstruction(double conveyDistance)
		{
			return CommandProvider.Get().GetEndConveyorFrameInstruction(conveyDistance);
		}
		public static IEnumerable<string> GetEndConveyorFrameInstruction(double x, double y, double conveyDistance)
		{
			return CommandProvider.Get().GetEndConveyorFrameInstruction(x, y, conveyDistance);
		}

		/// <summary>
		/// End-of-table overloads cover each mix of end point and convey distance; each one
		/// forwards to the provider method with the same arguments.
		/// </summary>
		public static IEnumerable<string> GetEndConveyorTableInstruction()
		{
			return CommandProvider.Get().GetEndConveyorTableInstruction();
		}

		public static IEnumerable<string> GetEndConveyorTableInstruction(double conveyDistance)
		{
			return CommandProvider.Get().GetEndConveyorTableInstruction(conveyDistance);
		}

		public static IEnumerable<string> GetEndConveyorTableInstruction(double endPointX, double endPointY)
		{
			return CommandProvider.Get().GetEndConveyorTableInstruction(endPointX, endPointY);
		}

		public static IEnumerable<string> GetEndConveyorTableInstruction(double endPointX, double endPointY, double conveyDistance)
		{
			return CommandProvider.Get().GetEndConveyorTableInstruction(endPointX, endPointY, conveyDistance);
		}
		#endregion

		/// <summary>
		/// The provider turns the given image data command into the form it sends.
		/// </summary>
		public static string GetPrintImageDataCommand(string command)
		{
			return CommandProvider.Get().GetPrintImageDataCommand(command);
		}
	} // class PolarisPlottingCommandProvider
} // namespace
