using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Pattern.States;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Actions
{
	/// <summary>
	/// Commits dragged geometry points along axis with scaling. 
	/// </summary>
	/// <remarks>
	///		<para><b>Profiles:</b></para>
	///		<list type="bullet">
	///			<item>Shift + LeftButton/Up down</item>
	///			<item>Left Shift + Left Alt + LeftButton/Up down</item>
	///			<item>Right Shift + Right Alt + LeftButton/Up down</item>
	///		</list>
	/// </remarks>
	public sealed class CommitDraggedGeometryPointsAlongAxisWithScaling : Action
	{
		public CommitDraggedGeometryPointsAlongAxisWithScaling(IEditor editor) : base(editor, false)
		{
		}

		/// <summary>
		/// Gets the action id.
		/// </summary>
		public override string Id => nameof(CommitDraggedGeometryPointsAlongAxisWithScaling);

		/// <summary>
		/// Gets profiles which trigger action.
		/// </summary>
		public override IEnumerable<Profile> Profiles
		{
			get
			{
				// Releasing the left button with Shift, alone or with Alt on the same side,
				// commits the scaled drag.
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left, new[] { Key.LeftShift, Key.LeftAlt }, ModifierKeyState.Two);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left, new[] { Key.RightShift, Key.RightAlt }, ModifierKeyState.Two);
			}
		}

		/// <summary>
		/// Executes the action.
		/// </summary>
		/// <param name="data">The profile data.</param>
		public override void Execute(ProfileData data)
		{
			// Only a scaling axis drag is committed; in any other state the button release is left
			// for other actions.
			if (!(CurrentState is States.DragGeometryPointsAlongAxisWithScaling state))
				return;

			// Guide lines are removed before the entities are replaced, so they do not stay on the
			// canvas after the drag ends.
			Canvas.RemoveRenderDescriptions(state.GuideRenderDescriptions);

			var position = SnapController.TargetCanvasPosition;

			// With a reference position, the drop point is constrained to the axis; without one
			// the snapped position is used as it is.
			if (state.ReferencePosition != null)
				position = DragGeometryPointsAlongAxis.GetConstrainedAxisPosition(state.ReferencePosition.Value, position);

			// Distinct gives one old entity per entity even when several dragged points belong to
			// it, while newEntities keeps one result per point.
			var oldEntities = state.GeometryPoints.Select(p => p.ParentVisual.Entity).Distinct().ToReadOnly();
			var newEntities = state.GeometryPoints.Select(p => DragGeometryPointsWithScaling.GetScaledEntity(p, position)).ToReadOnly();

			var report = new CommitDraggedGeometryPointsWithScalingReport(oldEntities, newEntities, state.GeometryPoints, position);
			ReplaceEntities(oldEntities, newEntities, report, checkDuplicateIds: false);

			// data may be null here, in which case handled marking is skipped.
			if (data != null)
				data.IsHandled = true;
		}
	}
}
