/*
 * Finishes a handle drag on mouse release. Commit restores the cursor, mouse capture and profile
 * lock, then measures the displacement from the handle's point to the snapping target for the
 * release point. It picks a path by the active scheme: with None or Handle, every element joined
 * at the handle is scaled. With Entity, the dragged element is translated and the elements joined
 * at its start and end are scaled to follow. Each path wraps its replacements in one undo record,
 * and afterwards the shared visual, handles and previews are cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors.Scaling
{
    [Obfuscation(Exclude = true)]
    public abstract class FreeHandleMoveCommit : FreeHandleMoveMutate, ICommitable
    {
        protected readonly VisualInstance VisualInstance;
        protected readonly SnappingManager SnappingManager;

        protected FreeHandleMoveCommit(IToolHost host, VisualInstance visualInstance, HandleInstance handleInstance, PreviewManager previewManager, SnappingManager snappingManager)
            : base(host, handleInstance, previewManager)
        {
            if (visualInstance == null || snappingManager == null)
                throw new NullReferenceException("A required dependency was null.");

            VisualInstance = visualInstance;
            SnappingManager = snappingManager;
        }

        /// <summary>
        /// Translates a clone of the visual's entity by source.Point and returns it as the
        /// replacement entity for the pattern.
        /// </summary>
        private static Entity MakeTranslatedEntity(object state)
        {
            PointSource source = (PointSource)state;
            Transform2d transform = new Transform2d();
            transform.Translate(source.Point);
            Entity entity = source.Visual.Entity.Clone();
            entity.Transform(transform);
            return entity;
        }

        /// <summary>
        /// Rebuilds a scaled entity from the entity, handle and displacement stored in the
        /// CommitScaleSource.
        /// </summary>
        private static Entity MakeScaledEntity(object state)
        {
            CommitScaleSource source = (CommitScaleSource)state;
            return HelperMethods.MakeScaledEntity(source.Entity, source.Handle, source.Displacement);
        }

        private void CommitHandleSnapping(Point2d displacement)
        {
            // ToArray evaluates the joined sources once, before snapping is disabled and before
            // any entity is replaced.
            CommitScaleSource[] sources = HelperMethods.GetJoinedSources(Host, HandleInstance.Handle).Select(s => new CommitScaleSource(s.Visual, s.Handle, null, displacement)).ToArray();

            // Handle snapping ends with the commit. Disable gets false here, whereas
            // DisableSnapping passes true.
            if (SnappingManager.Scheme == SnappingScheme.Handle)
                SnappingManager.Disable(false);

            // Record and Stop bracket every Replace, so the whole move undoes as one step under
            // the moved-and-scaled header.
            Host.UndoRedo.Record();
            foreach (CommitScaleSource source in sources)
                Host.PatternManager.Replace(source.Entity, source, MakeScaledEntity, AddToHost);

            Host.UndoRedo.Stop(Resources.MovedAndScaledElementsUndoHeader);
        }

        protected IEnumerable<ContinuousHandleSource> GetContinuousSources(EntityVisual visual)
        {
            // Uses the first Start handle and the last End handle. If either is missing the method
            // returns null, not an empty sequence.
            GeometryHandle h1 = visual.Handles.FirstOrDefault(h => h.PointType == GeometryPointType.Start);
            GeometryHandle h2 = visual.Handles.LastOrDefault(h => h.PointType == GeometryPointType.End);

            if (h1 == null || h2 == null)
                return null;

            // Joined sources from both ends are combined, and the visual's own entity is filtered
            // out so it is not scaled as its own neighbour.
            return HelperMethods.GetJoinedSources(Host, h1).Concat(HelperMethods.GetJoinedSources(Host, h2)).Where(s => s.Entity != visual.Entity).ToArray();
        }

        private void CommitEntitySnapping(Point2d displacement)
        {
            // The canvas transform is reset before either branch, so the drag's preview offset is
            // gone before real entities are written.
            Host.CanvasManager.ResetTransform();
            // A displacement whose Abs is below 0.01 counts as no move: paths are rebuilt, and no
            // undo record or replacement is made.
            if (displacement.Abs() < 0.01)
            {
                Host.RebuildPaths();
                return;
            }

            EntityVisual visual = HandleInstance.Handle.Visual;

            // A null from GetContinuousSources becomes an empty sequence, so an element without
            // both end handles is only translated.
            CommitScaleSource[] sources = (GetContinuousSources(visual) ?? Enumerable.Empty<ContinuousHandleSource>()).Select(s => new CommitScaleSource(s.Visual, s.Handle, visual, displacement)).ToArray();

            if (SnappingManager.Scheme == SnappingScheme.Entity)
                SnappingManager.Disable(false);

            Host.UndoRedo.Record();

            // The dragged element is replaced first with its translated clone, then each joined
            // neighbour is rescaled by the same displacement.
            Host.PatternManager.Replace(visual.Entity, new PointSource(visual, displacement), MakeTranslatedEntity, AddToHost);

            foreach (CommitScaleSource source in sources)
                Host.PatternManager.Replace(source.Entity, source, MakeScaledEntity, AddToHost);

            Host.UndoRedo.Stop(Resources.MovedAndScaledElementsUndoHeader);
        }

        public void Commit(ProfileData data)
        {
            // UI state is restored before the early return, so even a release with no handle frees
            // the mouse and the profile lock.
            Host.SetViewCursor("");
            Host.ReleaseMouseOnView();
            Host.ClearLockedProfiles();

            // With no handle there was no drag, so the only step left is switching off any active
            // snapping scheme.
            if (HandleInstance.Handle == null)
            {
                if (SnappingManager.Scheme != SnappingScheme.None)
                    SnappingManager.Disable(false);

                return;
            }

            // The target is the snapped point for the release position, so the displacement runs
            // from the handle's point to where it snaps.
            Point2d displacement = SnappingManager.GetTargetPoint(Host.ReleasedPoint) - HandleInstance.Handle.Point;

            // None and Handle share the scaling path. Any other scheme value commits nothing but
            // still clears the state below.
            switch (SnappingManager.Scheme)
            {
                case SnappingScheme.None:
                case SnappingScheme.Handle:
                    CommitHandleSnapping(displacement);
                    break;
                case SnappingScheme.Entity:
                    CommitEntitySnapping(displacement);
                    break;
            }

            // Clearing the shared visual, handles and previews leaves nothing selected for the
            // next drag.
            VisualInstance.Visual = null;
            HandleInstance.ClearHandles();
            PreviewManager.ClearAll();
        }

        public void Reset()
        {
            // Only clears the drag flag; the cursor, locks and previews are handled by Commit.
            IsMutating = false;
        }
    }
}
