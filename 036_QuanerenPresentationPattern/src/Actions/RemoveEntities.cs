/*
 * Delete-key action that removes entities together with a report describing them. Interactively
 * selected entities take priority. Only when none are selected does it fall back to the virtually
 * selected ones. With neither kind of selection, it does nothing.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class RemoveEntities : Action
    {
        public RemoveEntities(IEditor editor) : base(editor, false) { }

        public override string Id
        {
            get { return "RemoveEntities"; }
        }

        public override IEnumerable<Core.Inputs.Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(Id, Key.Delete, KeyState.Down, false);
            }
        }

        public override void Execute(Core.Inputs.ProfileData data)
        {
            if (IsBusy)
                return;

            // The list is built once, so the same entities are checked for emptiness and passed to
            // both the removal and its report.
            var entities = EntityVisuals.SelectedInteractive.ToList();

            if (!entities.Any())
            {
                // Nothing is selected interactively; fall back to the virtually selected entities.
                var virtuallySelectedEntities = EntityVisuals.Where(e => e.Value.IsVirtuallySelected)
                    .Select(e => e.Value.Entity).ToList();

                if (virtuallySelectedEntities.Any())
                    RemoveEntities(virtuallySelectedEntities, new RemoveEntitiesReport(virtuallySelectedEntities));
                
                // This returns whether or not anything virtual was removed, so the code below only
                // runs with a non-empty interactive selection.
                return;
            }

            RemoveEntities(entities, new RemoveEntitiesReport(entities));
        }
    }
}
