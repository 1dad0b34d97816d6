/*
 * Specializes the shared commit-dragged step for separators. It reuses the input profiles
 * registered under "CommitDragged", renamed to this action's id. It passes the base class the
 * current editor state only when that state is a separator drag, and tags the commit with the
 * move-separators change kind.
 */
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Imaging;
using Quaneren.Presentation.Imaging.Actions;
using Quaneren.Presentation.Imaging.States;
using Quaneren.PrintedGraphics.Editor.States;
using System.Collections.Generic;
using Quaneren.Presentation.Core.Editors.Actions;

namespace Quaneren.PrintedGraphics.Editor.Actions
{
    /// <summary>
    /// An <see cref="ElementsAction"/> which commits the dragged separators.
    /// </summary>
    public sealed class CommitDraggedSeparators : CommitDraggedElements
    {
        /// <summary>
        /// Instantiates a new <see cref="CommitDraggedSeparators"/> object.
        /// </summary>
        /// <param name="editor">The editor to use.</param>
        public CommitDraggedSeparators(IEditor editor) : base(editor)
        {
        }

        /// <inheritdoc />
        public override string Id => nameof(CommitDraggedSeparators);

        /// <inheritdoc />
        public override IEnumerable<Profile> GetProfiles()
        {
            return StandardActionInputs.GetProfilesWithNewId("CommitDragged", Id);
        }

        /// <inheritdoc />
        protected override Quaneren.Presentation.Imaging.States.Drag GetState()
        {
            // The as-cast yields null for any other state, such as a marker drag.
            return Editor.CurrentState as States.DragSeparators;
        }

        /// <inheritdoc />
        protected override object GetChanges()
        {
            return PrintShotChanges.MoveSeparators;
        }
    }
}
