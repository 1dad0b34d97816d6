/*
 * State that disallows a state change on lost keyboard focus.
 */
namespace Quaneren.Presentation.Core.Editors.States
{
	public sealed class UndoingChanges : State
	{
		public override bool AllowStateToChangeOnLostKeyboardFocus { get; } = false;

		public UndoingChanges() { }
	}
}
