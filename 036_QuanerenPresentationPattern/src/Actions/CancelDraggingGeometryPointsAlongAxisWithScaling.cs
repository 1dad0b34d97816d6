/*
 * Cancels an axis-locked geometry point drag with scaling on Escape with one Shift held, or on a
 * mouse move with Alt and Shift on the same side. It removes the drag's guide and turns snapping
 * off, then passes the dragged points to the base class's Cancel.
 */
namespace Quaneren.Presentation.Pattern.Actions
{
	using System.Collections.Generic;
	using System.Windows.Input;
	using Core.Inputs.Profiles;
	using Core.Inputs.Profiles.Keyboard;
	using Core.Inputs.Profiles.Mouse;
	using States;

	public sealed class CancelDraggingGeometryPointsAlongAxisWithScaling : CancelGeometryPointOperationBase
	{
		public CancelDraggingGeometryPointsAlongAxisWithScaling(IEditor editor) : base(editor) { }

		public override string Id => nameof(CancelDraggingGeometryPointsAlongAxisWithScaling);

		public override IEnumerable<Core.Inputs.Profile> Profiles
		{
			get
			{
				yield return new ModifierKeyProfile(Id, Key.Escape, KeyState.Down, false, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One);

				// Mouse move with both button states Pressed and both keys of the left pair; the
				// next profile does the same for the right pair.
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Pressed, new[] { Key.LeftAlt, Key.LeftShift }, ModifierKeyState.Two);
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Pressed, new[] { Key.RightAlt, Key.RightShift }, ModifierKeyState.Two);
			}
		}

		public override void Execute(Core.Inputs.ProfileData data)
		{
			// Other states are ignored, so these profiles have no effect outside this kind of
			// drag.
			if (!(CurrentState is States.DragGeometryPointsAlongAxisWithScaling dragGeometryPoints))
			{
				return;
			}

			Canvas.RemoveRenderDescriptions(dragGeometryPoints.GuideRenderDescriptions, true);

			SnapController.Disable(true);

			// The guide and snapping are cleared before the base Cancel gets the dragged geometry
			// points.
			Cancel(dragGeometryPoints.GeometryPoints);
		}
	}
}
