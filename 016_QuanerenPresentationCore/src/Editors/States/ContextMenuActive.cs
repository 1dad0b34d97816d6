/*
 * Editor state that disallows a state change when keyboard focus is lost.
 */
namespace Quaneren.Presentation.Core.Editors.States
{
    public sealed class ContextMenuActive : State
    {
        public ContextMenuActive() { }

        public override bool AllowStateToChangeOnLostKeyboardFocus => false;
    }
}
