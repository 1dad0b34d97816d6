/*
 * Maps keyboard shortcuts to editing tool types and switches the editor's active tool when one of
 * those shortcuts fires. A static table pairs each key profile with a ToolType record. The
 * Profiles property hands that table's keys to the input system, and Execute looks the firing
 * profile up in the same table. Depending on the record's flag, the tool is either activated
 * through the group call on EditingSource or assigned directly as EditingToolType. The table is
 * static, so every instance shares it, and nothing in this class changes it after type
 * initialization.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Pattern.Tools.Actions;
using Quaneren.Presentation.Pattern.Tools.Coordinates;
using Quaneren.Presentation.Pattern.Tools.Creating;
using Quaneren.Presentation.Pattern.Tools.Editing;
using Quaneren.Presentation.Pattern.Tools.Guides;
using Quaneren.Presentation.Pattern.Tools.Replacing;

namespace Quaneren.Presentation.Pattern.Actions
{
	/// <summary>
	/// A single action registered under one Id that covers many shortcuts. Which tool it activates
	/// depends only on which profile triggered it.
	/// </summary>
	public sealed class ActivateEditingTool : Action
	{
		#region class ToolType

		/// <summary>
		/// Value record stored per shortcut: the tool's runtime Type plus a flag that chooses the
		/// activation route in Execute.
		/// </summary>
		private class ToolType
		{
			/// <summary>
			/// Passed unchanged to EditingSource, either as the group call's first argument or as
			/// the new EditingToolType.
			/// </summary>
			public readonly Type Type;
			/// <summary>
			/// When true, Execute calls ActivateEditingToolInGroup instead of assigning
			/// EditingToolType. In the table, only the SingleNotchCreationTool and ExtendTrimTool
			/// entries set it.
			/// </summary>
			public readonly bool ActivateInGroup;

			/// <summary>
			/// activateInGroup defaults to false, so most table entries pass only the type.
			/// </summary>
			public ToolType(
				Type type,
				bool activateInGroup = false)
			{
				Type = type;
				ActivateInGroup = activateInGroup;
			}
		}

		#endregion

		#region Constants

		/// <summary>
		/// Used both as this action's Id and as the first argument of every profile in the table,
		/// which ties each shortcut back to this action.
		/// </summary>
		private const string cId = "ActivateEditingTool";

		#endregion

		#region Statics

		/// <summary>
		/// Shortcut-to-tool table. The same key can appear several times with different modifier
		/// lists and ModifierKeyState values. For example, M alone selects MeasureTool, M with Ctrl
		/// and One selects MirrorTool, M with Alt and One selects MergeTool, and M with Alt plus
		/// Ctrl and Two selects MoveTool. The collection initializer calls Add for each entry, so
		/// if two profiles compare equal, type initialization throws. A new shortcut must therefore
		/// differ from every existing one in key, modifiers or state.
		/// </summary>
		private static readonly Dictionary<Profile, ToolType> ProfileTypes = new Dictionary<Profile, ToolType>
		{
			// Coordinates
			{ new KeyProfile(cId, Key.M, KeyState.Down, false), new ToolType(typeof(MeasureTool)) },
			// Creation
			{ new KeyProfile(cId, Key.P, KeyState.Down, false), new ToolType(typeof(PointCreationTool)) },
			{ new KeyProfile(cId, Key.L, KeyState.Down, false), new ToolType(typeof(LineCreationTool)) },
			{ new KeyProfile(cId, Key.Y, KeyState.Down, false), new ToolType(typeof(PolyCreationTool)) },
			{ new KeyProfile(cId, Key.B, KeyState.Down, false), new ToolType(typeof(BezierCreationTool)) },
			{ new KeyProfile(cId, Key.E, KeyState.Down, false), new ToolType(typeof(SplineCreationTool)) },
			{ new KeyProfile(cId, Key.A, KeyState.Down, false), new ToolType(typeof(ArcCreationTool)) },
			{ new KeyProfile(cId, Key.S, KeyState.Down, false), new ToolType(typeof(ArcSweepCreationTool)) },
			{ new KeyProfile(cId, Key.C, KeyState.Down, false), new ToolType(typeof(CircleCreationTool)) },
			{ new KeyProfile(cId, Key.I, KeyState.Down, false), new ToolType(typeof(EllipseCreationTool)) },
			{ new KeyProfile(cId, Key.R, KeyState.Down, false), new ToolType(typeof(RectangleCreationTool)) },
			{ new KeyProfile(cId, Key.G, KeyState.Down, false), new ToolType(typeof(PolygonCreationTool)) },
			{ new KeyProfile(cId, Key.T, KeyState.Down, false), new ToolType(typeof(TriangleCreationTool)) },
			{ new KeyProfile(cId, Key.W, KeyState.Down, false), new ToolType(typeof(TextCreationTool)) },
			{ new ModifierKeyProfile(cId, Key.W, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One), new ToolType(typeof(BarcodeCreationTool)) },
			{ new ModifierKeyProfile(cId, Key.N, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift }, ModifierKeyState.Two), new ToolType(typeof(SingleNotchCreationTool), true) },
			{ new ModifierKeyProfile(cId, Key.M, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift }, ModifierKeyState.Two), new ToolType(typeof(MidpointNotchCreationTool)) },
			{ new ModifierKeyProfile(cId, Key.E, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift }, ModifierKeyState.Two), new ToolType(typeof(EvenlySpacedNotchCreationTool)) },
			{ new ModifierKeyProfile(cId, Key.P, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl, Key.RightAlt, Key.LeftAlt }, ModifierKeyState.Two), new ToolType(typeof(AnchorCreationTool)) },
			{ new ModifierKeyProfile(cId, Key.O, KeyState.Down, false, new[] { Key.LeftAlt, Key.LeftCtrl, Key.RightAlt, Key.RightCtrl }, ModifierKeyState.Two), new ToolType(typeof(OriginTool)) },
			{ new ModifierKeyProfile(cId, Key.B, KeyState.Down, false, new[] { Key.LeftAlt, Key.LeftCtrl, Key.RightAlt, Key.RightCtrl }, ModifierKeyState.Two), new ToolType(typeof(BreakTool)) },
			{ new ModifierKeyProfile(cId, Key.OemPlus, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One), new ToolType(typeof(AddRemovePointsTool)) },
			{ new ModifierKeyProfile(cId, Key.OemPlus, KeyState.Down, false, new[] { Key.LeftCtrl, Key.LeftShift, Key.RightCtrl, Key.RightShift }, ModifierKeyState.Two), new ToolType(typeof(PointAtDistanceTool)) },
			{ new ModifierKeyProfile(cId, Key.Oem4, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One), new ToolType(typeof(AlignTool)) },
			{ new ModifierKeyProfile(cId, Key.Oem6, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One), new ToolType(typeof(AlignParallelTool)) },
			{ new ModifierKeyProfile(cId, Key.L, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One), new ToolType(typeof(LengthTool)) },
			// Modification
			{ new KeyProfile(cId, Key.X, KeyState.Down, false), new ToolType(typeof(ExtendTrimTool), true) },
			{ new ModifierKeyProfile(cId, Key.M, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One), new ToolType(typeof(MirrorTool)) },
			{ new ModifierKeyProfile(cId, Key.M, KeyState.Down, false, new[] { Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One), new ToolType(typeof(MergeTool)) },
			{ new ModifierKeyProfile(cId, Key.M, KeyState.Down, false, new[] { Key.LeftAlt, Key.LeftCtrl, Key.RightAlt, Key.RightCtrl }, ModifierKeyState.Two), new ToolType(typeof(MoveTool)) },
			{ new ModifierKeyProfile(cId, Key.R, KeyState.Down, false, new[] { Key.LeftAlt, Key.LeftCtrl, Key.RightAlt, Key.RightCtrl }, ModifierKeyState.Two), new ToolType(typeof(RotateTool)) },
			{ new ModifierKeyProfile(cId, Key.S, KeyState.Down, false, new[] { Key.LeftShift, Key.LeftCtrl, Key.RightShift, Key.RightCtrl }, ModifierKeyState.Two), new ToolType(typeof(ScaleTool)) },
			{ new ModifierKeyProfile(cId, Key.T, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One), new ToolType(typeof(ThinTool)) },
			{ new ModifierKeyProfile(cId, Key.C, KeyState.Down, false, new[] { Key.LeftCtrl, Key.RightCtrl, Key.LeftShift, Key.RightShift }, ModifierKeyState.Two), new ToolType(typeof(CircleToPointTool)) },
			{ new ModifierKeyProfile(cId, Key.L, KeyState.Down, false, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One), new ToolType(typeof(DuplicateArrayTool)) },
			{ new ModifierKeyProfile(cId, Key.K, KeyState.Down, false, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One), new ToolType(typeof(DuplicateDeltaTool)) },
			{ new ModifierKeyProfile(cId, Key.O, KeyState.Down, false, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One), new ToolType(typeof(DuplicateOffsetTool)) },
			{ new ModifierKeyProfile(cId, Key.P, KeyState.Down, false, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One), new ToolType(typeof(DuplicatePolarArrayTool)) },
			{ new ModifierKeyProfile(cId, Key.S, KeyState.Down, false, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One), new ToolType(typeof(ConvertToSplineTool)) },
			{ new ModifierKeyProfile(cId, Key.F, KeyState.Down, false, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One), new ToolType(typeof(ArcFitTool)) },
			{ new ModifierKeyProfile(cId, Key.U, KeyState.Down, false, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One), new ToolType(typeof(ArcOffsetTool)) },
			{ new ModifierKeyProfile(cId, Key.J, KeyState.Down, false, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One), new ToolType(typeof(ConvertToBezierTool)) },
			{ new ModifierKeyProfile(cId, Key.I, KeyState.Down, false, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One), new ToolType(typeof(BezierFitTool)) },
			{ new KeyProfile(cId, Key.F, KeyState.Down, false), new ToolType(typeof(ArcFilletTool)) },
			{ new KeyProfile(cId, Key.J, KeyState.Down, false), new ToolType(typeof(BezierFilletTool)) },
			// Guides
			{ new ModifierKeyProfile(cId, Key.H, KeyState.Down, false, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One), new ToolType(typeof(NormalGuideTool)) },
			{ new ModifierKeyProfile(cId, Key.Y, KeyState.Down, false, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One), new ToolType(typeof(AngleGuideTool)) },
			{ new ModifierKeyProfile(cId, Key.T, KeyState.Down, false, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One), new ToolType(typeof(TangentGuideTool)) },
			{ new ModifierKeyProfile(cId, Key.G, KeyState.Down, false, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One), new ToolType(typeof(DistanceGuideTool)) },
		};

		#endregion

		#region Constructor

		/// <summary>
		/// The editor and the false flag go straight to the Action base; the constructor adds no
		/// state of its own.
		/// </summary>
		public ActivateEditingTool(IEditor editor) : base(editor, false)
		{
		}

		#endregion

		#region Properties

		/** @inheritdoc */
		public override string Id => cId;

		/** @inheritdoc */
		public override IEnumerable<Profile> Profiles => ProfileTypes.Keys;

		#endregion

		#region Functions

		/** @inheritdoc */
		public override void Execute(ProfileData data)
		{
			// Does nothing while the base reports IsBusy, and silently ignores any profile the
			// table does not contain; neither case raises an exception. Because Profiles exposes
			// this same dictionary's keys, the profiles the action advertises and the ones it can
			// resolve stay in step.
			if (IsBusy || !ProfileTypes.TryGetValue(data.Profile, out ToolType toolType))
				return;

			// Entries flagged ActivateInGroup go through EditingSource.ActivateEditingToolInGroup
			// with fixed true and false arguments. All others simply replace
			// EditingSource.EditingToolType with the mapped type, e.g. pressing L alone sets it to
			// LineCreationTool.
			if (toolType.ActivateInGroup)
				EditingSource.ActivateEditingToolInGroup(toolType.Type, true, false);
			else
				EditingSource.EditingToolType = toolType.Type;
		}

		#endregion
	}
}
