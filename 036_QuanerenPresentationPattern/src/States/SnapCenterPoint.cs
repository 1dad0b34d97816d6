/*
 * Cancelable, continuously rendered state that wraps the DragEntities state it came from, which
 * must be non-null, so that drag's data stays reachable.
 */
using System;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.States
{
    public sealed class SnapCenterPoint : CancelableState, IContinuousRenderState
    {
        public SnapCenterPoint(DragEntities state, System.Action cancelAction)
            : base(cancelAction)
        {
            PreviousState = state ?? throw new ArgumentNullException(nameof(state));
        }

        public DragEntities PreviousState { get; }
    }
}
