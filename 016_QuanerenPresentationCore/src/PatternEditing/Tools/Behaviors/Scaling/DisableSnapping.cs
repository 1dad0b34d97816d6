/*
 * Turns snapping off when either Ctrl key is released. If a scheme is active, the snapping
 * manager's Disable is called with true and the view cursor goes back to a cross. It pairs with
 * EnableSnapping, which reacts to the same keys going down.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors.Scaling
{
    public class DisableSnapping : Executable
    {
        private readonly SnappingManager _snappingManager;

        public DisableSnapping(IToolHost host, SnappingManager snappingManager)
            : base(host)
        {
            if (snappingManager == null)
                throw new NullReferenceException("A required dependency was null.");

            _snappingManager = snappingManager;
        }

        public override void Execute(ProfileData data)
        {
            // With no scheme active there is nothing to switch off, so the cursor is left as it
            // is.
            if (_snappingManager.Scheme == SnappingScheme.None)
                return;

            _snappingManager.Disable(true);
            Host.SetViewCursor(Cursors.Cross);
        }

        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id != ExecuteId)
                yield break;

            // Both Ctrl keys map to the same ExecuteId, so releasing either one ends snapping.
            yield return new KeyProfile(ExecuteId, Key.LeftCtrl, KeyState.Up, false);
            yield return new KeyProfile(ExecuteId, Key.RightCtrl, KeyState.Up, false);
        }
    }
}
