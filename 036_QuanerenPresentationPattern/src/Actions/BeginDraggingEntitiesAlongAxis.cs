/*
 * Turns an ongoing entity drag into a drag locked to an axis when either Shift key goes down. It
 * wraps the current DragEntities state in a DragEntitiesAlongAxis state, which carries a cross
 * guide at the drag start and a cancel callback. It then runs DragEntitiesAlongAxis at once with
 * the same input.
 */
namespace Quaneren.Presentation.Pattern.Actions
{
	using System.Collections.Generic;
	using System.Windows.Input;
	using Core.ExtensionMethods;
	using Core.Inputs.Profiles.Keyboard;

	public sealed class BeginDraggingEntitiesAlongAxis : Action
	{
		public BeginDraggingEntitiesAlongAxis(IEditor editor) : base(editor, false) { }

		public override string Id => nameof(BeginDraggingEntitiesAlongAxis);

		public override IEnumerable<Core.Inputs.Profile> Profiles
		{
			get
			{
				yield return new KeyProfile(Id, Key.LeftShift, KeyState.Down, false);

				yield return new KeyProfile(Id, Key.RightShift, KeyState.Down, false);
			}
		}

		private void CancelOperation()
		{
			// Cancel callback for the new state: undo the axis drag first, then finalize.
			Run<CancelDraggingEntitiesAlongAxis>();

			Run<FinalizeOperation>();
		}

		public override void Execute(Core.Inputs.ProfileData data)
		{
			// Does nothing unless a plain entity drag is active and neither Ctrl key is held.
			if (!(CurrentState is States.DragEntities state) || Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
			{
				return;
			}

			CurrentState = new States.DragEntitiesAlongAxis(state, AddCrossGuide(Canvas.GetCanvasPoint(state.StartPoint).ToPoint()), CancelOperation);

			Run<DragEntitiesAlongAxis>(data);
		}
	}
}
