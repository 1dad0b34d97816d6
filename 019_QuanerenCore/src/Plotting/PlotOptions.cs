using System;
using System.Runtime.Serialization;
using JetBrains.Annotations;

using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Mathematics;

namespace Quaneren.Core.Plotting
{
	/// <summary>
	/// Defines Options to be used for plotting
	/// </summary>
	[DataContract(Namespace = PlottingConstants.PlottingNamespace)]
	[System.Reflection.Obfuscation(Exclude = true)]
	public class PlotOptions : IExtensibleDataObject
	{
		/// <summary>
		/// These obsolete members stay declared so older saved data keeps its element names; they
		/// are never set.
		/// </summary>
		[DataMember(Name = "HomeAfterPass")]
		[Obsolete]
		private readonly bool _homeAfterPass;
		[DataMember(Name = "HomeWhenFinished")]
		[Obsolete]
		private readonly bool _homeWhenFinished;
		[DataMember(Name = "MarkAllThenHome")]
		[Obsolete]
		private readonly bool _markAllThenHome;
		[DataMember(Name = "CutoffLeft")]
		[Obsolete]
		private readonly bool _cutoffLeft;

		/// <summary>
		/// Default cutoff right
		/// </summary>
		public const bool CutOffRightDefault = false;
		[DataMember(Name = "CutoffRight")]
		private readonly bool _cutoffRight = CutOffRightDefault;
		/// <summary>
		/// CutoffRight and IsCutoffEnabled read the same field.
		/// </summary>
		public bool CutoffRight => _cutoffRight;

		/// <summary>
		/// Gets whether the cutoff is enabled.
		/// </summary>
		public bool IsCutoffEnabled => _cutoffRight;
		[DataMember(Name = "CutoffTool")]
		private readonly ToolReference _cutoffTool = DefaultCutoffTool;
		/// <summary>
		/// Tool 0 of the cut process is the fallback for a missing reference.
		/// </summary>
		public static ToolReference DefaultCutoffTool = new ToolReference(ProcessType.Cut, 0);
		/// <summary>
		/// Refers to an actual cutoff tool. <c>null</c> if there is no cutoff tool, or if the cutoff tool
		/// remains unspecified.
		/// </summary>
		public ToolReference CutoffTool => _cutoffTool ?? DefaultCutoffTool;

		/// <summary>
		/// Gets the cutoff <see cref="Tool"/>, if it's enabled and hasn't be disabled.
		/// </summary>
		/// <param name="tools">The <see cref="ToolCollection"/> to get the <see cref="Tool"/> from.</param>
		/// <returns>The cutoff <see cref="Tool"/>, if it's enabled and hasn't be disabled, otherwise <c>null</c>.</returns>
		public Tool GetCutOffTool([CanBeNull] ToolCollection tools)
		{
			// This overload does not check CutoffRight; the ToolMap overload does.
			if(tools != null && CutoffTool != null)
				return tools.GetTool(CutoffTool);
			return null;
		}
		/// <summary>
		/// Gets the cutoff <see cref="Tool"/>, if it's enabled and hasn't be disabled.
		/// </summary>
		/// <param name="toolMap">The <see cref="ToolMap"/> to get the <see cref="Tool"/> from.</param>
		/// <returns>The cutoff <see cref="Tool"/>, if it's enabled and hasn't be disabled, otherwise <c>null</c>.</returns>
		public Tool GetCutOffTool([CanBeNull] ToolMap toolMap)
		{
			// When the cutoff is switched off, this returns null even if a tool is configured.
			if(!CutoffRight || CutoffTool == null) return null;
			// An empty map returns early instead of building an empty collection.
			if(toolMap == null || toolMap.Count == 0) return null;

			// The map is wrapped in a new ToolCollection on every call.
			return GetCutOffTool(new ToolCollection(toolMap.Tools()));
		}

