/*
 * Marks the selected entities as cut by putting them on the shared pseudo-clipboard; Execute does
 * not remove them itself, and PasteEntities later moves them. Any completed change other than an
 * initially requested one empties the pseudo-clipboard, so an edit made after cutting drops the
 * pending cut. The handler is attached in the constructor and detached in Cleanup.
 */
using System;
using System.Linq;

using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.Features
{
    public class CutEntities : Feature
    {
        public CutEntities(IEditor editor)
            : base(editor)
        {
            ChangesCompleted += Editor_ChangesCompleted;
        }

        public override void Cleanup()
        {
            ChangesCompleted -= Editor_ChangesCompleted;
            base.Cleanup();
        }

        private void Editor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
        {
            // Initially requested changes are ignored, so they leave a pending cut in place.
            if (e.IsInitialRequested)
            {
                return;
            }

            ClearEntitiesFromPseudoClipboard();
        }

        public override object Execute()
        {
            if (!CanExecute())
            {
                return null;
            }

            AddEntitiesToPseudoClipboard(EntityVisuals.GetRealOrVirtualSelectedInteractive(), true);
            
            // The paste command re-evaluates because the pseudo-clipboard now has content.
            GetFeature<PasteEntities>().Command.RaiseCanExecuteChanged();
            return null;
        }

        public override bool CanExecute()
        {
            var result = IsIdle && Editor.EntityVisuals.GetRealOrVirtualSelectedInteractive().Any();
            if (result != LastCanExecuteState)
            {
                LastCanExecuteState = result;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }

            return result;
        }

        public override event EventHandler CanExecuteChanged;
    }
}
