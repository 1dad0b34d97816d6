/*
 * Starts handle snapping when either Ctrl key goes down. If the snapping manager accepts the
 * Handle scheme, the view shows the snap-search cursor and LockProfiles receives this action, the
 * handle drag, undo and redo, select all, zoom all, and cut, copy and paste.
 * FreeHandleMoveCommit.Commit later calls ClearLockedProfiles when the mouse is released.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors.Scaling
{
    public class EnableSnapping : Executable
    {
        private readonly SnappingManager _snappingManager;

        public EnableSnapping(IToolHost host, SnappingManager snappingManager)
            : base(host)
        {
            if (snappingManager == null)
                throw new NullReferenceException("A required dependency was null.");

            _snappingManager = snappingManager;
        }

        public override void Execute(ProfileData data)
        {
            // When Enable returns false, the cursor and the profile lock are left unchanged.
            if (!_snappingManager.Enable(SnappingScheme.Handle))
                return;

            Host.SetViewCursor("Resources/Cursors/SnapSearch.cur");

            // The ids passed here stay locked until ClearLockedProfiles runs, which the
            // handle-move commit does on release.
            Host.LockProfiles
            (
                ExecuteId,
                FreeHandleMoveMutate.FreeHandleMoveMutateId,
                EditorView.UndoId,
                EditorView.RedoId,
                SelectAll.SelectAllId,
                EditorView.ZoomAllId,
                EditorView.CutId,
                EditorView.CopyId,
                EditorView.PasteId
            );
        }

        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id != ExecuteId)
                yield break;

            // The left and right Ctrl keys share ExecuteId, so either one starts snapping.
            yield return new KeyProfile(ExecuteId, Key.LeftCtrl, KeyState.Down, false);
            yield return new KeyProfile(ExecuteId, Key.RightCtrl, KeyState.Down, false);
        }
    }
}