		/// <summary>
		/// Default do not advance conveyer
		/// </summary>
		public const bool DoNotAdvanceConveyerDefault = false;
		/// <summary>
		/// A field initializer does not run during data contract deserialization, so a missing
		/// element reads as false, which matches the default.
		/// </summary>
		[DataMember(Name = "DoNotAdvanceConveyer")]
		private readonly bool _doNotAdvanceConveyer = DoNotAdvanceConveyerDefault;
		/// <summary>
		/// If <c>true</c>, the conveyer won't advance even if there are queued up <see cref="NestItem"/>s
		/// </summary>
		public bool DoNotAdvanceConveyer => _doNotAdvanceConveyer;

		/// <summary>
		/// Default bypass last frame advance
		/// </summary>
		public const bool DoNotConveyLastFrameDefault = false;
		[DataMember(Name = "DoNotConveyLastFrame")]
		private readonly bool _doNotConveyLastFrame = DoNotConveyLastFrameDefault;
		/// <summary>
		/// If <c>true</c>, the <see cref="NestItem">Nested Sheet</see> should end on same frame it was started.
		/// </summary>
		public bool DoNotConveyLastFrame => _doNotConveyLastFrame;

		/// <summary>
		/// Determines if the plot job ends when the nest does.
		/// </summary>
		public const bool ManualFrameConveyDefault = false;
		[DataMember(Name = "ManualFrameConvey")]
		private readonly bool _manualFrameConvey = ManualFrameConveyDefault;
		/// <summary>
		/// Determines if the plot job ends when the nest does.
		/// </summary>
		public bool ManualFrameConvey => _manualFrameConvey;

		/// <summary>
		/// Default internal notch execution style to use for the plot
		/// </summary>
		public const ExecutionStyle InternalNotchExecutionStyleDefault = ExecutionStyle.Discrete;
		/// <summary>
		/// This has no initializer, so the default comes only from the parameterized constructor;
		/// the parameterless constructor and deserialization leave the enum's zero value.
		/// </summary>
		[DataMember(Name = "InternalNotchExecutionStyle")]
		private ExecutionStyle _internalNotchExecutionStyle;
		/// <summary>
		/// Gets a value indicating what execution style should be used for the internal notch job
		/// </summary>
		public ExecutionStyle InternalNotchExecutionStyle => _internalNotchExecutionStyle;

		/// <summary>
		/// This value determines if overlaps and edge spacings should be hidden in the GUI
		/// </summary>
		public const bool HideOverlapAndEdgeSpacingDefault = false;
		[DataMember(Name = "HideOverlapAndEdgeSpacing")]
		private readonly bool _hideOverlapAndEdgeSpacing = HideOverlapAndEdgeSpacingDefault;
		/// <summary>
		/// This value determines if overlaps and edge spacings should be hidden in the GUI
		/// </summary>
		public bool HideOverlapAndEdgeSpacing => _hideOverlapAndEdgeSpacing;

		/// <summary>
		/// This value determines if the blower is turned on when the job starts
		/// </summary>
		public const bool StartBlowerOnJobStartDefault = false;
		[DataMember(Name = "StartBlowerOnJobStart")]
		private readonly bool _startBlowerOnJobStart = StartBlowerOnJobStartDefault;
		/// <summary>
		/// This value determines if the blower is turned on when the job starts
		/// </summary>
		public bool StartBlowerOnJobStart => _startBlowerOnJobStart;

		/// <summary>
		/// This value determines if the blower is turned off when the job completes
		/// </summary>
		public const bool StopBlowerOnJobCompleteDefault = false;
		[DataMember(Name = "StopBlowerOnJobComplete")]
		private readonly bool _stopBlowerOnJobComplete = StopBlowerOnJobCompleteDefault;
		/// <summary>
		/// This value determines if the blower is turned off when the job completes
		/// </summary>
		public bool StopBlowerOnJobComplete => _stopBlowerOnJobComplete;

		/// <summary>
		/// This value determines if the plotting dialog closes itself when the plot job is done
		/// </summary>
		public const bool ClosePlotDialogOnJobCompleteDefault = false;
		[DataMember(Name = "ClosePlotDialogOnJobComplete")]
		private readonly bool _closePlotDialogOnJobComplete = ClosePlotDialogOnJobCompleteDefault;
		/// <summary>
		/// This value determines if the plotting dialog closes itself when the plot job is done
		/// </summary>
		public bool ClosePlotDialogOnJobComplete => _closePlotDialogOnJobComplete;

