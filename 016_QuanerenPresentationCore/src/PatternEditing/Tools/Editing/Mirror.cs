/*
 * Reflects the selected entities across a line or other continuous entity that the user clicks.
 * Hovering over a continuous entity shows mirrored copies as preview entities. A commit hit-tests
 * the clicked entity and, inside one undo record, adds a mirrored copy of each selected entity
 * through the pattern manager, then moves the mirror entity onto the reference layer. Actions are
 * exposed by id through ActionIds, GetProfiles and GetAction, and each falls back to the base tool
 * for ids it does not handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Editing
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public sealed class Mirror : PreviewTool
    {
        #region Constructors

        public Mirror(IToolHost host, Branch branch) : base(host, branch, true)
        {
            // Multiselect, SelectLinked and MarqueeSelect share one VisualInstance, and
            // MarqueeSelect also gets a HandleInstance; both are built from the host's sticky
            // interval.
            var stickyInterval = host.StickyInterval;
            var visualInstance = new VisualInstance(stickyInterval);
            var handleInstance = new HandleInstance(stickyInterval);

            InitializeBehavior(new SelectAll(host));
            InitializeBehavior(new Multiselect(host, visualInstance));
            InitializeBehavior(new SelectLinked(host, visualInstance));
            InitializeBehavior(new MarqueeSelect(host, visualInstance, handleInstance));
            InitializeBehavior(new DeselectAll(host));
            InitializeBehavior(new Remove(host));
        }

        #endregion
        
        #region Methods
        
        /// <summary>
        /// The steps, in call order, move the line's start point A to the origin, rotate the line
        /// onto the x-axis, flip y, then undo the rotation and the move. Example: for the line from
        /// (0,0) to (1,1) at 45°, the point (1,0) rotates to (0.707,-0.707), flips to (0.707,0.707)
        /// and rotates back to (0,1).
        /// </summary>
        private static Transform2d GetMirrorTransform(ContinuousEntity entity)
        {
            var line2d = new Line2d(entity.Start, entity.End);
            var mirrorTransform = new Transform2d();
            mirrorTransform.Translate(-line2d.A);
            mirrorTransform.Rotate(-line2d.V.Angle);
            mirrorTransform.Scale(1, -1);
            mirrorTransform.Rotate(line2d.V.Angle);
            mirrorTransform.Translate(line2d.A);

            return mirrorTransform;
        }

        /// <summary>
        /// Builds a new transform from mirrorEntity on every call, so the same mirror line is
        /// rebuilt once for each mirrored entity.
        /// </summary>
        private static Entity GetMirroredEntity(Entity entity, ContinuousEntity mirrorEntity)
        {
            var transform2d = GetMirrorTransform(mirrorEntity);

            var result = entity.Copy();

            // A rectangle is rebuilt from a corner, height, width and angle, so it is reflected
            // through its polygon form and not through its own Transform.
            if (result is RectangleEntity rectangle)
            {
                var clone = (PolyEntity)rectangle.AsPoly.Clone();

                clone.Transform(transform2d);
                // A reflection flips the winding of the points, and reversing the polygon restores
                // it. After that, geometry[0] is the new anchor corner, and the edge from point 0
                // to point 1 gives the new angle.
                clone.Reverse();

                var geometry = clone.Geometry;
                return new RectangleEntity(rectangle.Layer, rectangle.SecondaryLayers,
                    rectangle.Seam, rectangle.DynamicEntities, geometry[0],
                    rectangle.Height, rectangle.Width,
                    (geometry[1] - geometry[0]).Angle.ConstrainAngle(true), rectangle.Direction);
            }

            result.Transform(transform2d);

            // Reversing restores the direction of travel, which the reflection turned around.
            if (result is ContinuousEntity continuous)
            {
                continuous.Reverse();
            }

            return result;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// The mirror entity is kept out of the mirrored set only when it is a selected LineEntity.
        /// A selected curve used as the mirror is still mirrored across itself.
        /// </summary>
        private static bool IsInclusiveLine(IEnumerable<EntityVisual> visuals, EntityVisual mirrorVisual)
        {
            return visuals.Contains(mirrorVisual) && mirrorVisual.Entity is LineEntity;
        }

        protected override void OnHoverPreview(EntityVisual visual)
        {
            base.OnHoverPreview(visual);

            // An entity that is not continuous has no start and end to define an axis, so the
            // cursor is reset and no preview is added.
            if (!(visual.Entity is ContinuousEntity mirrorEntity)) { Host.SetViewCursor(""); return; }

            Host.SetViewCursor(Cursors.Hand);

            // The selection is made into an array once, so that Contains and Except do not
            // enumerate it again.
            var visuals = Host.Visuals.SelectedInteractable.ToArray();
            var groundVisuals = IsInclusiveLine(visuals, visual) ? visuals.Except(new[] { visual }) : visuals;

            foreach (var groundVisual in groundVisuals)
            {
                AddPreviewEntity(GetMirroredEntity(groundVisual.Entity, mirrorEntity));
            }
        }

        protected override void ClearHoverPreview()
        {
            base.ClearHoverPreview();
            Host.SetViewCursor("");
        }

        public override void Cleanup()
        {
            base.Cleanup();
            Host.SetViewCursor("");
        }

        private void MirrorVisuals(IEnumerable<EntityVisual> visuals, EntityVisual mirrorVisual)
        {
            // Mirroring across an entity that is not continuous is silently skipped.
            if (!(mirrorVisual.Entity is ContinuousEntity mirrorEntity)) { return; }

            var visualsArray = visuals.ToArray();
            var groundVisuals = IsInclusiveLine(visualsArray, mirrorVisual) ? visualsArray.Except(new[] { mirrorVisual }) : visualsArray;

            // The loop walks a fixed snapshot, so visuals added by the Add callbacks cannot change
            // the sequence being walked.
            foreach (var groundVisual in groundVisuals.ToArray())
            {
                Host.PatternManager.Add(groundVisual.Entity,
                    s => GetMirroredEntity((Entity)s, mirrorEntity),
                    (s, e) => { Host.AddVisual(e); });
            }

            // The mirror entity is replaced by a copy on the editing source's reference layer, and
            // the original entity and its visual are removed.
            var referenceLayer = Host.EditingSource.ReferenceLayer;
            Host.PatternManager.Add(mirrorVisual.Entity, s => ((Entity)s).With(referenceLayer),
                (s, e) => { Host.AddVisual(e); });
            Host.PatternManager.Remove(mirrorVisual.Entity);
            Host.RemoveVisual(mirrorVisual);
        }

        private void Commit(ProfileData data)
        {
            // With nothing selected there is nothing to mirror, so the click is left to Select,
            // which uses the same mouse profile.
            if (!Host.Visuals.SelectedInteractable.Any()) { return; }

            var point = Host.ClickedPoint;

            var tempVisuals = new List<EntityVisual>();
            var visual = Host.HitTestVisual(point, tempVisuals);
            if (visual == null) { return; }

            // Record and Stop bracket the whole change, so that one undo step reverts both the
            // added copies and the mirror entity's change of layer.
            Host.UndoRedo.Record(PreviewVisuals);
            MirrorVisuals(Host.Visuals.SelectedInteractable, visual);
            Host.UndoRedo.Stop(Resources.MirrorUndoHeader);
            // Both calls are queued on the dispatcher, so they run after the current input
            // handling has finished.
            Host.Dispatcher.BeginInvoke(new Action(Host.OnSelectedChanged));
            Host.Dispatcher.BeginInvoke((Action) ClearHoverPreview);
        }

        private void Select(ProfileData data)
        {
            var point = Host.ClickedPoint;

            var tempVisuals = new List<EntityVisual>();
            var visual = Host.HitTestVisual(point, tempVisuals);
            // Select acts only when nothing is selected yet. This makes it the counterpart of
            // Commit for the same mouse-down.
            if (visual == null || Host.Visuals.SelectedInteractable.Any()) { return; }

            visual.IsSelected = true;
            // Selects the whole group of the hit visual and clears the rest of the selection, then
            // shows the preview at once for the current point.
            Host.DeselectAllExcept(Tools.Behaviors.Select.SelectGroup(Host, visual));
            HoverPreview(data);
        }

        private void Deselect(ProfileData data)
        {
            Host.DeselectAll();
            ClearHoverPreview();
        }

        #endregion

        #region ITool members

        public static readonly string CommitId = "Commit";
        public static readonly string SelectId = "Select";
        public static readonly string DeselectId = "Deselect";

        public override IEnumerable<string> ActionIds
        {
            get
            {
                yield return CommitId;
                yield return SelectId;
                yield return DeselectId;

                foreach (var id in base.ActionIds)
                {
                    yield return id;
                }
            }
        }

        /// <summary>
        /// Commit and Select share one mouse profile. Deselect uses the two button states in the
        /// opposite order.
        /// </summary>
        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == CommitId)
            {
                yield return new MouseProfile(CommitId, MouseEvent.MouseDown, MouseButtonState.Pressed,
                    MouseButtonState.Released);
            }

            if (id == SelectId)
            {
                yield return new MouseProfile(SelectId, MouseEvent.MouseDown, MouseButtonState.Pressed,
                    MouseButtonState.Released);
            }

            if (id == DeselectId)
            {
                yield return new MouseProfile(DeselectId, MouseEvent.MouseDown, MouseButtonState.Released,
                    MouseButtonState.Pressed);
            }

            foreach (var profile in base.GetProfiles(id))
            {
                yield return profile;
            }
        }

        public override Action<ProfileData> GetAction(string id)
        {
            if (id == CommitId) { return Commit; }
            if (id == SelectId) { return Select; }
            if (id == DeselectId) { return Deselect; }

            return base.GetAction(id);
        }

        public override string Name => Resources.MirrorTool;
        public override string Description => Resources.MirrorToolDescription;

        /// <summary>
        /// The incoming arguments are ignored, and every close request is passed on with new
        /// arguments built with true.
        /// </summary>
        protected override void OnCloseRequested(CloseToolEventArgs e)
        {
            base.OnCloseRequested(new CloseToolEventArgs(true));
        }

        #endregion
    }
}
