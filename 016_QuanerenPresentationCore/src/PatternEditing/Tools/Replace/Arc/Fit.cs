/*
 * Replaces a shape that the arc converter accepts with an arc, or with a circle when the arc
 * sweeps a full turn. Hovering hit-tests the tracked position and previews the converted entity
 * for each newly hovered shape that the converter accepts and that isn't a rectangle. A mouse-down
 * commit replaces the last hovered shape as one undo step. In power-execution mode the tool
 * instead converts every matching selected shape at once and then asks to close.
 * _lastHoveredVisual is shared by hover, commit and clear: it stops the preview being rebuilt for
 * the same shape and names the shape a commit replaces.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Math = System.Math;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Arc
{
    [Obfuscation(Exclude = true)]
    public sealed class Fit : PreviewTool
    {
        /// <summary>
        /// Action id that ActionIds, GetProfiles and GetAction all match on to link the mouse-down
        /// profile to Commit.
        /// </summary>
        public static readonly string CommitId = "Commit";
        private System.Windows.Point _lastHoverPosition;
        private EntityVisual _lastHoveredVisual;
        /// <summary>
        /// One converter serves both filtering (CanConvert) and building the replacement (Convert).
        /// </summary>
        private readonly EntityToArcConverter _converter = new EntityToArcConverter();

        public Fit(IToolHost host, Branch branch) : base(host, branch)
        {
            // In power execution the current selection is converted right away inside the
            // constructor; otherwise the deselect-all behavior is installed and the user picks
            // shapes by hovering.
            if (IsPowerExecuting)
            {
                Accept();
            }
            else
            {
                InitializeBehavior(new DeselectAll(host));
            }
        }

        public override bool SupportsPowerExecution => true;

        protected override void HoverPreview(ProfileData data)
        {
            _lastHoverPosition = Host.TrackedPosition;

            var visuals = new List<EntityVisual>();

            var visual = Host.HitTestVisual(_lastHoverPosition, visuals);

            if (visual == null)
            {
                ClearHoverPreview();
                return;
            }

            // Returning on the same visual keeps the preview from being rebuilt on every mouse
            // move over one shape.
            if (visual == _lastHoveredVisual)
            {
                return;
            }

            // Set before OnHoverPreview so that a failed conversion there can reset it to null,
            // which makes the next move over the same shape try again.
            _lastHoveredVisual = visual;
            OnHoverPreview(visual);
        }

        /// <summary>
        /// Shared conversion callback for the preview and for PatternManager.Replace; state must be
        /// a VisualSource. Only the first converted entity is used, and null comes back when it is
        /// not an ArcEntity.
        /// </summary>
        private Entity GetEntityFit(object state)
        {
            var source = (VisualSource) state;

            var entity = _converter.Convert(source.Visual.Entity).FirstOrDefault() as ArcEntity;

            if (entity == null)
            {
                return null;
            }

            // A sweep within 0.001 rad of 2π counts as a full circle: a sweep of 6.2827 differs
            // from 6.28319 by about 0.0005 and becomes a CircleEntity with the same layers,
            // centre, radius, direction, seam and dynamic entities, while 6.28 differs by about
            // 0.003 and stays an arc.
            if (Math.Abs(entity.SweepAngle - 2 * Math.PI) < 0.001)
            {
                return new CircleEntity(entity.Layer, entity.SecondaryLayers, new Circle2d(entity.Center, entity.Radius, entity.Direction), entity.Seam,
                        entity.DynamicEntities);
            }
            
            return entity;
        }

        protected override void OnHoverPreview(EntityVisual visual)
        {
            base.OnHoverPreview(visual);

            // Rectangles are skipped even when the converter accepts them; Accept and Commit apply
            // the same filter.
            if (!_converter.CanConvert(visual.Entity) || visual.Entity is RectangleEntity)
            {
                return;
            }

            try
            {
                AddPreviewEntity(GetEntityFit(new VisualSource(visual)));
            }
            catch
            {
                // After a failed conversion nothing is hovered, so Commit does nothing and the
                // next hover over this shape retries.
                _lastHoveredVisual = null;
            }
        }

        protected override void ClearHoverPreview()
        {
            base.ClearHoverPreview();
            // Forgetting the hovered visual makes the next hover rebuild the preview even over the
            // same shape.
            _lastHoveredVisual = null;
        }

        private void Accept()
        {
            // The filter is evaluated once into an array before any replacement runs.
            var sources = Host.Visuals.SelectedInteractable.Where(v => _converter.CanConvert(v.Entity) && 
                    !(v.Entity is RectangleEntity)).Select(v => new VisualSource(v)).ToArray();

            // Record here and Stop below wrap all replacements in a single undo step titled
            // ArcReplaceUndoHeader.
            Host.UndoRedo.Record();

            // A failed conversion of one shape skips only that shape; recording is always stopped
            // and the tool closed afterwards.
            foreach (var source in sources)
            {
                try
                {
                    Host.PatternManager.Replace(source.Visual.Entity, source, GetEntityFit, AddToHost);
                }
                catch
                {
                }
            }

            Host.UndoRedo.Stop(Resources.ArcReplaceUndoHeader);
            // Closing is queued on the dispatcher, so it runs only after the current call returns,
            // including the constructor when Accept runs in power mode.
            Host.Dispatcher.BeginInvoke(new Action<CloseToolEventArgs>(OnCloseRequested), new CloseToolEventArgs(false));
        }

        /// <summary>
        /// Replace callback: the original visual is kept as a relic and a visual for the new entity
        /// is added.
        /// </summary>
        protected override void AddToHost(object state, Entity entity)
        {
            var source = (VisualSource)state;
            Host.AddRelic(source.Visual);
            Host.AddVisual(entity, true, true);
        }

        private void Commit(ProfileData data)
        {
            // Repeats the hover filter, so a commit only acts on a shape that could have been
            // previewed.
            if (_lastHoveredVisual == null || _lastHoveredVisual.Entity is RectangleEntity || !_converter.CanConvert(_lastHoveredVisual.Entity))
            {
                return;
            }

            var source = new VisualSource(_lastHoveredVisual);

            // The single replacement becomes one undo step, and recording is started with the
            // current preview visuals.
            Host.UndoRedo.Record(PreviewVisuals);
            Host.PatternManager.Replace(source.Visual.Entity, source, GetEntityFit, AddToHost);
            Host.UndoRedo.Stop(Resources.ArcReplaceUndoHeader);
            // Both calls are queued to run after the replacement. Clearing the hover resets
            // _lastHoveredVisual, so a second click does nothing until a shape is hovered again.
            Host.Dispatcher.BeginInvoke(new Action(Host.OnSelectedChanged));
            Host.Dispatcher.BeginInvoke(new Action(ClearHoverPreview));
        }

        public override string Name => Resources.ArcReplaceTool;
        public override string Description => Resources.ArcReplaceToolDescription;

        public override IEnumerable<string> ActionIds
        {
            get
            {
                // Commit comes first, followed by every action id the base tool offers.
                yield return CommitId;
                foreach (var id in base.ActionIds)
                {
                    yield return id;
                }
            }
        }

        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == CommitId)
            {
                // Commit fires on a mouse-down; any base profiles for the same id are still
                // yielded after it.
                yield return new MouseProfile(CommitId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
            }

            foreach (var profile in base.GetProfiles(id))
            {
                yield return profile;
            }
        }

        public override Action<ProfileData> GetAction(string id)
        {
            if (id == CommitId)
            {
                return Commit;
            }
            // Every id other than Commit is resolved by the base tool.
            return base.GetAction(id);
        }
    }
}
