/*
 * Ends an axis-locked entity drag on Escape, or on a mouse move, when one Shift key is held. It
 * shows the entities' parts again, removes the axis guide and turns the snap controller off. The
 * editor then moves to an OperationCanceled state.
 */
namespace Quaneren.Presentation.Pattern.Actions
{
	using System.Collections.Generic;
	using System.Windows.Input;
	using Core.Editors;
	using Core.Inputs.Profiles.Keyboard;
	using Core.Inputs.Profiles.Mouse;
	using States;

	public sealed class CancelDraggingEntitiesAlongAxis : Action
	{
		public CancelDraggingEntitiesAlongAxis(IEditor editor) : base(editor, false) { }

		public override string Id => nameof(CancelDraggingEntitiesAlongAxis);

		public override IEnumerable<Core.Inputs.Profile> Profiles
		{
			get
			{
				yield return new ModifierKeyProfile(Id, Key.Escape, KeyState.Down, false, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One);
				// The mouse profile passes Pressed for both button states, unlike the Begin
				// actions' Pressed/Released pair.
				yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Pressed, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One);
			}
		}

		public override void Execute(Core.Inputs.ProfileData data)
		{
			// Nothing happens unless the drag is axis-locked.
			if (!(CurrentState is States.DragEntitiesAlongAxis dragEntities))
			{
				return;
			}

			// The entities come from the plain drag state that the axis drag wrapped; all of their
			// parts are made visible again.
			ChangeVisibilityOfEntityParts(dragEntities.PreviousState.Entities, EntityParts.All, true);

			// Removes the cross guide that BeginDraggingEntitiesAlongAxis added.
			Canvas.RemoveRenderDescriptions(dragEntities.GuideRenderDescriptions, true);

			SnapController.Disable(true);

			CurrentState = new OperationCanceled(false);
		}
	}
}
