/*
 * Replaces a curved middle entity lying between two continuous neighbors with a Bezier fillet that
 * joins those neighbors into one continuous path. While the pointer moves, HoverPreview hit-tests
 * the pointer and VerifyVisualSelection checks the selection. GetSource then collects the other
 * two selected entities, and GetEntity builds the joined path, which is shown as a preview. On
 * commit the same checks are repeated, and GetEntity and the source are passed to the pattern
 * manager's Replace inside an undo recording. _lastHoveredPosition and _lastHoveredVisual carry
 * hover state into GetSource and Commit; because ClearHoverPreview resets the visual, a commit
 * needs a fresh hover first.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Graphs;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting.Sorting;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.PatternEditing.Tools.Attributes;
using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Bezier.Fillet
{
    [Obfuscation(Exclude = true)]
    public sealed class Tool : PreviewTool
    {
        /// <summary>
        /// Action id built with nameof(Select), so it is the text "Select"; GetAction, GetProfiles
        /// and ActionIds all match against it.
        /// </summary>
        public static readonly string SelectId = nameof(Select);

        /// <summary>
        /// Shared with the multiselect, linked-select and marquee behaviors and written by Select,
        /// so they all see the same current visual.
        /// </summary>
        private readonly VisualInstance _visualInstance;
        /// <summary>
        /// Screen position of the last handled hover; a repeated event at the same spot is skipped,
        /// and GetSource converts it to a canvas position.
        /// </summary>
        private Point _lastHoveredPosition;
        /// <summary>
        /// Any visual hit by the last hover, valid or not; Commit checks it again before using it.
        /// </summary>
        private EntityVisual _lastHoveredVisual;

        public Tool(IToolHost host, Inputs.Branch branch) : base(host, branch, true)
        {
            HandleInstance handleInstance = new(Host.StickyInterval);
            _visualInstance = new(Host.StickyInterval);

            InitializeBehavior(new CommitAction(host, Commit));
            InitializeBehavior(new SelectAll(host));

            // Both callbacks clear the hover preview, so a fillet built from the old selection
            // does not stay visible after the selection changes.
            InitializeBehavior(new Multiselect(host, _visualInstance, OnMultiselect));
            InitializeBehavior(new SelectLinked(host, _visualInstance, OnMultiselect));
            InitializeBehavior(new DeselectAll(host));
            InitializeBehavior(new MarqueeSelect(host, _visualInstance, handleInstance));
            InitializeBehavior(new Remove(host));
        }

        private void OnMultiselect()
        {
            ClearHoverPreview();
        }

        private void ClearInvalidPreviewStatus()
        {
            Status = "";
            Host.SetViewCursor("");
        }

        private void ShowInvalidPreviewStatus()
        {
            Status = Resources.InvalidBezierFilletDescription;
            Host.SetViewCursor(Cursors.No);
        }

        /// <summary>
        /// True when any endpoint pair is within 0.001; for example, an end at (5,0) and a start at
        /// (5,0.0005) count as connected.
        /// </summary>
        private static bool IsConnected(ContinuousEntity entity1, ContinuousEntity entity2)
        {
            return entity1.Start.IsWithinCircle(entity2.Start, 0.001)
                || entity1.End.IsWithinCircle(entity2.Start, 0.001)
                || entity1.Start.IsWithinCircle(entity2.End, 0.001)
                || entity1.End.IsWithinCircle(entity2.End, 0.001);
        }

        /// <summary>
        /// Prefers Start when it touches either end of entity2; otherwise it returns End without
        /// checking it, so callers test IsConnected first.
        /// </summary>
        private static Point2d GetPoint(ContinuousEntity entity1, ContinuousEntity entity2)
        {
            return entity1.Start.IsWithinCircle(entity2.Start, 0.001) || entity1.Start.IsWithinCircle(entity2.End, 0.001)
                ? entity1.Start
                : entity1.End;
        }

        /// <summary>
        /// Picks the tangent at the same end that GetPoint picks; the start vector is negated so a
        /// start-side join and an end-side join give handles with matching orientation.
        /// </summary>
        private static Point2d GetVector(ContinuousEntity entity1, ContinuousEntity entity2)
        {
            return entity1.Start.IsWithinCircle(entity2.Start, 0.001) || entity1.Start.IsWithinCircle(entity2.End, 0.001)
                ? -entity1.StartVector
                : entity1.EndVector;
        }

        /// <summary>
        /// state must be a BezierFilletSource; the method returns null when a neighbor is not
        /// continuous or does not touch the middle entity.
        /// </summary>
        private static Entity GetEntity(object state)
        {
            BezierFilletSource source = (BezierFilletSource)state;
            // GetSource already removes the hovered visual, so two entities usually arrive; a list
            // of three that still holds the middle entity is reduced to the other two.
            Entity[] entities = source.Entities.Count == 3 && source.Entities.Contains(source.Visual.Entity)
                ? source.Entities.Except([source.Visual.Entity]).ToArray()
                : source.Entities.ToArray();

            ContinuousEntity entity1 = (ContinuousEntity)source.Visual.Entity;
            ContinuousEntity entity2 = entities[0] as ContinuousEntity;
            ContinuousEntity entity3 = entities[1] as ContinuousEntity;
            if (entity2 is null || entity3 is null)
            {
                return null;
            }

            if (!IsConnected(entity1, entity2) || !IsConnected(entity1, entity3))
            {
                return null;
            }

            // Endpoints and handles come from the neighbors at the ends where they meet the middle
            // entity, so the fillet spans neighbor to neighbor and stands in for the middle.
            Point2d position1 = GetPoint(entity2, entity1);
            Point2d position2 = GetPoint(entity3, entity1);
            Point2d handle1 = GetVector(entity2, entity1);
            Point2d handle2 = GetVector(entity3, entity1);

            // Fit takes endpoints plus handle directions; unless the result is a straight line,
            // its handles are refit to the middle entity's polyline at 0.001 so the fillet follows
            // the original shape.
            Bezier2d bezier = Bezier2d.Fit(position1, handle1, handle2, position2);
            if (!bezier.IsLine(0.001))
            {
                bezier = Bezier2d.FitBezierHandles(bezier, entity1.GetPoly(0.001), Bezier2d.BezierFitStyle.Effective, 0.001).Curve;
            }

            // The fillet keeps the middle entity's layers, seam and dynamic entities.
            BezierEntity filletEntity = new(
                entity1.Layer,
                entity1.SecondaryLayers,
                bezier,
                entity1.Seam,
                entity1.DynamicEntities);

            // The neighbor, fillet and neighbor are joined into one continuous path entity with
            // direction enforced.
            return Quaneren.Core.Graphs.Extensions.GetContinuousPathEntity(entity2, filletEntity, entity3, Point2d.Zero, DirectionOptimization.EnforceDirection);
        }

        /// <summary>
        /// An unchanged tracked position returns early so the preview is not rebuilt; otherwise the
        /// old preview is cleared before hit-testing, and an empty hit only resets the status.
        /// </summary>
        protected override void HoverPreview(ProfileData data)
        {
            Point currentPosition = Host.TrackedPosition;
            if (currentPosition == _lastHoveredPosition)
            {
                return;
            }

            _lastHoveredPosition = currentPosition;
            ClearHoverPreview();

            EntityVisual visual = FasterHitTestVisual(_lastHoveredPosition);
            if (visual is null)
            {
                ClearInvalidPreviewStatus();
                return;
            }

            _lastHoveredVisual = visual;
            OnHoverPreview(visual);
        }

        /// <summary>
        /// The middle entity must be a poly, spline or arc for the handle refit; other kinds are
        /// rejected.
        /// </summary>
        private static bool IsFitEntity(Entity entity)
        {
            return entity is PolyEntity or SplineEntity or ArcEntity;
        }

        /// <summary>
        /// Fewer or more than three selected visuals only clear the status, since the user may
        /// still be selecting. With exactly three, the hovered visual must be among them, all must
        /// be continuous, and it must be a fit entity, or the invalid status is shown.
        /// </summary>
        private bool VerifyVisualSelection(EntityVisual visual)
        {
            EntityVisual[] visuals = Host.Visuals.SelectedInteractable.ToArray();
            if (visuals.Length != 3)
            {
                ClearInvalidPreviewStatus();
                return false;
            }

            if (!visuals.Contains(visual)
                || !visuals.All(IsContinuous)
                || !IsFitEntity(visual.Entity))
            {
                ShowInvalidPreviewStatus();
                return false;
            }

            return true;
        }

        /// <summary>
        /// The hovered visual is the middle entity; every other selected interactable supplies a
        /// neighbor.
        /// </summary>
        private BezierFilletSource GetSource(EntityVisual visual)
        {
            Entity[] entities = Host.Visuals.SelectedInteractable.ToArray().Except([visual]).Select(v => v.Entity).ToArray();
            return new(visual, Host.CanvasManager.GetPosition(_lastHoveredPosition), entities);
        }

        /// <summary>
        /// A failed check or a null result from GetEntity leaves no preview; on success the status
        /// reads ready and the joined path is added as the preview entity.
        /// </summary>
        protected override void OnHoverPreview(EntityVisual visual)
        {
            if (!VerifyVisualSelection(visual))
            {
                return;
            }

            Entity entity = GetEntity(GetSource(visual));
            if (entity is null)
            {
                ShowInvalidPreviewStatus();
                return;
            }
            
            Status = "Ready to place fillet.";
            Host.SetViewCursor(Cursors.Hand);

            AddPreviewEntity(entity);
        }

        public override void Cleanup()
        {
            ClearHoverPreview();

            base.Cleanup();
        }

        /// <summary>
        /// Repeats GetEntity's neighbor checks so that an invalid setup returns before any undo
        /// recording starts.
        /// </summary>
        private void Commit(ProfileData data)
        {
            if (_lastHoveredVisual is null)
            {
                return;
            }

            if (!VerifyVisualSelection(_lastHoveredVisual))
            {
                return;
            }

            BezierFilletSource source = GetSource(_lastHoveredVisual);
            Entity[] entities = source.Entities.Count == 3 && source.Entities.Contains(source.Visual.Entity)
                ? source.Entities.Except([source.Visual.Entity]).ToArray()
                : source.Entities.ToArray();

            ContinuousEntity entity1 = (ContinuousEntity)source.Visual.Entity;
            ContinuousEntity entity2 = entities[0] as ContinuousEntity;
            ContinuousEntity entity3 = entities[1] as ContinuousEntity;
            if (entity2 is null || entity3 is null)
            {
                return;
            }

            if (!IsConnected(entity1, entity2) || !IsConnected(entity1, entity3))
            {
                return;
            }
            
            // The preview is cleared before the pattern changes so it does not outlive the
            // entities it was built from.
            ClearHoverPreview();
            ShowInvalidPreviewStatus();

            // Record and Stop bracket the relic and the replacement so they form one undo step
            // under the Bezier replace header.
            Host.UndoRedo.Record();
            Host.AddRelic(source.Visual.Entity);
            Host.PatternManager.Replace(source.Visual.Entity, source, GetEntity, AddToHost);
            Host.UndoRedo.Stop(Resources.BezierReplaceUndoHeader);
        }

        /// <summary>
        /// Also forgets the hovered visual, so Commit does nothing until the next hover sets it
        /// again.
        /// </summary>
        protected override void ClearHoverPreview()
        {
            _lastHoveredVisual = null;

            base.ClearHoverPreview();
        }

        #region Selection

        /// <summary>
        /// Returns the first secondary layer that is a grouping layer, or null when there is none.
        /// </summary>
        private static Quaneren.Core.Layer GetGroupLayer(EntityVisual visual)
        {
            return visual.Entity.SecondaryLayers.FirstOrDefault(l => l is Attributes.Grouping.Layer);
        }

        /// <summary>
        /// A click on empty space or on an already selected visual does nothing. Otherwise the
        /// visual is selected and everything outside its group is deselected; the multiselect
        /// behaviors then add the other two entities.
        /// </summary>
        private void Select(ProfileData data)
        {
            Point position = Host.ClickedPoint;
            _visualInstance.Visual = FasterHitTestVisual(position);

            if (_visualInstance.Visual is null || _visualInstance.Visual.IsSelected)
            {
                return;
            }

            // Complex filleting requires three entities (i.e., linear-fillet-linear)
            // Therefore, it is hard to tell which line (interactive or preview) is clicked
            // Hence, do not use basic behavior in this case

            // Select the item like basic selection
            _visualInstance.Visual.IsSelected = true;

            // Deselect everything else
            Host.DeselectAllExcept(Tools.Behaviors.Select.SelectGroup(Host, _visualInstance.Visual));
        }

        /// <summary>
        /// Routes SelectId to this tool's Select and every other id to the base.
        /// </summary>
        public override Action<ProfileData> GetAction(string id)
        {
            if (id == SelectId)
            {
                return Select;
            }

            return base.GetAction(id);
        }

        /// <summary>
        /// Adds a mouse-down profile for SelectId, then yields the base profiles for any id.
        /// </summary>
        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == SelectId)
            {
                yield return new MouseProfile(SelectId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
            }

            foreach (var profile in base.GetProfiles(id))
            {
                yield return profile;
            }
        }

        /// <summary>
        /// SelectId comes first, followed by the base ids.
        /// </summary>
        public override IEnumerable<string> ActionIds
        {
            get
            {
                yield return SelectId;

                foreach (var actionId in base.ActionIds)
                {
                    yield return actionId;
                }
            }
        }

        #endregion Selection

        public override string Name => Resources.BezierFilletTool;
        public override string Description => Resources.BezierFilletToolDescription;

        /// <summary>
        /// Forwards fresh arguments built with true in place of the incoming ones.
        /// </summary>
        protected override void OnCloseRequested(CloseToolEventArgs e)
        {
            base.OnCloseRequested(new(true));
        }
    }
}