		/// <summary>
		/// This value determines if the machine should start the next table at the local home position
		/// </summary>
		public const bool StartNextTableAtLocalHomeDefault = false;

		[DataMember(Name = "StartNextTableAtLocalHome")]
		private readonly bool _startNextTableAtLocalHome = StartNextTableAtLocalHomeDefault;

		/// <summary>
		/// This value determines if the machine should start the next table at the local home position
		/// </summary>
		public bool StartNextTableAtLocalHome => _startNextTableAtLocalHome;

		/// <summary>
		/// This value determines if the machine should do the last part at the local home position
		/// </summary>
		public const bool StartLastTableAtLocalHomeDefault = false;

		[DataMember(Name = "StartLastTableAtLocalHome")]
		private readonly bool _startLastTableAtLocalHome = StartLastTableAtLocalHomeDefault;

		/// <summary>
		/// This value determines if the machine should do the last part at the local home position
		/// </summary>
		public bool StartLastTableAtLocalHome => _startLastTableAtLocalHome;

		/// <summary>
		/// Default value for machine park option
		/// </summary>
		public const MachineParkOptions ParkPositionDefault = MachineParkOptions.StopWhenFinished;
		/// <summary>
		/// This has no initializer either: the parameterless constructor and data without this
		/// element give the enum's zero value, not ParkPositionDefault.
		/// </summary>
		[DataMember(Name = "ParkPosition")]
		private readonly MachineParkOptions _parkPosition;
		/// <summary>
		/// Token that indicates machine headworks park position.
		/// </summary>
		public MachineParkOptions ParkPosition => _parkPosition;

		/// <summary>
		/// This is not read-only because OnDeserialized may replace a stored 0 with the default.
		/// </summary>
		[DataMember(Name = "DistanceBeyondNest")]
		private double _distanceBeyondNest;
		/// <summary>
		/// Distance in inches to travel past the nest (L-) or the minimum travel area (R+) upon plot completion
		/// </summary>
		public const double DefaultBeyondNest = 3;
		/// <summary>
		/// Distance in inches to travel past the nest (L-) or the minimum travel area (R+) upon plot completion
		/// </summary>
		public double DistanceBeyondNest => _distanceBeyondNest;

		/// <summary>
		/// Initializers are skipped on deserialization, so OnDeserializing sets the 0.25 default
		/// before stored data is read.
		/// </summary>
		[DataMember(Name = "CutoffGap")]
		private double _cutoffGap = DefaultCutoffGap;
		/// <summary>
		/// Default value for cutoff gap
		/// </summary>
		public const Double DefaultCutoffGap = 0.25;
		/// <summary>
		/// Amount of inches to cut after table member so machine can pass normally over material
		/// </summary>
		public double CutoffGap => _cutoffGap;

		/// <summary>
		/// Default cutoff is center out
		/// </summary>
		public const bool CutoffIsCenterOutDefault = false;
		[DataMember(Name = "CutoffIsCenterOut")]
		private readonly bool _cutoffIsCenterOut = CutoffIsCenterOutDefault;
		/// <summary>
		/// Cutoff is center out.
		/// </summary>
		public bool CutoffIsCenterOut => _cutoffIsCenterOut;


		/// <summary>
		/// Do not allow process methods to invoke this constructor
		/// </summary>
		public PlotOptions()
		{
			// This repeats the field initializer for the parameterless path.
			_cutoffGap = DefaultCutoffGap;
		}

		[OnDeserializing]
		private void OnDeserializing(StreamingContext c)
		{
			_cutoffGap = DefaultCutoffGap;
		}

