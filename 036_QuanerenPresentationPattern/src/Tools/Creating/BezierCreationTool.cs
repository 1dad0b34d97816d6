/*
 * Builds Bezier curve entities from points placed one at a time in the pattern editor. While the
 * user draws, GetCreationPoints adds one trailing point beyond the last placed point. BuildEntity
 * turns a point list into a Bezier group and keeps it in _lastEntity. ExitCreation trims that
 * group's last segment, can close the curve back to its start, and adds the finished entity. The
 * constructor reads the coordinate mode, the two closing flags and the last plotting tool from
 * settings, and Cleanup writes them back.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Elements;
using Quaneren.Presentation.Pattern.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    [Obfuscation(Exclude = true)]
    public sealed class BezierCreationTool : MultiPointCreationTool, IKeyboardFocusState, IExplicitBindingSource
    {
        /// <summary>
        /// Point count at which GetCreationPoints follows a spline's end tangent and
        /// MutationGeometryPoint switches to the group's End point.
        /// </summary>
        private const int MinimumRequiredPoints = 4;

        /// <summary>
        /// Entity from the latest BuildEntity call. ExitCreation casts it to BezierGroupEntity, and
        /// each exit that uses it resets it to null.
        /// </summary>
        private Entity _lastEntity;
        private BezierCreationToolSettings _settings;

        public BezierCreationTool(IEditor editor)
            : base(editor, "https://help.vendor.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/curves?section=bezier")
        {
            // Restores what Cleanup saved. The plotting tool reference is the same setting that
            // the spline tool reads and writes.
            GetAvailablePlottingTools(typeof(BezierEntity), SettingsSource.PatternEditorSettings.LastContinuousEntityPlottingToolReference);
            SetCoordinateModeWithoutFocusing(Settings.CoordinateMode);
            _isAutomaticallyClosing = Settings.IsAutomaticallyClosing;
            _isEndingCreationOnClosedElement = Settings.IsEndingCreationOnClosedElement;
        }

        public override void Cleanup()
        {
            // Saves the current choices before the base cleanup, so the next instance's
            // constructor starts from them.
            SettingsSource.PatternEditorSettings.LastContinuousEntityPlottingToolReference = SettingsSource.ToolCollection.GetToolReference(SelectedPlottingTool);
            Settings.CoordinateMode = CoordinateMode;
            Settings.IsAutomaticallyClosing = IsAutomaticallyClosing;
            Settings.IsEndingCreationOnClosedElement = IsEndingCreationOnClosedElement;
            base.Cleanup();
        }

        public override string Name => Core.Properties.Resources.BezierCreationTool;

        public override string Description => Core.Properties.Resources.BezierCreationToolDescription;

        public override string ImageName => "Bezier";

        public override Type ElementType => typeof(BezierEntity);

        /// <summary>
        /// Loaded on first use and cached in _settings. The constructor already reads it, so it is
        /// loaded during construction.
        /// </summary>
        public BezierCreationToolSettings Settings => _settings ?? (_settings = this.GetSettings<BezierCreationToolSettings>(true));

        protected override IEnumerable<Point2d> GetCreationPoints()
        {
            // With enough points, the extra point sits a tiny step beyond LastCreatedPoint: the
            // end tangent of a spline through Points, scaled by 0.00001. Otherwise it is offset
            // 0.001 along x. Either way the sequence is one element longer than Points.
            if (Points.Count >= MinimumRequiredPoints)
            {
                var unitTangentAtLastPoint = new Spline2d(Points, false).TangentAtEnd() * 0.00001;
                return Points.Concat(new[] { LastCreatedPoint + unitTangentAtLastPoint });
            }
            return Points.Concat(new[] { LastCreatedPoint + new Point2d(0.001, 0.0) });
        }

        protected override GeometryPoint MutationGeometryPoint
        {
            get
            {
                // Returns null when there is no Visual.
                if (Points.Count >= MinimumRequiredPoints)
                {
                    return Visual?.GetGeometryPoint(Elements.BezierGroup.BezierGroupGeometryPointProperty.End);
                }
                return Visual?.GeometryPoints.Last();
            }
        }

        protected override Entity BuildEntity(IList<Point2d> points)
        {
            // Two points give one cubic segment with handles at a quarter and three quarters along
            // the line. For example, (0,0),(4,0) gives (0,0),(1,0),(3,0),(4,0).
            if (points.Count == 2)
            {
                var line = new Line2d(points[0], points[1]);
                var ps = new[] { points[0], line.PointAtFraction(0.25), line.PointAtFraction(0.75), points[1] };
                _lastEntity = new BezierGroupEntity(GetSelectedPlottingLayer() ?? EditingSource.ReferenceLayer, ContinuousEntity.EmptySecondaryLayerCollection, ps, Seam.EmptySeam, ContinuousEntity.EmptyDynamicEntityCollection);
                return _lastEntity;
            }
            if (points.Count == 3)
            {
                var line1 = new Line2d(points[0], points[1]);
                var line2 = new Line2d(points[1], points[2]);
                // Three points give two segments that share points[1]. Its handles lie on opposite
                // sides of points[1], along the mean angle of the two legs, each a quarter of the
                // first leg's length away, so the join is smooth. For example, (0,0),(4,0),(4,4)
                // has mean angle π/4 and offset 1, so p1 ≈ (3.29,-0.71) and p2 ≈ (4.71,0.71).
                var angle = (line1.V.Angle + line2.V.Angle) / 2;
                var p1 = points[1] - new Point2d(1, 0).Rotate(angle) * line1.Length * 0.25;
                var p2 = points[1] - new Point2d(1, 0).Rotate(angle + Math.PI) * line1.Length * 0.25;
                var ps = new[] { points[0], line1.PointAtFraction(0.25), p1, points[1], p2, line2.PointAtFraction(0.75), points[2] };
                _lastEntity = new BezierGroupEntity(GetSelectedPlottingLayer(), ContinuousEntity.EmptySecondaryLayerCollection, ps, Seam.EmptySeam, ContinuousEntity.EmptyDynamicEntityCollection);
                return _lastEntity;
            }

            // Four or more points: fit a spline through all of them, convert it to a Bezier group,
            // and keep the first converted entity.
            var spline = new SplineEntity(GetSelectedPlottingLayer() ?? EditingSource.ReferenceLayer, ContinuousEntity.EmptySecondaryLayerCollection, new Spline2d(points, false), Seam.EmptySeam, ContinuousEntity.EmptyDynamicEntityCollection);
            var bezier = (BezierGroupEntity)new EntityToBezierConverter().Convert(spline).First();
            var pts = bezier.ControlPoints.ToArray();
            // Reshapes the last segment. Its first handle becomes the previous handle mirrored
            // about the anchor, and its second handle collapses onto that anchor. With 13 control
            // points, pts[10] becomes pts[8] rotated half a turn about pts[9], and pts[11] becomes
            // pts[9].
            var index = pts.Length - 5;
            var anchor = pts.Length - 4;
            var attached = pts.Length - 3;
            pts[attached] = pts[index].RotateAbout(pts[anchor], Math.PI);
            pts[pts.Length - 2] = pts[anchor];
            _lastEntity = bezier.WithGeometry(new BezierGroup2d(pts));
            return _lastEntity;
        }

        /// <summary>
        /// Picks the operation report that matches the entity's type; any other type throws.
        /// </summary>
        private static OperationReport GetOperationReport(Entity entity)
        {
            switch (entity)
            {
                case LineEntity lineEntity:
                    return new LineCreationToolReport(lineEntity);
                case PolyEntity polyEntity:
                    return new PolyCreationToolReport(polyEntity);
                case BezierEntity bezier:
                    return new BezierCreationToolReport(bezier);
                case BezierGroupEntity bezier:
                    return new BezierCreationToolReport(bezier);
                default:
                    throw new ArgumentOutOfRangeException(nameof(entity));
            }
        }

        protected override void ExitCreation(Point2d point)
        {
            // When nothing was built there is nothing to add, and only the base exit runs.
            if (_lastEntity != null)
            {
                var controlPoints = ((BezierGroupEntity)_lastEntity).ControlPoints.ToList();
                // A single segment adds no entity; the base exit runs and _lastEntity is cleared.
                if (controlPoints.Count <= 4)
                {
                    base.ExitCreation(point);
                    _lastEntity = null;
                    return;
                }
                // Drops the curve's last segment, which is its final three control points.
                controlPoints.RemoveAt(controlPoints.Count - 1);
                controlPoints.RemoveAt(controlPoints.Count - 1);
                controlPoints.RemoveAt(controlPoints.Count - 1);
                if (IsEndingCreationOnClosedElement)
                {
                    // Closes the curve by mirroring anchorPoint about randomControlPoint, then the
                    // first handle about the start point, then repeating the start point. This
                    // forms one more segment that joins smoothly at both ends.
                    var randomControlPoint = controlPoints[controlPoints.Count - 1];
                    var anchorPoint = controlPoints[controlPoints.Count - 2];
                    controlPoints.Add(randomControlPoint + (anchorPoint - randomControlPoint).Unit().Rotate(Math.PI) * randomControlPoint.DistanceTo(anchorPoint));
                    controlPoints.Add(controlPoints[1].RotateAbout(controlPoints[0], Math.PI));
                    controlPoints.Add(controlPoints[0]);
                }

                // Four control points make one segment, stored as a plain BezierEntity. For
                // example, seven control points trimmed without closing leave four.
                if (controlPoints.Count == 4)
                {
                    _lastEntity = new BezierEntity(GetSelectedPlottingLayer() ?? EditingSource.ReferenceLayer, ContinuousEntity.EmptySecondaryLayerCollection, controlPoints, Seam.EmptySeam, ContinuousEntity.EmptyDynamicEntityCollection);
                }
                else
                {
                    _lastEntity = new BezierGroupEntity(GetSelectedPlottingLayer() ?? EditingSource.ReferenceLayer, ContinuousEntity.EmptySecondaryLayerCollection, controlPoints, Seam.EmptySeam, ContinuousEntity.EmptyDynamicEntityCollection);
                }
                var report = GetOperationReport(_lastEntity);
                // IsAutomaticallyClosing is passed as the selection state of the added entity.
                AddEntity(_lastEntity, report, selectionState: IsAutomaticallyClosing);
                _lastEntity = null;
            }
            base.ExitCreation(point);
        }

        public void GotKeyboardFocus(object source)
        {
            // A source that is not a BezierCreationToolFocusProperty value sets the focus to None.
            FocusedProperty = source as BezierCreationToolFocusProperty? ?? BezierCreationToolFocusProperty.None;
        }

        public void LostKeyboardFocus(object source)
        {
            FocusedProperty = BezierCreationToolFocusProperty.None;
        }

        /// <summary>
        /// Gives the first member of the pair that GetPropertiesFromCoordinateMode returns for the
        /// same mode; unknown modes throw.
        /// </summary>
        protected override Enum GetPropertyToFocus(CoordinateMode coordinateMode)
        {
            switch (coordinateMode)
            {
                case CoordinateMode.Absolute:
                    return BezierCreationToolFocusProperty.X;
                case CoordinateMode.Delta:
                    return BezierCreationToolFocusProperty.DeltaX;
                case CoordinateMode.RelativePolar:
                    return BezierCreationToolFocusProperty.Length;
                default:
                    throw new ArgumentOutOfRangeException(nameof(coordinateMode), coordinateMode, null);
            }
        }

        protected override (Enum, Enum) GetPropertiesFromCoordinateMode(CoordinateMode coordinateMode)
        {
            switch (coordinateMode)
            {
                case CoordinateMode.Absolute:
                    return (BezierCreationToolFocusProperty.X, BezierCreationToolFocusProperty.Y);
                case CoordinateMode.Delta:
                    return (BezierCreationToolFocusProperty.DeltaX, BezierCreationToolFocusProperty.DeltaY);
                case CoordinateMode.RelativePolar:
                    return (BezierCreationToolFocusProperty.Length, BezierCreationToolFocusProperty.Angle);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Lazily yields key hints; the Ctrl and Shift items carry their modifier flags.
        /// </summary>
        protected override IEnumerable<object> GetHelpTextItems()
        {
            yield return new HelpTextItem("LMB", Resources.BezierCreationToolHelpTextForLmb);
            yield return new HelpTextItem("RMB", Resources.BezierCreationToolHelpTextForRmb);
            yield return new HelpTextItem("Ctrl", Resources.BezierCreationToolHelpTextForCtrl, ModifierFlags.Ctrl);
            yield return new HelpTextItem("Shift", Resources.BezierCreationToolHelpTextForShift, ModifierFlags.Shift);
            yield return new HelpTextItem("Tab", Resources.FocusPropertiesHelpText);
            yield return new HelpTextItem("Esc", Resources.CancelElementCreationHelpText);
        }
    }
}
