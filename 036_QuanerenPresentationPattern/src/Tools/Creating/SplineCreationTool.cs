/*
 * Builds spline entities from points placed one at a time, and falls back to a line or polyline
 * when too few points are placed. BuildEntity picks the entity kind from how many points it is
 * given. ExitCreation builds the final entity from Points and adds it with a matching operation
 * report. The constructor restores the coordinate mode, the closing flags and the shared last
 * plotting tool reference from settings, and Cleanup writes them back.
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
    public sealed class SplineCreationTool : MultiPointCreationTool, IKeyboardFocusState, IExplicitBindingSource
    {
        /// <summary>
        /// Point count at which GetCreationPoints follows the end tangent and ExitCreation commits
        /// a spline instead of a line or polyline.
        /// </summary>
        private const int MinimumRequiredPoints = 4;

        private SplineCreationToolSettings _settings;

        public SplineCreationTool(IEditor editor)
            : base(editor, "https://help.vendor.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/curves?section=spline")
        {
            // Restores what Cleanup saved, including the plotting tool reference shared with the
            // Bezier tool.
            GetAvailablePlottingTools(typeof(SplineEntity), SettingsSource.PatternEditorSettings.LastContinuousEntityPlottingToolReference);
            SetCoordinateModeWithoutFocusing(Settings.CoordinateMode);
            _isAutomaticallyClosing = Settings.IsAutomaticallyClosing;
            _isEndingCreationOnClosedElement = Settings.IsEndingCreationOnClosedElement;
        }

        public override void Cleanup()
        {
            // Saves the current choices before the base cleanup, so the next instance starts from
            // them.
            SettingsSource.PatternEditorSettings.LastContinuousEntityPlottingToolReference = SettingsSource.ToolCollection.GetToolReference(SelectedPlottingTool);
            Settings.CoordinateMode = CoordinateMode;
            Settings.IsAutomaticallyClosing = IsAutomaticallyClosing;
            Settings.IsEndingCreationOnClosedElement = IsEndingCreationOnClosedElement;
            base.Cleanup();
        }

        public override string Name => Core.Properties.Resources.SplineCreationTool;

        public override string Description => Core.Properties.Resources.SplineCreationToolDescription;

        public override string ImageName => "Spline";

        public override Type ElementType => typeof(SplineEntity);

        /// <summary>
        /// Loaded on first use and cached in _settings.
        /// </summary>
        public SplineCreationToolSettings Settings => _settings ?? (_settings = this.GetSettings<SplineCreationToolSettings>(true));

        protected override IEnumerable<Point2d> GetCreationPoints()
        {
            // The extra point lies a tiny step beyond LastCreatedPoint, along the end tangent once
            // enough points exist, otherwise 0.001 along x.
            if (Points.Count >= MinimumRequiredPoints)
            {
                var unitTangentAtLastPoint = new Spline2d(Points, false).TangentAtEnd() * 0.00001;
                return Points.Concat(new[] { LastCreatedPoint + unitTangentAtLastPoint });
            }
            return Points.Concat(new[] { LastCreatedPoint + new Point2d(0.001, 0.0) });
        }

        private Entity BuildLineOrPolyEntity(IList<Point2d> points)
        {
            // Two points give a line; any other count gives a polyline through all of them.
            if (points.Count == 2)
            {
                return new LineEntity(GetSelectedPlottingLayer() ?? EditingSource.ReferenceLayer, ContinuousEntity.EmptySecondaryLayerCollection, points[0], points[1], Seam.EmptySeam, ContinuousEntity.EmptyDynamicEntityCollection);
            }

            return new PolyEntity(GetSelectedPlottingLayer() ?? EditingSource.ReferenceLayer, ContinuousEntity.EmptySecondaryLayerCollection, points, Seam.EmptySeam, ContinuousEntity.EmptyDynamicEntityCollection);
        }

        private Entity BuildSplineEntity(IList<Point2d> points)
        {
            // The spline closes only when the last point lies within 0.011 of the first and
            // closing is enabled. For example, (0,0) to (0.005,0.005) closes, while (0.02,0) stays
            // open.
            var isClosed = points
                .First()
                .IsWithinCircle(points.Last(), 0.011)
                && IsEndingCreationOnClosedElement;

            return new SplineEntity(GetSelectedPlottingLayer() ?? EditingSource.ReferenceLayer, ContinuousEntity.EmptySecondaryLayerCollection, new Spline2d(points, isClosed), Seam.EmptySeam, ContinuousEntity.EmptyDynamicEntityCollection);
        }

        protected override Entity BuildEntity(IList<Point2d> points)
        {
            // Five or more points give a spline. GetCreationPoints adds one point to Points, so if
            // that sequence is passed in, four placed points already show as a spline, which
            // agrees with ExitCreation.
            if (points.Count >= MinimumRequiredPoints + 1)
            {
                return BuildSplineEntity(points);
            }
            return BuildLineOrPolyEntity(points);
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
                case SplineEntity splineEntity:
                    return new SplineCreationToolReport(splineEntity);
                default:
                    throw new ArgumentOutOfRangeException(nameof(entity));
            }
        }

        protected override void ExitCreation(Point2d point)
        {
            // A single placed point adds nothing. Two points give a line, three a polyline, and
            // four or more a spline built from Points alone, without the trailing point.
            if (Points.Count > 1)
            {
                var entity = Points.Count < MinimumRequiredPoints ? BuildLineOrPolyEntity(Points) : BuildSplineEntity(Points);
                var report = GetOperationReport(entity);
                // IsAutomaticallyClosing is passed as the selection state of the added entity.
                AddEntity(entity, report, selectionState: IsAutomaticallyClosing);
            }
            base.ExitCreation(point);
        }

        public void GotKeyboardFocus(object source)
        {
            // A source that is not a SplineCreationToolFocusProperty value sets the focus to None.
            FocusedProperty = source as SplineCreationToolFocusProperty? ?? SplineCreationToolFocusProperty.None;
        }

        public void LostKeyboardFocus(object source)
        {
            FocusedProperty = SplineCreationToolFocusProperty.None;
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
                    return SplineCreationToolFocusProperty.X;
                case CoordinateMode.Delta:
                    return SplineCreationToolFocusProperty.DeltaX;
                case CoordinateMode.RelativePolar:
                    return SplineCreationToolFocusProperty.Length;
                default:
                    throw new ArgumentOutOfRangeException(nameof(coordinateMode), coordinateMode, null);
            }
        }

        protected override (Enum, Enum) GetPropertiesFromCoordinateMode(CoordinateMode coordinateMode)
        {
            switch (coordinateMode)
            {
                case CoordinateMode.Absolute:
                    return (SplineCreationToolFocusProperty.X, SplineCreationToolFocusProperty.Y);
                case CoordinateMode.Delta:
                    return (SplineCreationToolFocusProperty.DeltaX, SplineCreationToolFocusProperty.DeltaY);
                case CoordinateMode.RelativePolar:
                    return (SplineCreationToolFocusProperty.Length, SplineCreationToolFocusProperty.Angle);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Lazily yields key hints; the Ctrl and Shift items carry their modifier flags.
        /// </summary>
        protected override IEnumerable<object> GetHelpTextItems()
        {
            yield return new HelpTextItem("LMB", Resources.SplineCreationToolHelpTextForLmb);
            yield return new HelpTextItem("RMB", Resources.SplineCreationToolHelpTextForRmb);
            yield return new HelpTextItem("Ctrl", Resources.SplineCreationToolHelpTextForCtrl, ModifierFlags.Ctrl);
            yield return new HelpTextItem("Shift", Resources.SplineCreationToolHelpTextForShift, ModifierFlags.Shift);
            yield return new HelpTextItem("Tab", Resources.FocusPropertiesHelpText);
            yield return new HelpTextItem("Esc", Resources.CancelElementCreationHelpText);
        }
    }
}
