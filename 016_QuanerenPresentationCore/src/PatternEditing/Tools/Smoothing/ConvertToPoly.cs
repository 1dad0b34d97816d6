/*
 * Converts each selected spline entity into a poly entity built from the spline's control points,
 * as one undoable step. CanExecute and SplineToPoly share one static eligibility check, so the
 * command state matches what the conversion accepts. Each spline goes to the pattern manager's
 * Replace with a HostSource that pairs the visual with its host, MakeEntity to build the poly, and
 * StaticAddToHost to swap the visual.
 */
using System;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.PatternEditing.Tools;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Smoothing
{
    public class ConvertToPoly : Command
    {

        private static bool IsPoly(EntityVisual visual)
        {
            return visual.Entity is PolyEntity;
        }

        private static bool IsSpline(EntityVisual visual)
        {
            return visual.Entity is SplineEntity;
        }

        private static bool IsEither(EntityVisual visual)
        {
            return IsPoly(visual) || IsSpline(visual);
        }

        /// <summary>
        /// Caches the last result and raises OnCanExecuteChanged only when it flips, so listeners
        /// are not notified on every query.
        /// </summary>
        public override bool CanExecute(IToolHost host)
        {
            var canExecute = StaticCanExecute(host);
            if (canExecute != CanExecuteStatus)
            {
                CanExecuteStatus = canExecute;
                OnCanExecuteChanged();
            }

            return canExecute;
        }

        /// <summary>
        /// The cast holds because SplineToPoly only builds sources from visuals that pass IsSpline.
        /// </summary>
        private static Entity MakeEntity(object state)
        {
            var pv = (SplineEntity)((HostSource)state).Visual.Entity;

            return new PolyEntity(pv.Layer, pv.SecondaryLayers, pv.ControlPoints, pv.Seam, pv.DynamicEntities, null);
        }

        /// <summary>
        /// Requires every selected visual to be a poly or spline, with at least one spline. An
        /// empty selection fails because All over no items is true. Example: a poly plus a spline
        /// passes, and two polys fail.
        /// </summary>
        private static bool StaticCanExecute(IToolHost host)
        {
            return !host.Visuals.SelectedInteractable.All(IsPoly) && host.Visuals.SelectedInteractable.All(IsEither);
        }

        private static void StaticAddToHost(object state, Entity entity)
        {
            var source = (HostSource)state;
            source.Host.ReplaceVisual(source.Visual, entity, true);
        }

        public static void SplineToPoly(IToolHost host)
        {
            if (!StaticCanExecute(host))
            {
                return;
            }

            // Polys in a mixed selection are left as they are. ToArray takes a snapshot of the
            // list before any replacement runs.
            var sources = host.Visuals.SelectedInteractable.Where(IsSpline).Select(v => new HostSource(v, host)).ToArray();

            host.UndoRedo.Record();
            foreach (var source in sources)
            {
                host.PatternManager.Replace(source.Visual.Entity, source, MakeEntity, StaticAddToHost);
            }
            host.UndoRedo.Stop(Resources.ConvertToPolyUndoHeader);
        }

        public override object Execute(IToolHost host)
        {
            SplineToPoly(host);

            return null;
        }

        public override System.Collections.Generic.IEnumerable<EntityVisual> Preview(IToolHost host)
        {
            throw new System.NotSupportedException();
        }

        public override string Name
        {
            get { return Resources.ConvertToPolyCommand; }
        }

        public override string Description
        {
            get { return Resources.ConvertToPolyCommandDescription; }
        }
    }
}
