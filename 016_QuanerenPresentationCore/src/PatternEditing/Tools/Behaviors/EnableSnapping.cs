/*
 * Starts handle snapping when either Ctrl key goes down. It stores the host's last tracked
 * position on the snapping manager and then locks the host's input profiles to a fixed set:
 * mutate, free and vector handle moves, this action, undo and redo, select all, zoom all, cut,
 * copy and paste. It then asks the manager to enable the handle scheme. If enabling succeeds, the
 * view shows the snap search cursor; if it fails, the locks are cleared again.
 */
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using System;
using System.Collections.Generic;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors
{
    public class EnableSnapping : Executable
    {
        private readonly SnappingManager _manager;

        public EnableSnapping(IToolHost host, SnappingManager manager)
            : base(host)
        {
            // A null manager is rejected here, so Execute uses it without checks.
            if (manager == null)
            {
                throw new NullReferenceException("A required dependency was null.");
            }
            _manager = manager;
        }

        public override void Execute(ProfileData data)
        {
            _manager.LastPoint = Host.LastTrackedPosition;
            // Profiles are locked before Enable runs, so a failed Enable can undo the lock with
            // ClearLockedProfiles in the else branch.
            Host.LockProfiles(Mutable.MutateId, FreeHandleMove.FreeHandleMutateId,
                "VectorHandleMutate", ExecuteId, EditorView.UndoId, EditorView.RedoId,
                SelectAll.SelectAllId, EditorView.ZoomAllId, EditorView.CutId, EditorView.CopyId, EditorView.PasteId);
            if (_manager.Enable(SnappingScheme.Handle))
            {
                Host.SetViewCursor("Resources/Cursors/SnapSearch.cur");
            }
            else
            {
                Host.ClearLockedProfiles();
            }
        }

        public override IEnumerable<Profile> GetProfiles(string id)
        {
            // Only ExecuteId gets profiles: a key-down on either Ctrl key. Any other id yields
            // nothing.
            if (id == ExecuteId)
            {
                yield return new KeyProfile(ExecuteId, System.Windows.Input.Key.LeftCtrl, KeyState.Down, false);
                yield return new KeyProfile(ExecuteId, System.Windows.Input.Key.RightCtrl, KeyState.Down, false);
            }
        }
    }
}
