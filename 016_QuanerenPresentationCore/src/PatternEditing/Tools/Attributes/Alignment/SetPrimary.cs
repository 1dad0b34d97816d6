/*
 * Two commands that give exactly one selected alignable entity the default Secondary or Primary
 * alignment layer; the classes differ only in which kind they build. Execute first strips
 * alignment layers from every other interactable visual that already carries that layer and swaps
 * those entities back into their existing visuals. It then adds the layer to the chosen entity
 * through AlignmentUtilities.AddAlignmentLayer and AddToHost, all recorded as one undo step.
 * CanExecute disables the command when the chosen entity already has the layer, and it raises
 * OnCanExecuteChanged only when its answer changes.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using System.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Attributes.Alignment
{
    // SetSecondary sets the secondary AlignmentLayer for all polyline visuals selected. If another
    // visual has a secondary AlignmentLayer set, it will be cleared.
    public class SetSecondary : Command
    {
        #region Class Properties

        public override string Name => Resources.SetAlignmentTool;

        public override string Description => Resources.SetAlignmentToolDescription;

        #endregion

        public override bool CanExecute(IToolHost host)
        {
            bool can = host.Visuals.SelectedInteractable.Count() == 1;
            if (can)
            {
                EntityVisual visual = host.Visuals.SelectedInteractable.First();
                // A fresh default Secondary layer is built only to ask HasAlignmentLayer whether
                // the entity already carries one; if it does, setting it again is refused.
                if (!visual.Entity.IsAlignableEntity() || visual.Entity.HasAlignmentLayer(AlignmentLayer.DefaultAlignmentLayer(AlignmentLayer.Secondary)))
                {
                    can = false;
                }
            }
            if(!can.Equals(CanExecuteStatus))
            {
                CanExecuteStatus = can;
                OnCanExecuteChanged();
            }
            
            return can;
        }

        /// <summary>
        /// The cast from object works on the LayerHostSource that Execute passes in, so that type
        /// is a HostSource.
        /// </summary>
        private void AddToHostDoNotSelect(object state, Entity entity)
        {
            HostSource hostSource = (HostSource)state;

            // The rebuilt entity goes into the host's existing visual with false as the last
            // argument, unlike the AddToHost callback used for the chosen visual.
            hostSource.Host.ReplaceVisual(hostSource.Visual, entity, false);
        }

        public override object Execute(IToolHost host)
        {
            // Unlike CanExecute, this does not check alignability or an existing layer; it returns
            // null only when the selection is not exactly one visual.
            if (host.Visuals.SelectedInteractable.Count() != 1) return null;

            AlignmentLayer layer = AlignmentLayer.DefaultAlignmentLayer(AlignmentLayer.Secondary);

            EntityVisual alignmentVisual = host.Visuals.SelectedInteractable.First();
            LayerHostSource source = new LayerHostSource(alignmentVisual, host, layer);

            // The query is lazy and excludes the chosen visual; the ToArray below fixes the list
            // before any replacement touches the host's visuals.
            var visuals = host.Visuals.Interactable
                              .Where(visual => visual != alignmentVisual
                                            && visual.Entity.HasAlignmentLayer(layer));

            host.UndoRedo.Record();
            foreach (EntityVisual visual in visuals.ToArray())
            {
                // ClearAlignmentLayer drops every layer that AlignmentLayer.IsAlignmentLayer
                // matches, not only the Secondary one, and it ignores the source's layer.
                host.PatternManager.Replace(
                    visual.Entity,
                    new LayerHostSource(visual, host, layer),
                    AlignmentUtilities.ClearAlignmentLayer,
                    AddToHostDoNotSelect);
            }

            // This runs last, after the other holders are cleared. AddAlignmentLayer also drops
            // the chosen entity's layers that IsNotAlignmentLayer rejects, then appends the new
            // layer.
            host.PatternManager.Replace(
                alignmentVisual.Entity,
                source,
                AlignmentUtilities.AddAlignmentLayer,
                AddToHost);
            
            host.UndoRedo.Stop(Resources.SetAlignmentUndoHeader);

            // The created layer is returned to the caller; null means nothing was done.
            return layer;
        }

        public override System.Collections.Generic.IEnumerable<EntityVisual> Preview(IToolHost host)
        {
            throw new System.NotImplementedException();
        }
    }

    // SetPrimary sets the primary AlignmentLayer for all polyline visuals selected. If another
    // visual has a primary AlignmentLayer set, it will be cleared.
    public class SetPrimary : Command
    {
        #region Class Properties

        public override string Name => Resources.SetAlignmentTool;

        public override string Description => Resources.SetAlignmentToolDescription;

        #endregion

        public override bool CanExecute(IToolHost host)
        {
            bool can = host.Visuals.SelectedInteractable.Count() == 1;
            if (can)
            {
                EntityVisual visual = host.Visuals.SelectedInteractable.First();
                // This is the same test as in SetSecondary, made with the default Primary layer.
                if (!visual.Entity.IsAlignableEntity() || visual.Entity.HasAlignmentLayer(AlignmentLayer.DefaultAlignmentLayer(AlignmentLayer.Primary)))
                {
                    can = false;
                }
            }
            if(!can.Equals(CanExecuteStatus))
            {
                CanExecuteStatus = can;
                OnCanExecuteChanged();
            }
            
            return can;
        }

        /// <summary>
        /// This is identical to SetSecondary's helper; the state must be a HostSource.
        /// </summary>
        private void AddToHostDoNotSelect(object state, Entity entity)
        {
            HostSource hostSource = (HostSource)state;

            hostSource.Host.ReplaceVisual(hostSource.Visual, entity, false);
        }

        /// <summary>
        /// Follows SetSecondary.Execute step for step with AlignmentLayer.Primary: other holders of
        /// the Primary layer are cleared without AddToHost, then the layer is added to the chosen
        /// visual in one undo step labelled SetAlignmentUndoHeader.
        /// </summary>
        public override object Execute(IToolHost host)
        {
            if (host.Visuals.SelectedInteractable.Count() != 1) return null;

            AlignmentLayer layer = AlignmentLayer.DefaultAlignmentLayer(AlignmentLayer.Primary);

            EntityVisual alignmentVisual = host.Visuals.SelectedInteractable.First();
            LayerHostSource source = new LayerHostSource(alignmentVisual, host, layer);

            var visuals = host.Visuals.Interactable
                              .Where(visual => visual != alignmentVisual 
                                            && visual.Entity.HasAlignmentLayer(layer));

            host.UndoRedo.Record();
            foreach (EntityVisual visual in visuals.ToArray())
            {
                host.PatternManager.Replace(
                    visual.Entity,
                    new LayerHostSource(visual, host, layer),
                    AlignmentUtilities.ClearAlignmentLayer,
                    AddToHostDoNotSelect);
            }

            host.PatternManager.Replace(
                alignmentVisual.Entity,
                source,
                AlignmentUtilities.AddAlignmentLayer,
                AddToHost);

            host.UndoRedo.Stop(Resources.SetAlignmentUndoHeader);

            return layer;
        }

        public override System.Collections.Generic.IEnumerable<EntityVisual> Preview(IToolHost host)
        {
            throw new System.NotImplementedException();
        }
    }
}
