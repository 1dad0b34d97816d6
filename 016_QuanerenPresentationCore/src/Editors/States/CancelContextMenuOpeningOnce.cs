/*
 * Marker state that adds nothing to the defaults of the State base.
 */
namespace Quaneren.Presentation.Core.Editors.States
{
    public sealed class CancelContextMenuOpeningOnce : State
    {
        public CancelContextMenuOpeningOnce() { }
    }
}
