using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Pattern.States;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Actions
{
	/// <summary>
	/// Commits dragged geometry points along axis.
	/// </summary>
	/// <remarks>
	///		<para><b>Profiles:</b></para>
	///		<list type="bullet">
	///			<item>Shift + LeftButton/Up down</item>
	///			<item>Left Ctrl + Left Shift + Right Ctrl + Right Shift + LeftButton/Up down</item>
	///			<item>Left Alt + Left Shift + Right Alt + Right Shift + LeftButton/Up down</item>
	///			<item>Left Shift + Right Shift + Left Ctrl/Right Ctrl + Left Alt/Right Alt + LeftButton/Up</item>
	///		</list>
	/// </remarks>
	public sealed class CommitDraggedGeometryPointsAlongAxis : Action
	{
		public CommitDraggedGeometryPointsAlongAxis(IEditor editor) : base(editor, false)
		{
		}

		/// <summary>
		/// Gets the action id.
		/// </summary>
		public override string Id => nameof(CommitDraggedGeometryPointsAlongAxis);

		/// <summary>
		/// Gets profiles which trigger action.
		/// </summary>
		public override IEnumerable<Profile> Profiles
		{
			get
			{
				// The last profile accepts any modifier as optional, so a left button release
				// commits the axis drag whichever modifiers are held.
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left, new[] { Key.LeftCtrl, Key.LeftShift, Key.RightCtrl, Key.RightShift }, ModifierKeyState.Two);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left, new[] { Key.LeftAlt, Key.LeftShift, Key.RightAlt, Key.RightShift }, ModifierKeyState.Two);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left, ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);
			}
		}

		/// <summary>
		/// Executes the action.
		/// </summary>
		/// <param name="data">The profile data.</param>
		public override void Execute(ProfileData data)
		{
			// Only an axis drag in progress is committed; otherwise the release is left for other
			// actions.
			if (!(CurrentState is States.DragGeometryPointsAlongAxis state))
				return;

			// Guides are removed before entities are replaced, so no guide outlives the drag.
			Canvas.RemoveRenderDescriptions(state.GuideRenderDescriptions);

			var position = SnapController.TargetCanvasPosition;

			// Without a reference position the snapped canvas position is used unconstrained.
			if (state.ReferencePosition != null)
				position = DragGeometryPointsAlongAxis.GetConstrainedAxisPosition(state.ReferencePosition.Value, position);

			// Unlike the scaling variant there is no Distinct, so an entity with several dragged
			// points appears once per point.
			var oldEntities = state.GeometryPoints.Select(p => p.ParentVisual.Entity).ToReadOnly();
			var newEntities = state.GetEntities(position).ToReadOnly();

			var report = new CommitDraggedGeometryPointsReport(oldEntities, newEntities, state.GeometryPoints, position);
			ReplaceEntities(oldEntities, newEntities, report, checkDuplicateIds: false);
			// Unlike the scaling variant, data is not checked for null here, so a null value
			// throws.
			data.IsHandled = true;
		}
	}
}
