/*
 * Renames one nest by committing a copy with the new name through ReplaceNest, along with a
 * report. A busy editor or an unchanged name returns early, before any state change and before a
 * report is built.
 */
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;

namespace Quaneren.Presentation.Nesting.Features
{
    public class RenameNest : Feature
    {
        public RenameNest(IEditor editor)
			: base(editor)
		{
		}
		
		public void Rename(Nest nest, string name)
		{
            if (IsBusy)
                return;

            if (nest.Name == name)
                return;

            CurrentState = new CommittingChanges();

            var newNest = nest.With(name: name);

            var report = new RenameNestReport(nest, newNest);
            ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;
            ReplaceNest(nest, newNest, report);
        }
    }
}
