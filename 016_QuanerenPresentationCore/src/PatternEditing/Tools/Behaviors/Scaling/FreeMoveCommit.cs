/*
 * Commits a whole-element move on mouse release. It reads the canvas displacement built up during
 * the drag, restores the cursor, mouse capture and profile lock, and resets the canvas transform.
 * For a non-trivial displacement, it replaces the moved element with a translated clone and
 * rescales the elements joined to it, all within one undo step, then clears the shared visual,
 * handles and previews.
 */
using System;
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
    public abstract class FreeMoveCommit : FreeMoveMutate, ICommitable
    {
        protected readonly HandleInstance HandleInstance;

        protected FreeMoveCommit(IToolHost host, VisualInstance visualInstance, HandleInstance handleInstance, PreviewManager previewManager)
            : base(host, visualInstance, previewManager)
        {
            if (handleInstance == null)
                throw new NullReferenceException("A required dependency was null.");

            HandleInstance = handleInstance;
        }

        private static Entity MakeTranslatedEntity(object state)
        {
            PointSource source = (PointSource)state;
            Transform2d transform = new Transform2d();
            transform.Translate(source.Point);
            Entity entity = source.Visual.Entity.Clone();
            entity.Transform(transform);
            return entity;
        }

        private static Entity MakeScaledEntity(object state)
        {
            CommitScaleSource source = (CommitScaleSource)state;
            return HelperMethods.MakeScaledEntity(source.Entity, source.Handle, source.Displacement);
        }

        public void Commit(ProfileData data)
        {
            // The displacement is read first, before the canvas transform is reset further down.
            Point2d displacement = Host.CanvasManager.Displacement;

            Host.SetViewCursor("");
            Host.ReleaseMouseOnView();
            Host.ClearLockedProfiles();

            Host.CanvasManager.ResetTransform();
            // A displacement whose Abs is below 0.01 is treated as a click: paths are rebuilt, and
            // no undo record or replacement is made.
            if (displacement.Abs() < 0.01)
            {
                Host.RebuildPaths();
                return;
            }

            Host.UndoRedo.Record();
            // The moved element is replaced first, then each joined element is rescaled.
            Host.PatternManager.Replace(VisualInstance.Visual.Entity, new PointSource(VisualInstance.Visual, displacement), MakeTranslatedEntity, AddToHost);

            // Each joined element gets a CommitScaleSource carrying the moved visual and the same
            // displacement, and ToArray fixes the list before any Replace runs.
            foreach (CommitScaleSource source in GetContinuousSources(VisualInstance.Visual).Select(s => new CommitScaleSource(s.Visual, s.Handle, VisualInstance.Visual, displacement)).ToArray())
                Host.PatternManager.Replace(source.Entity, source, MakeScaledEntity, AddToHost);

            Host.UndoRedo.Stop(Resources.MovedAndScaledElementsUndoHeader);

            // The shared visual, handles and previews are cleared only after a real move; the
            // early return above leaves them in place.
            VisualInstance.Visual = null;
            HandleInstance.ClearHandles();
            PreviewManager.ClearAll();
        }

        public void Reset()
        {
            // Only clears the drag flag set during Mutate.
            IsMutating = false;
        }
    }
}
