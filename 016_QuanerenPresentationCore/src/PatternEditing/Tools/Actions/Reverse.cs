/*
 * Command that flips the direction of the selected continuous entities. CanExecute reports whether
 * any selected visual can be reversed. Execute passes the selected continuous entities to
 * ReverseEntities, which uses the pattern manager to replace each reversible visual's entity with
 * a reversed clone, all inside one undo step.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions
{
    using System.Collections.Generic;
    using System.Linq;
    using Quaneren.Presentation.Core.PatternEditing.DataSources;
    using Quaneren.Presentation.Core.VisualModel;

    public class Reverse : Command
    {
        #region Methods

        /// <summary>
        /// Only continuous entities qualify. When the pattern's perimeter type is not Derived, any
        /// of them can be reversed. With a Derived perimeter, the group result cache must exist and
        /// the entity must not belong to a closed perimeter.
        /// </summary>
        private static bool IsReversable(EntityVisual visual, IToolHost host)
        {
            var continuousEntity = visual.Entity as Quaneren.Core.Entities.ContinuousEntity;

            if (continuousEntity == null)
            {
                return false;
            }

            return host.EditingSource.EditablePattern.PerimeterType != Quaneren.Core.PerimeterType.Derived ||
                (host.EntityGroupResultCache != null && (!(host.EntityGroupResultCache.PerimeterIsClosed &&
                host.EntityGroupResultCache.Perimeter.Contains(continuousEntity))));
        }

        public override bool CanExecute(IToolHost host)
        {
            var status = host.Visuals.SelectedInteractable.Count(visual => IsReversable(visual, host)) > 0;

            // OnCanExecuteChanged is raised only when the status flips, not on every query.
            if (status != CanExecuteStatus)
            {
                CanExecuteStatus = status;
                this.OnCanExecuteChanged();
            }

            return status;
        }

        /// <summary>
        /// Callback for PatternManager.Replace, with the HostSource as state. Reverse is applied to
        /// the clone, not to the entity the visual holds.
        /// </summary>
        private static Quaneren.Core.Entities.Entity ReverseEntity(object state)
        {
            var entity = (Quaneren.Core.Entities.ContinuousEntity)((HostSource)state).Visual.Entity.Clone();

            entity.Reverse();

            return entity;
        }

        /// <summary>
        /// Second Replace callback: puts the new entity on the visual and keeps its selection
        /// state.
        /// </summary>
        private static void AddReverseEntityToHost(object state, Quaneren.Core.Entities.Entity entity)
        {
            var hostSource = (HostSource)state;

            hostSource.Host.ReplaceVisual(hostSource.Visual, entity, hostSource.Visual.IsSelected);
        }

        public static void ReverseEntities(IToolHost host, List<Quaneren.Core.Entities.ContinuousEntity> reverseList)
        {
            // Uses only interactable visuals whose entity is in the list and passes IsReversable;
            // ToArray fixes this set before any replacement happens.
            var visuals = host.Visuals.Interactable
                .Where(visual => reverseList.Contains(visual.Entity) && IsReversable(visual, host))
                .Select(v => new HostSource(v, host)).ToArray();

            // Record and Stop bracket the replacements so they undo as a single step under the
            // reverse header.
            host.UndoRedo.Record();

            foreach (var source in visuals)
            {
                host.PatternManager.Replace(source.Visual.Entity, source, ReverseEntity, AddReverseEntityToHost);
            }

            host.UndoRedo.Stop(Quaneren.Presentation.Core.Properties.Resources.ReverseElementsUndoHeader);
        }

        public override object Execute(IToolHost host)
        {
            // EntityCollection picks the continuous entities out of the whole selection.
            var entityCollection = new Quaneren.Core.Entities.EntityCollection(
                (from v in host.Visuals.SelectedInteractable select v.Entity).ToList());

            ReverseEntities(host, entityCollection.ContinuousEntities.ToList());

            return null;
        }

        public override IEnumerable<EntityVisual> Preview(IToolHost host)
        {
            throw new System.NotSupportedException();
        }

        #endregion Methods

        #region Properties

        public override string Name
        {
            get { return Quaneren.Presentation.Core.Properties.Resources.ReverseTool; }
        }

        public override string Description
        {
            get { return Quaneren.Presentation.Core.Properties.Resources.ReverseToolDescription; }
        }

        #endregion Properties
    }
}