		[OnDeserialized]
		public void OnDeserialized(StreamingContext c)
		{
			// A stored or missing 0 is treated as unset and becomes 3 inches, so an explicit zero
			// distance cannot survive a save-and-load round trip.
			if (_distanceBeyondNest.Equals(0.0))
				_distanceBeyondNest = DefaultBeyondNest;
		}

		/// <summary>
		/// cutoffTool defaults to null here, and the CutoffTool property then reports
		/// DefaultCutoffTool.
		/// </summary>
		public PlotOptions(
			MachineParkOptions parkPosition = ParkPositionDefault,
			double distanceBeyondNest = DefaultBeyondNest,
			bool cutoffRight = CutOffRightDefault,
			ToolReference cutoffTool = null,
			ExecutionStyle internalNotchExecutionStyle = InternalNotchExecutionStyleDefault,
			bool doNotAdvanceConveyer = DoNotAdvanceConveyerDefault,
			bool doNotConveyLastFrame = DoNotConveyLastFrameDefault,
			bool manualFrameConvey = ManualFrameConveyDefault,
			bool hideOverlapAndEdgeSpacing = HideOverlapAndEdgeSpacingDefault,
			bool startBlowerOnJobStart = StartBlowerOnJobStartDefault,
			bool stopBlowerOnJobComplete = StopBlowerOnJobCompleteDefault,
			bool closePlotDialogOnJobComplete = ClosePlotDialogOnJobCompleteDefault,
			bool startNextTableAtLocalHome = StartNextTableAtLocalHomeDefault,
			bool startLastTableAtLocalHome = StartLastTableAtLocalHomeDefault,
			double cutoffGap = DefaultCutoffGap,
			bool cutoffIsCenterOut = CutoffIsCenterOutDefault
		)
		{
			// A null is stored as given; readers go through CutoffTool, which falls back to the
			// default.
			_cutoffTool = cutoffTool;
			_parkPosition = parkPosition;
			_distanceBeyondNest = distanceBeyondNest;
			_cutoffRight = cutoffRight;
			_internalNotchExecutionStyle = internalNotchExecutionStyle;
			_doNotAdvanceConveyer = doNotAdvanceConveyer;
			_doNotConveyLastFrame = doNotConveyLastFrame;
			_manualFrameConvey = manualFrameConvey;
			_hideOverlapAndEdgeSpacing = hideOverlapAndEdgeSpacing;
			_startBlowerOnJobStart = startBlowerOnJobStart;
			_stopBlowerOnJobComplete = stopBlowerOnJobComplete;
			_closePlotDialogOnJobComplete = closePlotDialogOnJobComplete;
			_startNextTableAtLocalHome = startNextTableAtLocalHome;
			_startLastTableAtLocalHome = startLastTableAtLocalHome;
			_cutoffGap = cutoffGap;
			_cutoffIsCenterOut = cutoffIsCenterOut;
		}

