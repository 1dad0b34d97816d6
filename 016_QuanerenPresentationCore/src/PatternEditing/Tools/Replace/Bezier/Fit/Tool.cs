/*
 * Replaces curve shapes with Bezier groups fitted within a maximum tolerance, and converts lines
 * to Beziers directly. The tolerance is loaded from stored settings at construction, clamped to
 * 0.01–1 by its property, and written back in Cleanup when the settings ask for it. Hovering
 * previews the result for the hit shape, and a mouse-down commit replaces that shape as one undo
 * step. Power execution fits every selected shape that CanFit accepts and then asks to close.
 * GetEntity is the single conversion used by the preview, the commit and the batch.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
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

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Replace.Bezier.Fit
{
    [Obfuscation(Exclude = true)]
    public sealed class Tool : ContentTool
    {
        public Tool(IToolHost host, Branch branch) : base(host, branch)
        {
            // With no stored settings the field default of 0.01 stays. The stored value is
            // assigned to the field directly, so it skips the clamp in MaximumTolerance.
            var toolSettings = host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();

            if (toolSettings != null)
            {
                _maximumTolerance = toolSettings.MaximumTolerance;
            }

            // In power execution the selection is processed inside the constructor; otherwise the
            // deselect-all behavior lets the user pick shapes by hovering.
            if (IsPowerExecuting)
            {
                Accept();
            }
            else
            {
                InitializeBehavior(new DeselectAll(host));
            }
        }

        public override string Name => Resources.BezierFitTool;

        public override string Description => Resources.BezierFitToolDescription;

        public override bool SupportsPowerExecution => true;

        /// <summary>
        /// The panel is created once and bound to this tool, so its bindings resolve against
        /// MaximumTolerance and its limits.
        /// </summary>
        public override object View => _view ?? (_view = new ToolPanelView { DataContext = this });

        public override string ImageName => "Bezier";

        public override void Cleanup()
        {
            var toolSettings = Host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();

            if (toolSettings != null)
            {
                // The tolerance is copied back only when MaximumToleranceUpdate is set, but Save
                // runs whenever settings exist.
                if (toolSettings.MaximumToleranceUpdate)
                {
                    toolSettings.MaximumTolerance = MaximumTolerance;
                }
                Host.EditingSource.SettingsSource.Save();
            }

            base.Cleanup();
        }

        protected override bool CanAccept()
        {
            return true;
        }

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

            // _lastHoveredVisual is set in OnHoverPreview only after a successful conversion, so a
            // shape that yields nothing is evaluated again on every move.
            if (visual == _lastHoveredVisual)
            {
                return;
            }

            OnHoverPreview(visual);
        }

        private static ContinuousGeometry GetGeometry(EntityVisual visual)
        {
            var entity = visual.Entity;

            // Each ?? falls through to the next entity type when an As call gives null; the result
            // is null when none of the four types supplies a geometry.
            var geometry = entity.As<BezierEntity, ContinuousGeometry>(a => a.Geometry) ??
                    entity.As<BezierGroupEntity, ContinuousGeometry>(a => a.Geometry) ??
                    entity.As<PolyEntity, ContinuousGeometry>(a => a.Geometry) ??
                    entity.As<SplineEntity, ContinuousGeometry>(a => a.Geometry);

            return geometry;
        }

        /// <summary>
        /// Used to filter the selection in Accept: the shape must be continuous and expose a
        /// geometry through GetGeometry.
        /// </summary>
        private static bool CanFit(EntityVisual visual)
        {
            if (!(visual.Entity is ContinuousEntity))
            {
                return false;
            }
            return GetGeometry(visual) != null;
        }

        /// <summary>
        /// State must be a SimpleValueSource&lt;double&gt; whose Value is the tolerance. The result
        /// is null for Bezier and Bezier-group entities, for non-continuous entities, for closed
        /// shapes and for shapes without a geometry.
        /// </summary>
        private static Entity GetEntity(object state)
        {
            var source = (SimpleValueSource<double>) state;

            if (source.Visual.Entity is BezierEntity || source.Visual.Entity is BezierGroupEntity)
                return null;

            if (!(source.Visual.Entity is ContinuousEntity entity))
            {
                return null;
            }

            // A start point within 0.001 of the end point marks the shape as closed, and closed
            // shapes are not refitted.
            if (entity.Start.IsWithinCircle(entity.End, 0.001))
            {
                return null;
            }

            // Lines skip fitting and go straight through EntityToBezierConverter.
            if (source.Visual.Entity is LineEntity)
            {
                return new EntityToBezierConverter().Convert(source.Visual.Entity).FirstOrDefault();
            }

            var geometry = GetGeometry(source.Visual);

            if (geometry == null)
            {
                return null;
            }

            var curveGroup = geometry as CurveGroup2d;
            var poly = geometry as Poly2d;

            // Curve groups and polys are fitted with the Optimal style, with the tolerance wrapped
            // in PositiveDouble; any other geometry leaves newGeometry null.
            var newGeometry = curveGroup != null ? BezierGroup2d.Fit(curveGroup, Bezier2d.BezierFitStyle.Optimal, new PositiveDouble(source.Value)) :
                    poly != null ? BezierGroup2d.Fit(poly, Bezier2d.BezierFitStyle.Optimal, new PositiveDouble(source.Value)) : null;

            if (newGeometry == null)
            {
                // When no fit was produced, the converter's first result is used instead.
                return new EntityToBezierConverter().Convert(source.Visual.Entity).FirstOrDefault();
            }

            // The fitted group keeps the source's layers, seam and dynamic entities.
            return new BezierGroupEntity(entity.Layer, entity.SecondaryLayers, newGeometry, entity.Seam, entity.DynamicEntities);
        }

        protected override void OnHoverPreview(EntityVisual visual)
        {
            base.OnHoverPreview(visual);

            // The preview uses the tolerance at hover time; it is not rebuilt for a tolerance
            // change until another shape is hovered, because the same visual returns early.
            var entity = GetEntity(new SimpleValueSource<double> (visual, _maximumTolerance));

            if (entity == null)
            {
                // Nothing is previewed, and Commit ignores this shape until a later hover
                // succeeds.
                _lastHoveredVisual = null;
                return;
            }

            _lastHoveredVisual = visual;
            AddPreviewEntity(entity);
        }

        protected override void ClearHoverPreview()
        {
            base.ClearHoverPreview();
            _lastHoveredVisual = null;
        }

        protected override void Accept()
        {
            // The array fixes the shapes before any replacement runs. CanFit also admits Bezier
            // entities, for which GetEntity gives null and AddToHost adds nothing.
            var sources = Host.Visuals.SelectedInteractable.Where(CanFit).Select(v => new SimpleValueSource<double>(v, _maximumTolerance)).ToArray();

            // All replacements form one undo step titled BezierFitUndoHeader.
            Host.UndoRedo.Record();

            foreach (var source in sources)
            {
                Host.PatternManager.Replace(source.Visual.Entity, source, GetEntity, AddToHost);
            }

            Host.UndoRedo.Stop(Resources.BezierFitUndoHeader);
            Host.Dispatcher.BeginInvoke(new Action(Host.OnSelectedChanged));
            // Both calls are queued and run after Accept returns, including when Accept was called
            // from the constructor.
            Host.Dispatcher.BeginInvoke(new Action<CloseToolEventArgs>(OnCloseRequested), new CloseToolEventArgs(false));
        }

        protected override void AddToHost(object state, Entity entity)
        {
            // A null result adds neither a relic nor a new visual.
            if (entity == null)
                return;

            var source = (VisualSource) state;

            Host.AddRelic(source.Visual);
            Host.AddVisual(entity, true, true);
        }

        private void Commit(ProfileData data)
        {
            if (_lastHoveredVisual == null)
                return;

            // The value carried to GetEntity is the current tolerance.
            var source = new SimpleValueSource<double>(_lastHoveredVisual, _maximumTolerance);

            Host.UndoRedo.Record(PreviewVisuals);
            Host.PatternManager.Replace(source.Visual.Entity, source, GetEntity, AddToHost);
            Host.UndoRedo.Stop(Resources.BezierFitUndoHeader);
            Host.Dispatcher.BeginInvoke(new Action(Host.OnSelectedChanged));
            // Clearing the hover after the replacement means a second click does nothing until a
            // shape is hovered again.
            Host.Dispatcher.BeginInvoke(new Action(ClearHoverPreview));
        }

        public static readonly string CommitId = "Commit";
        private System.Windows.Point _lastHoverPosition;
        private EntityVisual _lastHoveredVisual;
        private ToolPanelView _view;
        /// <summary>
        /// Lower and upper bounds for MaximumTolerance, exposed read-only through
        /// MinimumMaxTolerance and MaximumMaxTolerance.
        /// </summary>
        private readonly double _minimumMaxTolerance = 0.01;
        private readonly double _maximumMaxTolerance = 1;
        private double _maximumTolerance = 0.01;


        public override IEnumerable<string> ActionIds
        {
            get
            {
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
            return base.GetAction(id);
        }
        
        public double MinimumMaxTolerance => _minimumMaxTolerance;
        public double MaximumMaxTolerance => _maximumMaxTolerance;

        public double MaximumTolerance
        {
            get => _maximumTolerance;
            set
            {
                // The value is clamped before it is stored: 0.005 becomes 0.01, 2 becomes 1, and
                // 0.3 is kept as is.
                var newValue = value;
                if (newValue < _minimumMaxTolerance)
                    newValue = _minimumMaxTolerance;
                else if (newValue > _maximumMaxTolerance)
                    newValue = _maximumMaxTolerance;
                Set(() => MaximumTolerance, ref _maximumTolerance, newValue);
            }
        }

        protected override void KeyDown(KeyEventArgs e)
        {
            // Escape cancels the tool and marks the key handled; other keys get no handling in
            // this override.
            if (e.Key == Key.Escape)
            {
                Cancel(null);
                e.Handled = true;
            }
        }
    }
}
