/*
 * Replaces an open continuous entity with an arc that runs from its start to its end and bows away
 * from the chord by Offset. A hover preview follows the entity under the pointer, and the Commit
 * mouse action replaces that entity. Accept replaces every selected open continuous entity at
 * once, as a single undo step. The offset is loaded from the editor settings in the constructor
 * and written back in Cleanup when OffsetUpdate is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using System.Windows.Input;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Arc.Offset
{
    [Obfuscation(Exclude = true)]
    public sealed class Tool : ContentTool
    {
        private Point _lastHoverPosition;
        /// <summary>
        /// Set only by HoverPreview and cleared by ClearHoverPreview; Commit acts on it.
        /// </summary>
        private EntityVisual _lastHoveredVisual;
        private ToolPanelView _view;
        /// <summary>
        /// Used both as the smallest offset magnitude and as the distance under which start and end
        /// count as one point.
        /// </summary>
        private const double MinimumOffset = 0.01;
        private double _offset = 1;

        public Tool(IToolHost host, Branch branch)
            : base(host, branch, true)
        {
            var settings = host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();

            if (settings != null)
                _offset = settings.Offset;

            // In power execution the tool applies to the current selection right away and skips
            // installing the DeselectAll behavior.
            if (IsPowerExecuting)
            {
                Accept();
                return;
            }

            InitializeBehavior(new DeselectAll(host));
        }

        public override string Name
        {
            get { return Resources.ArcOffsetTool; }
        }

        public override string Description
        {
            get { return Resources.ArcOffsetToolDescription; }
        }

        public override bool SupportsPowerExecution
        {
            get { return true; }
        }

        public override object View
        {
            // The view is created on first use, with the tool as its DataContext so the panel
            // binds to Offset.
            get { return _view ?? (_view = new ToolPanelView { DataContext = this }); }
        }

        public override string ImageName { get { return "ArcOffset"; } }

        public override void Cleanup()
        {
            var settings = Host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();
            if (settings != null)
            {
                // The settings are saved whenever they exist, but the offset is written back only
                // when OffsetUpdate is set.
                if (settings.OffsetUpdate)
                    settings.Offset = Offset;

                Host.EditingSource.SettingsSource.Save();
            }

            base.Cleanup();
        }

        /// <summary>
        /// Raises magnitudes below 0.01 to ±0.01 and keeps the sign, so 0 becomes 0.01 and -0.005
        /// becomes -0.01. This keeps the middle point off the chord, so the three arc points are
        /// never collinear.
        /// </summary>
        private double GetOffset()
        {
            if (_offset >= 0.0 && _offset < MinimumOffset)
            {
                _offset = MinimumOffset;
                RaisePropertyChanged(() => Offset);
            }
            else if (_offset < 0.0 && _offset > -MinimumOffset)
            {
                _offset = -MinimumOffset;
                RaisePropertyChanged(() => Offset);
            }

            return _offset;
        }

        private static Entity MakeReplacement(object state)
        {
            var source = (SimpleValueSource<double>)state;
            // Rectangles yield null, and OnHoverPreview then adds no preview.
            if (source.Visual.Entity is RectangleEntity)
                return null;

            var entity = (ContinuousEntity)source.Visual.Entity;
            var start = entity.Start;
            var end = entity.End;

            var line = new Line2d(start, end);
            // Turning the chord midpoint a quarter turn about start gives a vector at right angles
            // to the chord. Example: start (0,0), end (4,0), offset 1 puts mid one unit from
            // (2,0), on the side set by the offset's sign.
            var v = line.Center().RotateAbout(start, -Math.PI/2) - start;
            var first = v.Unit()*source.Value;
            var mid = line.Center() + first;

            // The arc keeps the entity's layers, seam and dynamic entities.
            return new ArcEntity(entity.Layer, entity.SecondaryLayers, new Arc2d(start, mid, end), entity.Seam, entity.DynamicEntities);
        }

        private static bool IsClosed(EntityVisual visual)
        {
            var entity = visual.Entity;
            var continuousEntity = entity as ContinuousEntity;
            // Non-continuous entities, and any whose ends lie within 0.01 of each other, count as
            // closed without further checks.
            if (continuousEntity == null || continuousEntity.Start.IsWithinCircle(continuousEntity.End, MinimumOffset))
                return true;

            var polyEntity = entity as PolyEntity;
            if (polyEntity != null)
                return polyEntity.IsClosed;
            var splineEntity = entity as SplineEntity;
            if (splineEntity != null)
                return splineEntity.IsClosed;
            return entity is CircleEntity || entity is EllipseEntity || entity is RectangleEntity;
        }

        private static bool IsNotClosed(EntityVisual visual)
        {
            return !IsClosed(visual);
        }

        protected override void HoverPreview(ProfileData data)
        {
            _lastHoverPosition = Host.TrackedPosition;

            var ignore = new List<EntityVisual>();
            var visual = Host.HitTestVisual(_lastHoverPosition, ignore);

            if (visual == null || !IsContinuous(visual) || IsClosed(visual))
            {
                ClearHoverPreview();
                return;
            }
            // The preview is rebuilt only when the hovered visual changes, not on each pointer
            // move over the same one.
            if (visual == _lastHoveredVisual)
                return;

            _lastHoveredVisual = visual;
            OnHoverPreview(visual);
        }

        protected override void OnHoverPreview(EntityVisual visual)
        {
            base.OnHoverPreview(visual);

            var offset = GetOffset();

            var entity = MakeReplacement(new SimpleValueSource<double>(visual, offset));
            if (entity == null)
                return;

            AddPreviewEntity(entity);
        }

        protected override void ClearHoverPreview()
        {
            base.ClearHoverPreview();

            // Clearing this lets the next hover over the same visual build a fresh preview.
            _lastHoveredVisual = null;
        }

        /// <summary>
        /// Callback for PatternManager.Replace: it keeps the original visual as a relic and adds a
        /// visual for the new arc.
        /// </summary>
        protected override void AddToHost(object state, Entity entity)
        {
            var source = (SimpleValueSource<double>)state;

            Host.AddRelic(source.Visual);
            Host.AddVisual(entity, true, true);
        }

        public static readonly string CommitId = nameof(Commit);

        private void Commit(ProfileData data)
        {
            var offset = GetOffset();

            // The clamp above runs even when nothing is hovered. The hovered visual is checked
            // again here before use.
            if (_lastHoveredVisual == null || !IsContinuous(_lastHoveredVisual) || IsClosed(_lastHoveredVisual))
                return;

            var source = new SimpleValueSource<double>(_lastHoveredVisual, offset);

            // Record and Stop wrap the replacement in one undo entry under the Arc Offset header.
            Host.UndoRedo.Record(PreviewVisuals);
            Host.PatternManager.Replace(source.Visual.Entity, source, MakeReplacement, AddToHost);
            Host.UndoRedo.Stop(Resources.ArcOffsetUndoHeader);

            // Updating the selection and clearing the preview are queued on the dispatcher, so
            // they run after the current input is handled.
            Host.Dispatcher.BeginInvoke(new Action(Host.OnSelectedChanged));
            Host.Dispatcher.BeginInvoke(new Action(ClearHoverPreview));
        }

        protected override void Accept()
        {
            base.Accept();

            var offset = GetOffset();

            // ToArray takes a snapshot of the selection before any replacement runs.
            var visuals = Host.Visuals.SelectedInteractable
                .Where(IsContinuous)
                .Where(IsNotClosed)
                .Select(v => new SimpleValueSource<double>(v, offset))
                .ToArray();

            Host.UndoRedo.Record(PreviewVisuals);

            foreach (var item in visuals)
                Host.PatternManager.Replace(item.Visual.Entity, item, MakeReplacement, AddToHost);

            Host.UndoRedo.Stop(Resources.ArcOffsetUndoHeader);

            Host.Dispatcher.BeginInvoke(new Action(Host.OnSelectedChanged));
            // The close request is queued after the selection update, with a true argument.
            Host.Dispatcher.BeginInvoke(new Action<CloseToolEventArgs>(OnCloseRequested), new CloseToolEventArgs(true));
        }

        protected override bool CanAccept()
        {
            return true;
        }

        /// <summary>
        /// The getter returns the raw value; clamping happens only in GetOffset.
        /// </summary>
        public double Offset
        {
            get
            {
                return _offset;
            }
            set { Set(() => Offset, ref _offset, value); }
        }

        protected override void KeyDown(KeyEventArgs e)
        {
            // Escape cancels the tool and marks the key handled; other keys are ignored here.
            if (e.Key == Key.Escape)
            {
                Cancel(null);
                e.Handled = true;
            }
        }

        public override IEnumerable<string> ActionIds
        {
            get
            {
                yield return CommitId;

                foreach (var id in base.ActionIds)
                    yield return id;
            }
        }

        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == CommitId)
            {
                // Commit fires on a mouse-down. The base class's profiles for the same id are then
                // yielded as well.
                yield return new MouseProfile(CommitId, MouseEvent.MouseDown, MouseButtonState.Pressed,
                    MouseButtonState.Released);
            }

            foreach (var profile in base.GetProfiles(id))
                yield return profile;
        }

        public override Action<ProfileData> GetAction(string id)
        {
            if (id == CommitId)
                return Commit;

            return base.GetAction(id);
        }
    }
}