		/// <summary>
		/// Create a new instance of this class from an existing instance with constant members replaced
		/// by specified items.
		/// </summary>
		/// <param name="parkPosition">Value for the <see cref="ParkPosition" /> member</param>
		/// <param name="distanceBeyondNest">Value for the <see cref="DistanceBeyondNest" /> member</param>
		/// <param name="cutoffRight">Value for the <see cref="CutoffRight" /> member</param>
		/// <param name="cutoffTool">A <see cref="ToolReference"/> to a cutoff tool.</param>
		/// <param name="internalNotchExecutionStyle">Value for the <see cref="InternalNotchExecutionStyle" /> member</param>
		/// <param name="doNotAdvanceConveyer">Value for the <see cref="DoNotAdvanceConveyer" /> member</param>
		/// <param name="doNotConveyLastFrame">Value for the <see cref="DoNotConveyLastFrame" /> member</param>
		/// <param name="manualFrameConvey">Value for the <see cref="ManualFrameConvey" /> member</param>
		/// <param name="hideOverlapAndEdgeSpacing">Value for the <see cref="HideOverlapAndEdgeSpacing" /> member</param>
		/// <param name="startBlowerOnJobStart">Value for the <see cref="StartBlowerOnJobStart" /> member</param>
		/// <param name="stopBlowerOnJobComplete">Value for the <see cref="StopBlowerOnJobComplete" /> member</param>
		/// <param name="closePlotDialogOnJobComplete">Value for the <see cref="ClosePlotDialogOnJobComplete" /> member</param>
		/// <param name="startNextTableAtLocalHome">Value for the <see cref="StartNextTableAtLocalHome" /> member</param>
		/// <param name="startLastTableAtLocalHome">Value for the <see cref="StartLastTableAtLocalHome" /> member</param>
		/// <param name="cutoffGap">Value for the <see cref="CutoffGap" /> member</param>
		/// <param name="cutoffIsCenterOut">Value for the <see cref="CutoffIsCenterOut" /> member</param>
		/// <returns>A new instance of this class.</returns>
		[NotNull]
		public PlotOptions With(
			MachineParkOptions? parkPosition = null,
			double? distanceBeyondNest = null,
			bool? cutoffRight = null,
			ToolReference cutoffTool = null,
			ExecutionStyle? internalNotchExecutionStyle = null,
			bool? doNotAdvanceConveyer = null,
			bool? doNotConveyLastFrame = null,
			bool? manualFrameConvey = null,
			bool? hideOverlapAndEdgeSpacing = null,
			bool? startBlowerOnJobStart = null,
			bool? stopBlowerOnJobComplete = null,
			bool? closePlotDialogOnJobComplete = null,
			bool? startNextTableAtLocalHome = null,
			bool? startLastTableAtLocalHome = null,
			double? cutoffGap = null,
			bool? cutoffIsCenterOut = null)
		{
			// A null argument keeps the current value. Because cutoffTool is a reference type,
			// passing null cannot clear it; it keeps the current tool.
			return new PlotOptions(
				parkPosition ?? _parkPosition,
				distanceBeyondNest ?? _distanceBeyondNest,
				cutoffRight ?? _cutoffRight,
				cutoffTool ?? _cutoffTool,
				internalNotchExecutionStyle ?? _internalNotchExecutionStyle,
				doNotAdvanceConveyer ?? _doNotAdvanceConveyer,
				doNotConveyLastFrame ?? _doNotConveyLastFrame,
				manualFrameConvey ?? _manualFrameConvey,
				hideOverlapAndEdgeSpacing ?? _hideOverlapAndEdgeSpacing,
				startBlowerOnJobStart ?? _startBlowerOnJobStart,
				stopBlowerOnJobComplete ?? _stopBlowerOnJobComplete,
				closePlotDialogOnJobComplete ?? _closePlotDialogOnJobComplete,
				startNextTableAtLocalHome ?? _startNextTableAtLocalHome,
				startLastTableAtLocalHome ?? _startLastTableAtLocalHome,
				cutoffGap ?? _cutoffGap,
				cutoffIsCenterOut ?? _cutoffIsCenterOut
			);
		}

		/// <summary>
		/// Creates a non-shallow copy of this instance.
		/// </summary>
		/// <returns>The copied instance.</returns>
		public PlotOptions Clone()
		{
			// The ToolReference is rebuilt from its process type and index so the copy shares no
			// reference object; every other member is a value type.
			return new PlotOptions(
				_parkPosition,
				_distanceBeyondNest,
				_cutoffRight,
				_cutoffTool == null ? null : new ToolReference(_cutoffTool.ProcessType, _cutoffTool.Index),
				_internalNotchExecutionStyle,
				_doNotAdvanceConveyer,
				_doNotConveyLastFrame,
				_manualFrameConvey,
				_hideOverlapAndEdgeSpacing,
				_startBlowerOnJobStart,
				_stopBlowerOnJobComplete,
				_closePlotDialogOnJobComplete,
				_startNextTableAtLocalHome,
				_startLastTableAtLocalHome,
				_cutoffGap,
				_cutoffIsCenterOut
			);
		}

		/// <summary>
		/// This holds unknown elements from newer data so they are written back out when the object
		/// is saved again.
		/// </summary>
		public ExtensionDataObject ExtensionData { get; set; }
	}
}
