/*
 * Rotates the selected pattern entities by an angle taken from a straight reference entity the
 * user points at. Hovering a selected continuous entity previews each alignable selected entity
 * turned about the selection's bounds center. Clicking that entity commits the change as one
 * undoable step. A click on an unselected alignable entity only selects it and shows the preview.
 * Select is exposed under SelectId through ActionIds, GetAction and GetProfiles.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Editing.Align {

    [Obfuscation(Exclude = true)]
    public sealed class Horizontal : PreviewTool {
        public static readonly string SelectId = "Select";

        private readonly VisualInstance _visualInstance;

        public Horizontal(IToolHost host, Branch branch)
            : base(host, branch) {
            _visualInstance = new VisualInstance(host.StickyInterval);
            HandleInstance handleInstance = new HandleInstance(host.StickyInterval);
            InitializeBehavior(new SelectAll(host));
            InitializeBehavior(new Multiselect(host, _visualInstance));
            InitializeBehavior(new MarqueeSelect(host, _visualInstance, handleInstance));
            InitializeBehavior(new DeselectAll(host));
            InitializeBehavior(new Remove(host));
        }

        /// <summary>
        /// Returns the box around all selected interactable entities, or null when nothing is
        /// selected; its center is the pivot the group turns about.
        /// </summary>
        private RectangularBounds GetSelectedBounds() {
            return Host.Visuals.SelectedInteractable.Any()
                ? new RectangularBounds(Host.Visuals.SelectedInteractable.Select(v => v.Entity))
                : null;
        }

        /// <summary>
        /// The pivot point for the entity is its bounds center if continuous, or its own Center if
        /// a rotatable discrete entity. That point is rotated by -Theta about the selection bounds
        /// center. The clone is then moved to the origin, turned by -Theta and moved onto the
        /// rotated point, so the pieces move as one rigidly rotated group. Any other entity yields
        /// null, and only the clone is changed.
        /// </summary>
        public static Entity GetAlignedEntity(object state) {
            var horizontalAlignmentSource = (HorizontalAlignmentSource) state;
            var transform = new Transform2d();
            var entity = horizontalAlignmentSource.Visual.Entity;
            Point2d center;
            if (IsContinuous(horizontalAlignmentSource.Visual))
                center = entity.GetBounds().Center;
            else if (IsRotatableDiscreteEntity(horizontalAlignmentSource.Visual))
                center = ((DiscreteEntity)entity).Center;
            else
                return null;
            var point2d = center.RotateAbout(horizontalAlignmentSource.Bounds.Center,
                -horizontalAlignmentSource.Theta);
            transform.Translate(-center);
            transform.Rotate(-horizontalAlignmentSource.Theta);
            transform.Translate(point2d);
            var clone = entity.Clone();
            clone.Transform(transform);
            return clone;
        }

        private bool IsAlignable(EntityVisual visual) {
            return IsContinuous(visual) || IsRotatableDiscreteEntity(visual);
        }

        /// <summary>
        /// Only a continuous entity can be the reference, and its start-to-end segment is the line
        /// each source gets. Sources cover selected alignable visuals, while the bounds cover every
        /// selected visual. The sources are put in an array before the action runs, so the action
        /// can change the host's visuals safely mid-loop.
        /// </summary>
        private void Align(EntityVisual visual, Action<HorizontalAlignmentSource> action) {
            if (!IsContinuous(visual))
                return;
            var entity = (ContinuousEntity) visual.Entity;
            var visualArray = Host.Visuals.SelectedInteractable.Where(IsAlignable).ToArray();
            var line = new Line2d(entity.Start, entity.End);
            var bounds = GetSelectedBounds();
            foreach (var source in visualArray.Select(v => new HorizontalAlignmentSource(v, bounds, line)).ToArray())
                action(source);
        }

        protected override void OnHoverPreview(EntityVisual visual) {
            base.OnHoverPreview(visual);
            // A hovered discrete entity passes this check, but Align then returns without a
            // preview because it needs a continuous reference.
            if (!visual.IsSelected || !IsAlignable(visual))
                return;
            Align(visual, s => AddPreviewEntity(GetAlignedEntity(s)));
        }

        private void Select(ProfileData data) {
            var trackedPosition = Host.TrackedPosition;
            _visualInstance.Visual = FasterHitTestVisual(trackedPosition);
            if (_visualInstance.Visual == null || !IsAlignable(_visualInstance.Visual))
                return;
            // A click on an unselected alignable visual only selects and previews it; a click on
            // one already selected commits the alignment.
            if (_visualInstance.Visual != null && !_visualInstance.Visual.IsSelected) {
                _visualInstance.Visual.IsSelected = true;
                Host.OnSelectedChanged();
                OnHoverPreview(_visualInstance.Visual);
            }
            else {
                if (!Host.Visuals.SelectedInteractable.Any())
                    return;
                ClearHoverPreview();
                // Record and Stop bracket every replacement, so one undo reverts them all.
                Host.UndoRedo.Record();
                var visualInstance = _visualInstance;
                Align(visualInstance.Visual, s => Host.PatternManager.Replace(s.Visual.Entity, s, GetAlignedEntity, AddToHost));
                Host.UndoRedo.Stop(Resources.AlignedElementsHorizontally);
            }
        }

        public override string Name => Resources.AlignHorizontalTool;

        public override string Description => Resources.AlignHorizontalToolDescription;

        public override System.Collections.Generic.IEnumerable<string> ActionIds {
            get {
                yield return SelectId;
                foreach (var str in base.ActionIds)
                    yield return str;
            }
        }

        public override Action<ProfileData> GetAction(string id) {
            return id == SelectId ? Select : base.GetAction(id);
        }

        public override System.Collections.Generic.IEnumerable<Profile> GetProfiles(string id) {
            if (id == SelectId)
                yield return new MouseProfile(SelectId, MouseEvent.MouseDown, MouseButtonState.Pressed,
                    MouseButtonState.Released);
            foreach (var profile in base.GetProfiles(id))
                yield return profile;
        }

        /// <summary>
        /// The base always receives a new CloseToolEventArgs(true), whatever arguments arrive.
        /// </summary>
        protected override void OnCloseRequested(CloseToolEventArgs e) {
            base.OnCloseRequested(new CloseToolEventArgs(true));
        }
    }
}
