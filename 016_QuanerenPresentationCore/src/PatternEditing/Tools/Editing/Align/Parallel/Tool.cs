/*
 * Turns a whole selection so that a chosen reference entity takes the direction of another line
 * the user clicks. A click on a selected entity marks it as the reference and paints its handles
 * red. A click on an unselected continuous entity then rotates every selected entity about the
 * selection's bounds center by the angle between the two lines, as one undoable step. Afterwards
 * the reference is found again among the replacement visuals. Accept turns each selected entity
 * half a turn in place. The reference is dropped when the selection empties and unmarked on
 * Cleanup.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using GalaSoft.MvvmLight.Command;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Editing.Align.Parallel {
    [Obfuscation(Exclude = true)]
    public sealed class Tool : ContentTool {
        public static readonly string SelectId = "Select";

        private RelayCommand _rotateCommand;
        /// <summary>
        /// The reference visual whose direction is changed; it stays null until chosen, and Align
        /// dereferences it, so callers check it first.
        /// </summary>
        private EntityVisual _alignmentVisual;
        private readonly VisualInstance _visualInstance;
        private ToolPanelView _view;

        public Tool(IToolHost host, Branch branch)
            : base(host, branch) {
            _visualInstance = new VisualInstance(host.StickyInterval);
            HandleInstance handleInstance = new HandleInstance(host.StickyInterval);
            InitializeBehavior(new SelectAll(host));
            InitializeBehavior(new Multiselect(host, _visualInstance));
            InitializeBehavior(new MarqueeSelect(host, _visualInstance, handleInstance));
            InitializeBehavior(new DeselectAll(host));
            InitializeBehavior(new Remove(host));
            SetInstructions();
        }

        public override string Name => Resources.AlignParallelTool;

        public override string Description => Resources.AlignParallelToolDescription;

        /// <summary>
        /// Created on first access with this tool as DataContext; later reads return the same
        /// panel.
        /// </summary>
        public override object View => _view ?? (_view = new ToolPanelView { DataContext = this });

        public override string ImageName => "AlignParallel";

        /// <summary>
        /// Three stages: nothing selected, a selection with no reference, and a reference ready to
        /// align.
        /// </summary>
        private void SetInstructions() {
            if (!Host.Visuals.SelectedInteractable.Any()) {
                Status = Resources.SelectOneToAlign;
            }
            else {
                Status = _alignmentVisual == null ? Resources.SetAlignmentElement : Resources.ClickToAlign;
            }
        }

        protected override void OnSelectionChanged(object sender, EventArgs e) {
            base.OnSelectionChanged(sender, e);
            // Once the selection empties, the reference is unmarked and forgotten. Accept is
            // re-evaluated because CanAccept depends on the selection.
            if (!Host.Visuals.SelectedInteractable.Any() && _alignmentVisual != null) {
                ClearAlignmentVisualPresentation(_alignmentVisual);
                _alignmentVisual = null;
            }

            SetInstructions();
            AcceptCommand.RaiseCanExecuteChanged();
        }

        protected override void OnHoverPreview(EntityVisual visual) {
            base.OnHoverPreview(visual);
            if (_alignmentVisual == null)
                return;
            Align(visual, (v, e) => AddPreviewEntity(e));
        }

        private static void SetAlignmentVisualPresentation(EntityVisual visual) {
            foreach (var handle in visual.Handles)
                handle.Shape.Fill = Brushes.Red;
        }

        /// <summary>
        /// Restores the handles: the last one is black and the rest are transparent.
        /// </summary>
        private static void ClearAlignmentVisualPresentation(EntityVisual visual) {
            foreach (var handle in visual.Handles)
                handle.Shape.Fill = handle == visual.Handles.Last() ? (Brush)Brushes.Black : Brushes.Transparent;
        }

        private RectangularBounds GetSelectedBounds() {
            return Host.Visuals.SelectedInteractable.Any()
                ? new RectangularBounds(Host.Visuals.SelectedInteractable.Select(v => v.Entity))
                : null;
        }

        /// <summary>
        /// Does nothing unless the clicked entity is continuous and unselected, the reference is
        /// continuous and the selection is non-empty. num1 is the reference's angle minus the
        /// clicked line's angle. Each clone turns by -num1 about its own bounds center and moves to
        /// where that center lands when rotated by -num1 about the selection center. Example:
        /// reference at 30 degrees, clicked line at 10, num1 is 20, and 30 minus 20 gives 10.
        /// </summary>
        private void Align(EntityVisual alignToVisual,
            Action<EntityVisual, Entity> predicate) {
            if (!(alignToVisual.Entity is ContinuousEntity entity1) ||
                alignToVisual.IsSelected)
                return;
            if (!(_alignmentVisual.Entity is ContinuousEntity entity2))
                return;
            var selectedBounds = GetSelectedBounds();
            if (selectedBounds == null)
                return;
            var line2d1 = new Line2d(entity1.Start, entity1.End);
            var line2d2 = new Line2d(entity2.Start, entity2.End);
            var num1 = line2d2.V.Angle - line2d1.V.Angle;
            foreach (var visual in Host.Visuals.SelectedInteractable.ToArray()) {
                var entity3 = visual.Entity;
                var bounds = entity3.GetBounds();
                var point2d = bounds.Center.RotateAbout(selectedBounds.Center, -num1);
                var transform = new Transform2d();
                transform.Translate(-bounds.Center);
                transform.Rotate(-num1);
                transform.Translate(point2d);
                var entity4 = entity3.Clone();
                entity4.Transform(transform);
                predicate(visual, entity4);
            }
        }

        private void Select(ProfileData data) {
            var trackedPosition = Host.TrackedPosition;
            var list = new System.Collections.Generic.List<EntityVisual>();
            _visualInstance.Visual = Host.HitTestVisual(trackedPosition, list);
            if (_visualInstance.Visual == null)
                return;
            // With nothing selected, the clicked visual gets selected, so one click both selects
            // it and makes it the reference.
            if (!Host.Visuals.SelectedInteractable.Any())
                _visualInstance.Visual.IsSelected = true;
            if (_alignmentVisual == null) {
                if (_visualInstance.Visual.IsSelected) {
                    _alignmentVisual = _visualInstance.Visual;
                    Status = Resources.ClickToAlign;
                    SetAlignmentVisualPresentation(_visualInstance.Visual);
                }
            }
            else if (_visualInstance.Visual.IsSelected) {
                ClearAlignmentVisualPresentation(_alignmentVisual);
                _alignmentVisual = _visualInstance.Visual;
                SetAlignmentVisualPresentation(_visualInstance.Visual);
            }
            else {
                // Getting here means a reference exists and the clicked visual is unselected, so
                // the selection is aligned to the clicked line.
                ClearHoverPreview();
                Host.UndoRedo.Record();
                var visualInstance = _visualInstance;
                Entity newReference = null;
                Align(visualInstance.Visual, (v, e) => {
                    Host.RemoveVisual(v);
                    // The clone is already transformed, so the conversion only casts it. The
                    // callback records the replacement of the reference visual so it can be
                    // located afterwards.
                    Host.PatternManager.Replace(v.Entity, e, s => (Entity) s,
                        (s, e2) => {
                            if (v == _alignmentVisual)
                                newReference = e2;
                            Host.AddVisual(e2, true, true);
                        });
                });
                Host.UndoRedo.Stop(Resources.AlignedParallel);
                // The old reference visual has been removed, so the reference is repointed to the
                // selected visual holding the new entity, or null if none matches.
                _alignmentVisual = newReference == null
                    ? null
                    : Host.Visuals.SelectedInteractable.FirstOrDefault(x => x.Entity == newReference);
                if (_alignmentVisual != null)
                    SetAlignmentVisualPresentation(_alignmentVisual);
                SetInstructions();
            }

            // Queued on the dispatcher rather than called directly, so the selection notice runs
            // after this handler returns.
            Host.Dispatcher.BeginInvoke(new Action(Host.OnSelectedChanged));
        }

        /// <summary>
        /// Clones the entity and turns it by Math.PI about its own bounds center, reversing its
        /// direction without moving that center.
        /// </summary>
        private static Entity MakeRotatedEntity(object state) {
            Entity entity = ((VisualSource) state).Visual.Entity.Clone();
            Point2d center = entity.GetBounds().Center;
            Transform2d transform2d = new Transform2d();
            transform2d.Translate(-center);
            transform2d.Rotate(Math.PI);
            transform2d.Translate(center);
            entity.Transform(transform2d);
            return entity;
        }

        /// <summary>
        /// Half-turns every selected entity in place. The selection is copied to an array first
        /// because Replace is given AddToHost, which adds visuals.
        /// </summary>
        protected override void Accept() {
            base.Accept();
            foreach (VisualSource visualSource in Host.Visuals.SelectedInteractable.Select(v => new VisualSource(v))
                .ToArray())
                Host.PatternManager.Replace(visualSource.Visual.Entity, visualSource, MakeRotatedEntity, AddToHost);
        }

        protected override bool CanAccept() {
            return Host.Visuals.SelectedInteractable.Any();
        }

        public override System.Collections.Generic.IEnumerable<Profile> GetProfiles(string id) {
            if (id == SelectId)
                yield return new MouseProfile(SelectId, MouseEvent.MouseDown, MouseButtonState.Pressed,
                    MouseButtonState.Released);
            foreach (Profile profile in base.GetProfiles(id))
                yield return profile;
        }

        public override Action<ProfileData> GetAction(string id) {
            return id == SelectId ? Select : base.GetAction(id);
        }

        /// <summary>
        /// Resets the red reference handles before the base cleanup so the mark does not outlive
        /// the tool.
        /// </summary>
        public override void Cleanup() {
            if (_alignmentVisual != null)
                ClearAlignmentVisualPresentation(_alignmentVisual);
            base.Cleanup();
        }

        public override System.Collections.Generic.IEnumerable<string> ActionIds {
            get {
                yield return SelectId;
                foreach (string str in base.ActionIds)
                    yield return str;
            }
        }

        public RelayCommand RotateCommand {
            get {
                // The command is built with an empty action and cannot execute as set up here.
                return _rotateCommand ?? (_rotateCommand = new RelayCommand(() => { }, () => false));
            }
        }

        /// <summary>
        /// The base always receives a new CloseToolEventArgs(true), whatever arguments arrive.
        /// </summary>
        protected override void OnCloseRequested(CloseToolEventArgs e) {
            base.OnCloseRequested(new CloseToolEventArgs(true));
        }
    }
}
