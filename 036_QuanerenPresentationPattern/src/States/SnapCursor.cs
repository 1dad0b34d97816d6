/*
 * Plain state that holds the SnapController in use; a null controller is rejected with
 * ArgumentNullException at construction.
 */
using System;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.States
{
    public sealed class SnapCursor : State
    {
        public SnapCursor(SnapController snapController)
        {
            SnapController = snapController ?? throw new ArgumentNullException(nameof(snapController));
        }

        public SnapController SnapController { get; }
    }
}
