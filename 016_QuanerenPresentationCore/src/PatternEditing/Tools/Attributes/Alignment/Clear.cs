/*
 * Command that removes alignment layers from the selected visuals' entities as one undo step.
 * CanExecute enables it only when a single selected alignable entity already has an alignment
 * layer. Execute then rebuilds every selected interactable visual through
 * AlignmentUtilities.ClearAlignmentLayer.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Attributes.Alignment
{
    // Clear removes the AlignmentLayer attributes from the selected alignable visual.
    public class Clear
        : Command
    {
        #region Class Properties

        public override string Name => Resources.ClearAlignmentTool;

        public override string Description => Resources.ClearAlignmentToolDescription;

        #endregion

        public override bool CanExecute(IToolHost host)
        {
            // Count() enumerates the selection; anything other than exactly one visual, including
            // an empty selection, disables the command.
            bool can = host.Visuals.SelectedInteractable.Count() == 1;
            if (can)
            {
                EntityVisual visual = host.Visuals.SelectedInteractable.First();
                if (! visual.Entity.IsAlignableEntity() || ! visual.Entity.HasAlignmentLayer())
                {
                    can = false;
                }
            }
            // CanExecuteStatus is updated and OnCanExecuteChanged is raised only when the answer
            // changes, so repeated polls with the same result notify nobody.
            if(!can.Equals(CanExecuteStatus))
            {
                CanExecuteStatus = can;
                OnCanExecuteChanged();
            }
            
            return can;
        }


        private static bool IsLine(EntityVisual visual)
        {
            return visual.Entity is LineEntity;
        }

        private static bool IsNonAlignmentLayer(Layer layer)
        {
            return ! (layer is AlignmentLayer);
        }

        public override object Execute(IToolHost host)
        {
            // The selection is copied into an array before any replacement, so the loop runs over
            // a fixed list even if replacing visuals changes the selection. The layer is null
            // because clearing reads only the entity.
            LayerHostSource[] sources = host.Visuals
                                            .SelectedInteractable
                                            .Select(v => new LayerHostSource(v, host, null))
                                            .ToArray();

            // Record and Stop bracket the replacements so they are grouped under the
            // ClearAlignmentUndoHeader text.
            host.UndoRedo.Record();
            foreach (LayerHostSource source in sources)
            {
                host.PatternManager.Replace(
                    source.Visual.Entity,
                    source,
                    AlignmentUtilities.ClearAlignmentLayer,
                    AddToHost);
            }
            host.UndoRedo.Stop(Resources.ClearAlignmentUndoHeader);

            return null;
        }

        public override IEnumerable<EntityVisual> Preview(IToolHost host)
        {
            throw new System.NotImplementedException();
        }
    }
}
