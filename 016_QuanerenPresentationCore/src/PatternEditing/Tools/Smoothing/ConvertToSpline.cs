/*
 * Converts selected poly entities with more than three points into spline entities, keeping the
 * layers, closure, seam and dynamic entities, as one undoable step. CanExecute and PolyToSpline
 * share one static eligibility check. Each qualifying poly goes to the pattern manager's Replace,
 * with MakeEntity building the spline and StaticAddToHost swapping the visual on the host carried
 * in its HostSource.
 */
using System;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.PatternEditing.Tools;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Smoothing
{
    public class ConvertToSpline : Command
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
        /// Needs at least four points: a 4-point poly qualifies and a 3-point one does not. Any
        /// entity that is not a poly also fails.
        /// </summary>
        private static bool IsValidPoly(EntityVisual visual)
        {
            var v = visual.Entity as PolyEntity;
            if (v == null)
            {
                return false;
            }

            return v.Points.Count() > 3;
        }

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
        /// The cast holds because PolyToSpline only builds sources from visuals that pass
        /// IsValidPoly.
        /// </summary>
        private static Entity MakeEntity(object state)
        {
            var pv = (PolyEntity)((HostSource)state).Visual.Entity;

            return new SplineEntity(pv.Layer, pv.SecondaryLayers, pv.Points, pv.IsClosed, pv.Seam, pv.DynamicEntities, null);
        }

        /// <summary>
        /// Every selected visual must be a poly or spline, they must not all be splines, and at
        /// least one poly must be valid. Example: a 5-point poly and a 2-point poly pass, and only
        /// the 5-point one is converted, while a spline plus a 3-point poly fails. An empty
        /// selection fails because All over no items is true.
        /// </summary>
        private static bool StaticCanExecute(IToolHost host)
        {
            return !host.Visuals.SelectedInteractable.All(IsSpline) && host.Visuals.SelectedInteractable.All(IsEither) && host.Visuals.SelectedInteractable.Any(IsValidPoly);
        }

        private static void StaticAddToHost(object state, Entity entity)
        {
            var source = (HostSource)state;
            source.Host.ReplaceVisual(source.Visual, entity, true);
        }

        public static void PolyToSpline(IToolHost host)
        {
            if (!StaticCanExecute(host))
            {
                return;
            }

            // Polys with three or fewer points in an otherwise valid selection are skipped rather
            // than blocking the command.
            var sources = host.Visuals.SelectedInteractable.Where(IsValidPoly).Select(v => new HostSource(v, host)).ToArray();

            host.UndoRedo.Record();
            foreach (var source in sources)
            {
                host.PatternManager.Replace(source.Visual.Entity, source, MakeEntity, StaticAddToHost);
            }
            host.UndoRedo.Stop(Resources.ConvertToSplineUndoHeader);
        }

        public override object Execute(IToolHost host)
        {
            PolyToSpline(host);

            return null;
        }

        public override System.Collections.Generic.IEnumerable<EntityVisual> Preview(IToolHost host)
        {
            throw new System.NotSupportedException();
        }

        public override string Name
        {
            get { return Resources.ConvertToSplineCommand; }
        }

        public override string Description
        {
            get { return Resources.ConvertToSplineCommandDescription; }
        }
    }
}
