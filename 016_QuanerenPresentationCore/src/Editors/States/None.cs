/*
 * State named None that disallows a state change on lost keyboard focus.
 */
namespace Quaneren.Presentation.Core.Editors.States
{
	public sealed class None : State
	{
		public None() { }

		public override bool AllowStateToChangeOnLostKeyboardFocus { get; } = false;
	}
}
