/*
 * State that wraps a required DragEntitiesImporting state, kept reachable through PreviousState,
 * and overrides IgnoreMouseCaptureInterface to true.
 */
using System;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.States
{
    public class ZoomingEntitiesImporting : State
    {
        public ZoomingEntitiesImporting(DragEntitiesImporting state)
        {
            PreviousState = state ?? throw new ArgumentNullException(nameof(state));
        }

        public DragEntitiesImporting PreviousState { get; }

        public override bool IgnoreMouseCaptureInterface => true;
    }
}
