/*
 * Base for nesting actions, each with an Id, the profiles it applies to and an Execute step that
 * takes profile data. Subclasses can attach a handler that, when changes complete while in the
 * committing state, sets the state back to None.
 */
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using System.Collections.Generic;

namespace Quaneren.Presentation.Nesting
{
    public abstract class Action : InterfaceWrapper
    {
        public abstract string Id { get; }

        public abstract IEnumerable<Profile> Profiles { get; }

        public abstract void Execute(ProfileData data);

        protected Action(IEditor editor) : base(editor) { }

        protected string SetupId => "#" + Id;

        protected void RestoreEditorNoneStateAfterCommittedChangesCompleted(object sender, ChangesCompletedEventArgs e)
        {
            if (!(CurrentState is CommittingChanges)) return;
            // Unsubscribing here makes the reset run only once; any other state leaves the handler
            // attached.
            ChangesCompleted -= RestoreEditorNoneStateAfterCommittedChangesCompleted;
            CurrentState = new None();
        }
    }
}
