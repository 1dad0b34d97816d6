/*
 * Tool for choosing which perimeter entity carries the perimeter-start order. It collects the
 * pickable perimeter visuals, shows a hand cursor over them on mouse move, and on mouse down
 * reassigns the start order in one undo step. While a start entity exists, two arrow images sit at
 * its start and end, turned to its start and end directions, with a cut image at its midpoint.
 * Overlays are redrawn after undo, redo and each selection. Cleanup removes the overlays and
 * undo/redo handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.VisualModel;
using System.Windows.Media;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using System.Windows.Data;
using Quaneren.Core.Graphs;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Perimeter
{
    [Obfuscation(Exclude = true)]
    public class StartElement : PreviewTool
    {
        #region Fields

        /// <summary>
        /// Action id that GetProfiles and GetAction use for mouse-move tracking.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2211:NonConstantFieldsShouldNotBeVisible", Justification = "No other code has access to this field, so it is safe.")]
        public static readonly string PositionTrackingId = "PositionTracking";

        /// <summary>
        /// Action id for the mouse-down that picks the start element.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2211:NonConstantFieldsShouldNotBeVisible", Justification = "No other code has access to this field, so it is safe.")]
        public static readonly string SelectId = "Select";

        /// <summary>
        /// Visuals the user may pick; BuildPerimeterVisuals replaces the whole list rather than
        /// changing it in place.
        /// </summary>
        private List<EntityVisual> _perimeterVisuals = new List<EntityVisual>();

        /// <summary>
        /// Images currently shown as sticky overlays, kept so ClearOverlays removes exactly these.
        /// </summary>
        private readonly List<Image> _overlays = new List<Image>();

        #endregion

        #region Constructors

        /// <summary>
        /// Collects pickable visuals, clears the selection, subscribes to undo and redo, then draws
        /// overlays for the current start entity if one exists.
        /// </summary>
        public StartElement(IToolHost host, Branch branch)
            : base(host, branch, false)
        {
            BuildPerimeterVisuals();
            host.DeselectAll();
            host.UndoRedo.Undid += UndoRedo_Undid;
            host.UndoRedo.Redid += UndoRedo_Redid;
            AddOverlays();
        }

        #endregion

        #region Methods

        private void BuildPerimeterVisuals()
        {
            // Asks the pattern for its counter-clockwise perimeter grouping, passing 0.011 and
            // null as given.
            var groupResult = Host.EditingSource.EditablePattern.GetGroupedEntities(DirectionConstraint.CounterClockwise, CycleGroups.Perimeter, 0.011, null);
            // Maps each perimeter entity to the first host visual whose entity references it,
            // drops entities with no visual, then drops closed shapes.
            _perimeterVisuals = groupResult.Perimeter.Select(
                e => Host.Visuals.FirstOrDefault(v => v.Entity.References(e))).Where(
                v => v != null).Where(IsUnclosable).ToList();
        }

        private void AddOverlays()
        {
            // With no entity at the start order, existing overlays are removed and nothing is
            // drawn.
            if (PerimeterStart == null)
            {
                ClearOverlays();
                return;
            }

            AddOverlays(PerimeterStart);
        }

        /// <summary>
        /// Undo or redo can move the start order to another entity, so the overlays are redrawn
        /// from the pattern.
        /// </summary>
        private void UndoRedo_Undid(object sender, EventArgs e)
        {
            AddOverlays();
        }

        private void UndoRedo_Redid(object sender, EventArgs e)
        {
            AddOverlays();
        }

        private void ClearOverlays()
        {
            Host.RemoveStickyOverlays(_overlays);
            _overlays.Clear();
        }

        /// <summary>
        /// Removes overlays and detaches the handlers added in the constructor before the base
        /// cleanup runs.
        /// </summary>
        public override void Cleanup()
        {
            ClearOverlays();
            Host.UndoRedo.Undid -= UndoRedo_Undid;
            Host.UndoRedo.Redid -= UndoRedo_Redid;
            base.Cleanup();
        }

        private void TrackPosition(ProfileData data)
        {
            var point = Host.TrackedPosition;
            // Hand cursor only over a visual in the pickable list; empty space and every other
            // visual take the other branch.
            var visual = FasterHitTestVisual(point);
            if (visual != null && _perimeterVisuals.Contains(visual))
            {
                Host.SetViewCursor(Cursors.Hand);
                return;
            }
            Host.SetViewCursor("");
        }

        /// <summary>
        /// Point for the cut image: a line's centre, a polyline's centroid, curves at parameter 0.5
        /// (not necessarily half their length), otherwise the start point.
        /// </summary>
        private static Point2d GetMidPoint(ContinuousEntity e)
        {
            var line = e as LineEntity;
            if (line != null) return line.Geometry.Center();
            var poly = e as PolyEntity;
            if (poly != null) return poly.Geometry.GetCentroid();
            var spline = e as SplineEntity;
            if (spline != null) return spline.Geometry.AtT(0.5);
            var bezier = e as BezierEntity;
            if (bezier != null) return bezier.Geometry.AtT(0.5);
            var group = e as BezierGroupEntity;
            if (group != null) return group.Geometry.AtT(0.5);
            return e.Start;
        }

        private Image GetCutImage1(double angle)
        {
            // Rotates by the negated angle around the image centre, so a direction at 90 degrees
            // gives RotateTransform(-90).
            var transform = new RotateTransform(-angle);
            var bindingOrImageSource = BindImageExtension.Get("RightArrow", 16, 16, this);
            var image = new Image
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Width = 16,
                Height = 16,
                RenderTransform = transform,
                RenderTransformOrigin = new Point(0.5, 0.5),
                SnapsToDevicePixels = true
            };
            // The extension returns either an ImageSource or a Binding; each is applied its own
            // way, and any other result leaves Source unset.
            var src = bindingOrImageSource as ImageSource;
            if (src != null) { image.Source = src; }
            var binding = bindingOrImageSource as Binding;
            if (binding != null) { image.SetBinding(Image.SourceProperty, binding); }
            return image;
        }

        private Image GetCutImage2()
        {
            var bindingOrImageSource = BindImageExtension.Get("Cut", 16, 16, this);
            var image = new Image
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                SnapsToDevicePixels = true,
                Width = 16,
                Height = 16
            };
            var src = bindingOrImageSource as ImageSource;
            if (src != null) { image.Source = src; }
            var binding = bindingOrImageSource as Binding;
            if (binding != null) { image.SetBinding(Image.SourceProperty, binding); }
            return image;
        }

        /// <summary>
        /// Circles, ellipses and rectangles are excluded; every other entity type passes.
        /// </summary>
        private static bool IsUnclosable(EntityVisual visual)
        {
            return !(visual.Entity is CircleEntity
                  || visual.Entity is EllipseEntity
                  || visual.Entity is RectangleEntity);
        }

        private void AddOverlays(ContinuousEntity entity)
        {
            // Clearing first keeps at most one set of three images. TranslateStickies is called
            // only after all three are added.
            ClearOverlays();
            // ToDegrees converts the radian direction angle for RotateTransform.
            var angle1 = GetCutImage1(entity.StartVector.Angle.ToDegrees());
            var angle2 = GetCutImage1(entity.EndVector.Angle.ToDegrees());
            var cut = GetCutImage2();
            _overlays.Add(angle1);
            _overlays.Add(angle2);
            _overlays.Add(cut);
            Host.AddStickyOverlay(angle1, entity.Start);
            Host.AddStickyOverlay(angle2, entity.End);
            Host.AddStickyOverlay(cut, GetMidPoint(entity));
            Host.CanvasManager.StickyManager.TranslateStickies();
        }

        /// <summary>
        /// Replacement callbacks for PatternManager.Replace: each builds the visual's entity via
        /// With, with order -1 to clear or the start order to set.
        /// </summary>
        private static Entity ClearOrder(object state)
        {
            return ((VisualSource)state).Visual.Entity.With(order: -1);
        }

        private static Entity SetEntityOrder(object state)
        {
            return ((VisualSource)state).Visual.Entity.With(order: Entity.PerimeterStartOrder);
        }

        private void Select(ProfileData data)
        {
            var point = Host.TrackedPosition;
            var visual = FasterHitTestVisual(point);
            // Clicks off any visual, on a visual outside the pickable list, or on the current
            // start entity change nothing.
            if (visual == null) return;
            if (!_perimeterVisuals.Contains(visual)) return;
            if (visual.Entity.Order == Entity.PerimeterStartOrder) return;

            // Record and Stop wrap every replacement below into one undo step under the
            // start-changed header.
            Host.UndoRedo.Record();
            // Takes a ToList snapshot, so the loop does not enumerate Host.Visuals while entries
            // are replaced; each current holder of the start order that does not reference the
            // clicked visual gets order -1.
            foreach (var v in Host.Visuals.Where(v => v.Entity.Order == Entity.PerimeterStartOrder).ToList().ToList())
            {
                if (!v.References(visual) || v.Entity.Order != Entity.PerimeterStartOrder)
                {
                    Host.PatternManager.Replace(v.Entity, new VisualSource(v), ClearOrder, AddToHost);
                }
            }
            // The clicked entity receives the start order after the old holders are cleared.
            Host.PatternManager.Replace(visual.Entity, new VisualSource(visual), SetEntityOrder, AddToHost);
            Host.UndoRedo.Stop(Resources.PerimeterStartChangedUndoHeader);
            // Runs later on the dispatcher, after this input handling finishes. It rebuilds the
            // pickable list and overlays from the changed pattern and clears the selection.
            Host.Dispatcher.BeginInvoke(new Action(() =>
                {
                    BuildPerimeterVisuals();
                    AddOverlays();
                    Host.DeselectAll();
                }));
        }

        #endregion

        #region Properties

        public override string Name
        {
            get { return Resources.StartElement; }
        }

        public override string Description
        {
            get { return Resources.StartElementToolDescription; }
        }

        /// <summary>
        /// This tool provides no services.
        /// </summary>
        public override object GetService(Type serviceType)
        {
            return null;
        }

        /// <summary>
        /// Yields its own two ids first, then every id from the base tool.
        /// </summary>
        public override IEnumerable<string> ActionIds
        {
            get
            {
                yield return PositionTrackingId;
                yield return SelectId;
                foreach (var id in base.ActionIds) yield return id;
            }
        }

        public ContinuousEntity PerimeterStart
        {
            get
            {
                // Returns null when no entity has the start order; the cast expects that entity to
                // be a ContinuousEntity.
                return (ContinuousEntity)Host.EditingSource.EditablePattern.Entities.FirstOrDefault(entity => entity.Order == Entity.PerimeterStartOrder);
            }
        }

        #endregion

        #region Action handling

        public override IEnumerable<Profile> GetProfiles(string id)
        {
            // Each known id yields its own mouse profile, and every id also gets whatever the base
            // tool returns for it.
            if (id == PositionTrackingId)
            {
                yield return
                    new MouseProfile(PositionTrackingId, MouseEvent.MouseMove, MouseButtonState.Released,
                                     MouseButtonState.Released);
            }
            if (id == SelectId)
            {
                yield return new MouseProfile(SelectId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
            }
            foreach (var profile in base.GetProfiles(id))
                yield return profile;
        }

        public override Action<ProfileData> GetAction(string id)
        {
            // Unknown ids fall through to the base tool.
            if (id == PositionTrackingId) return TrackPosition;
            if (id == SelectId) return Select;
            return base.GetAction(id);
        }

        #endregion
    }
}
