/*
 * Builds a triangle on the pattern canvas, either by pointer clicks or from typed values: a start
 * point, a base side given by an angle and a length, and an apex placed at an intersection of two
 * circles centred on the base ends, with radii DistanceFromStart and DistanceFromEnd. Pointer
 * movement flows through the LastPoint setter into RefreshFromLastPoint, which re-derives the
 * base, the distances, the three interior angles and the on-canvas marks. Typed properties move
 * Points directly and recompute the apex with GetLastPointFromBaseSide. Holding Alt or Ctrl+Alt
 * swaps CurrentState into an isosceles or right-angle drag that overrides the apex. ExitCreation
 * turns the points into a line, a polygon or separate line entities, commits them, and then Reset
 * clears the per-triangle state; settings are read in the constructor and written back in Cleanup.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.States;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using SharpDX;
using SharpDX.Direct2D1;
using System;
using System.Linq;
using System.Windows.Input;
using System.Collections.Generic;
using System.Drawing;
using Quaneren.Presentation.Pattern.Properties;
using System.Reflection;
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    [Obfuscation(Exclude = true)]
    public sealed class TriangleCreationTool : MultiPointCreationTool
    {
        /// <summary>
        /// When true, the apex is taken from the second of the two circle intersections, the mirror
        /// side of the base; it also mirrors the angle and right-angle marks.
        /// </summary>
        private bool _isOtherIntersection;
        /// <summary>
        /// Line the user clicked to serve as the base side; while set, that line already exists, so
        /// the base is not drawn again unless the base is changed afterwards.
        /// </summary>
        private ContinuousEntity _selectedEntity;
        /// <summary>
        /// Dotted guide arcs, end caps and snap dots shown in right-angle mode; they are added to
        /// and removed from the canvas as one batch.
        /// </summary>
        private readonly List<RenderDescription> _arcGuideRenderDescriptions = new List<RenderDescription>();
        private RenderDescription _startPointRenderDescription;
        /// <summary>
        /// The three mark descriptions are built once, in the constructor, and then only hidden,
        /// shown or given new geometry, so they can be used without null checks.
        /// </summary>
        private RenderDescription _equalLengthMarkRenderDescription;
        private RenderDescription _equalAngleMarkRenderDescription;
        private RenderDescription _rightAngleMarkRenderDescription;

        /// <summary>
        /// Sizes here are screen units: each is divided by Canvas.Viewer.ScaleFactor before use, so
        /// marks keep the same on-screen size at any zoom.
        /// </summary>
        private const double ArcGuideCapSize = 10;
        private const double ArcGuideSnapDistance = 30;
        private const double EqualLineSize = 20;
        private const double EqualAngleRadius = 30;
        /// <summary>
        /// Used twice: as the angle below which the equal-angle arc gets a larger radius, and as
        /// the largest amount that radius can grow.
        /// </summary>
        private const double EqualAngleRadiusChange = Math.PI / 6;
        private const double RightAngleLineSize = 15;
        /// <summary>
        /// Radians cut from each end of the right-angle guide arcs, so the guides stop short of the
        /// base line.
        /// </summary>
        private const double RightAngleArcPadding = 0.349066;
        private const double RightAngleSnapPointTolerance = 0.0349066;
        /// <summary>
        /// If any interior angle is below this, the triangle is close to flat and all three marks
        /// stay hidden.
        /// </summary>
        private const double MinimumAngleForMarks = 0.0349066;

        /// <summary>
        /// Start angles, in radians, that right-angle mode offers as snap points; each one gets a
        /// dot on both guide arcs.
        /// </summary>
        private static readonly double[] RightAngleSnappingAngles = new[]
        {
            Math.PI / 6,
            Math.PI / 4,
            Math.PI / 3
        };

        /// <summary>
        /// Cached by the Settings property on first use.
        /// </summary>
        private TriangleCreationToolSettings _settings;

        /// <summary>
        /// Apex position while the base exists, and the free pointer position before that.
        /// </summary>
        private Point2d _lastPoint;
        /// <summary>
        /// Nullable so that clearing the StartX or StartY text field can be told apart from a value
        /// of zero; creation from typed values needs both.
        /// </summary>
        private double? _startX;
        private double? _startY;
        private double _baseSideAngle;
        private double _baseSideLength;
        private double _distanceFromStart;
        private double _distanceFromEnd;
        /// <summary>
        /// Whether the finished polygon includes the base side; when false, Points[0] is dropped
        /// before the shape is closed.
        /// </summary>
        private bool _isBaseSideIncluded;
        /// <summary>
        /// Saved copy of _isBaseSideIncluded while an existing line is used as the base, restored
        /// by Reset.
        /// </summary>
        private bool _isBaseSideIncludedOriginal;
        private bool _isBaseSideIncludedEnabled = true;
        private bool _isCreatingLineElements;
        private bool _isChangingSelectedToReference;
        private bool _isChangingSelectedToReferenceEnabled;

        private RelayCommand _flipCommand;

        /// <summary>
        ///     Creates and initializes a <see cref="TriangleCreationTool"/> object.
        /// </summary>
        public TriangleCreationTool(IEditor editor) : base(editor, "https://help.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/polygons?section=triangle")
        {
            // Offers the plotting tools for poly entities and preselects the one remembered from
            // the previous use; Cleanup stores the choice again.
            GetAvailablePlottingTools(typeof(PolyEntity), SettingsSource.PatternEditorSettings.LastContinuousEntityPlottingToolReference);

            // Seeding StartX and StartY here means typed lengths alone can start a triangle at the
            // last pointer position through TryEnterCreationFromProperties.
            _lastPoint = LastMutationCanvasPoint;
            _startX = _lastPoint.X;
            _startY = _lastPoint.Y;

            _baseSideLength = Settings.BaseSideLength;
            _distanceFromStart = Settings.DistanceFromStart;
            _distanceFromEnd = Settings.DistanceFromEnd;
            _isAutomaticallyClosing = Settings.IsAutomaticallyClosing;
            _isBaseSideIncluded = Settings.IsBaseSideIncluded;
            _isCreatingLineElements = Settings.IsCreatingLineElements;
            _isChangingSelectedToReference = Settings.IsChangingSelectedToReference;

            // Actions that let clicks select and deselect entities while this tool is active.
            InstallAction(new SelectEntity(this.Editor));
            InstallAction(new DeselectAllEntities(this.Editor));

            // Each Build method also stores its description in a field, which the update methods
            // later mutate in place.
            Canvas.AddRenderDescriptions(new[] {
                BuildEqualLengthMark(),
                BuildEqualAngleMark(),
                BuildRightAngleMark()
            });

            // Greys out dynamic entities; IsEntityTypeUsable decides which entities can be picked
            // as a base.
            DimUnusableEntityTypes(EntityVisualBuildOptions.DynamicEntities);
        }

        /// <summary>
        /// Removes this tool's marks and saves the current plotting tool and every dimension and
        /// option to the settings, so the next use of the tool starts from them.
        /// </summary>
        public override void Cleanup()
        {
            // _startPointRenderDescription may already be null here when no start point is shown.
            Canvas.RemoveRenderDescriptions(new[] {
                _startPointRenderDescription,
                _equalLengthMarkRenderDescription,
                _equalAngleMarkRenderDescription,
                _rightAngleMarkRenderDescription
            });
            SettingsSource.PatternEditorSettings.LastContinuousEntityPlottingToolReference = SettingsSource.ToolCollection.GetToolReference(SelectedPlottingTool);

            Settings.BaseSideLength = _baseSideLength;
            Settings.DistanceFromStart = _distanceFromStart;
            Settings.DistanceFromEnd = _distanceFromEnd;
            Settings.IsAutomaticallyClosing = IsAutomaticallyClosing;
            Settings.IsBaseSideIncluded = _isBaseSideIncluded;
            Settings.IsCreatingLineElements = IsCreatingLineElements;
            Settings.IsChangingSelectedToReference = _isChangingSelectedToReference;

            base.Cleanup();
        }

        /// <summary>
        ///     Gets the name of the tool.
        /// </summary>
        public override string Name => Quaneren.Presentation.Core.Properties.Resources.TriangleCreationTool;

        /// <summary>
        ///     Gets the description of the tool.
        /// </summary>
        public override string Description => Quaneren.Presentation.Core.Properties.Resources.TriangleCreationToolDescription;

        /// <summary>
        ///     Gets the name of the image that is used to represent the tool in the UI.
        /// </summary>
        public override string ImageName => "Triangle";

        /// <summary>
        ///     Gets the type of entity the tool plots.
        /// </summary>
        public override Type ElementType => typeof(PolyEntity);

        /// <summary>
        /// Lets the base class drag along an axis while this tool is creating.
        /// </summary>
        public override bool AllowDraggingAlongAxis => true;

        /// <summary>
        /// Loaded on first access and reused afterwards.
        /// </summary>
        public TriangleCreationToolSettings Settings => _settings ?? (_settings = GetSettings<TriangleCreationToolSettings>());

        /// <summary>
        /// Only line entities may be clicked as the base side of a new triangle.
        /// </summary>
        protected override bool IsEntityTypeUsable(Entity entity)
        {
            return entity is LineEntity;
        }

        /// <summary>
        /// The selection assistant only detects the entity under the pointer and never selects it;
        /// the cursor turns into an arrow over a usable line so the user sees it can be picked.
        /// </summary>
        public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration()
        {
            return new SelectionAssistantConfiguration
            {
                AssistantMode = SelectionAssistantMode.DetectionOnly,
                DefaultCursor = Cursors.Cross,
                CursorOnEntityDetection = Cursors.Arrow,
                FilterFunction = IsEntityTypeUsable
            };
        }

        /// <summary>
        /// Keeps the "change selected to reference" option enabled only while something is selected
        /// and the first selected item is not already on the reference layer.
        /// </summary>
        protected override void Editor_SelectedChanged(object sender, EventArgs e)
        {
            base.Editor_SelectedChanged(sender, e);

            IsChangingSelectedToReferenceEnabled = EntityVisuals.SelectedInteractive.Any() && EntityVisuals.SelectedInteractive.First().Layer != ((IPatternEditor)Editor).EditingSource.ReferenceLayer;
        }

        /// <summary>
        /// Safe to call when no mark is shown, which lets Reset and RebuildStartPointMark call it
        /// freely.
        /// </summary>
        private void RemoveStartPointMark()
        {
            if (_startPointRenderDescription == null)
            {
                return;
            }

            Canvas.RemoveRenderDescription(_startPointRenderDescription);
            _startPointRenderDescription = null;
        }

        /// <summary>
        /// Removes any existing start mark first, so at most one is on the canvas; with no points
        /// nothing is drawn.
        /// </summary>
        private void RebuildStartPointMark()
        {
            RemoveStartPointMark();

            if (Points.Count == 0)
            {
                return;
            }

            // Drawn as a selection ellipse at Points[0], above entities, so the user can see where
            // the triangle begins.
            _startPointRenderDescription = GeometryPointBuilder.BuildGeometryPointSelectionEllipse(
                Editor, 
                Points.First(), 
                ((IPatternEditor)Editor).Brushes.Common[PatternBrush.GeometryPoint],
                ((IPatternEditor)Editor).Brushes.Common[PatternBrush.Transparent]
            );

            _startPointRenderDescription.ZOrder = PatternRenderingZOrders.Mark;
            _startPointRenderDescription.Flags = RenderDescriptionFlags.None;

            Canvas.AddRenderDescription(_startPointRenderDescription);
        }

        /// <summary>
        /// True when any interior angle is under MinimumAngleForMarks, as with an almost flat
        /// triangle, where marks would overlap or be unreadable.
        /// </summary>
        public bool IsBelowMinimumAngleForMarks => StartAngle < MinimumAngleForMarks || EndAngle < MinimumAngleForMarks || OppositeAngle < MinimumAngleForMarks;

        /// <summary>
        /// A short tick along the X axis, centred on the origin; at ScaleFactor 2 it is 10 units
        /// long, running from -5 to 5.
        /// </summary>
        private SharpDX.Direct2D1.Geometry GetEqualLengthGeometry()
        {
            var scale = EqualLineSize / Canvas.Viewer.ScaleFactor;
            var a = scale / 2;

            return LineBuilder.Make(new Point2d(-a, 0), new Point2d(a, 0));
        }

        /// <summary>
        /// Creates the equal-side tick mark hidden and just above entities; UpdateEqualLengthMark
        /// later gives it one transform per side to mark.
        /// </summary>
        private RenderDescription BuildEqualLengthMark()
        {
            var element = new GeometryElement(GetEqualLengthGeometry(), Brushes.Common[PatternBrush.DisplayLine]);

            _equalLengthMarkRenderDescription = new RenderDescription(element)
            {
                Flags = RenderDescriptionFlags.None,
                IsVisible = false,
                ZOrder = PatternRenderingZOrders.Entity + 1
            };

            return _equalLengthMarkRenderDescription;
        }

        /// <summary>
        /// One tick geometry is drawn once per line: rotated a quarter turn from the line direction
        /// so it crosses the line, and moved to the line's centre.
        /// </summary>
        private void UpdateEqualLengthMark(IEnumerable<Line2d> lines)
        {
            var element = (GeometryElement) _equalLengthMarkRenderDescription.Element;
            // Passed as a function so the tick length is recomputed at the current zoom whenever
            // the element rebuilds.
            element.MutateGeometryFunction = GetEqualLengthGeometry;
            element.MultipleRenders = lines.Select(line => new { line, rotation = (float) (line.V.Angle + Math.PI / 2) })
                .Select(a => Matrix3x2.Rotation(a.rotation) * Matrix3x2.Translation(a.line.Center().ToVector2())).ToList();

            _equalLengthMarkRenderDescription.IsVisible = true;
        }

        /// <summary>
        /// Compares the three side lengths within 0.001 and reports which ones match. Example: base
        /// 8 with distances 5 and 5 gives Start | End; 5, 5, 5 gives All. Only one pair is
        /// reported, and the first match wins.
        /// </summary>
        private TriangleSide GetEqualSides()
        {
            var startAndEnd = Math.Abs(DistanceFromStart - DistanceFromEnd) < 0.001;
            var baseAndStart = Math.Abs(DistanceFromStart - BaseSideLength) < 0.001;
            var baseAndEnd = Math.Abs(DistanceFromEnd - BaseSideLength) < 0.001;

            if (startAndEnd && baseAndStart && baseAndEnd)
            {
                return TriangleSide.All;
            }

            if (startAndEnd)
            {
                return TriangleSide.Start | TriangleSide.End;
            }

            if (baseAndStart)
            {
                return TriangleSide.Base | TriangleSide.Start;
            }

            if (baseAndEnd)
            {
                return TriangleSide.Base | TriangleSide.End;
            }

            return TriangleSide.None;
        }

        /// <summary>
        /// Hides the mark first, so it stays hidden unless a case below shows it again; with fewer
        /// than two points or a near-flat triangle it stays hidden.
        /// </summary>
        private void UpdateEqualLengthMark()
        {
            _equalLengthMarkRenderDescription.IsVisible = false;

            if (Points.Count < 2 || IsBelowMinimumAngleForMarks)
            {
                return;
            }

            switch (GetEqualSides())
            {
                case TriangleSide.All:
                    // For an equilateral triangle the base, both other sides and the closing side
                    // back to the start are all ticked, as segments of a closed polyline.
                    UpdateEqualLengthMark(new Poly2d(Points.Concat(new[] { LastPoint, Points.First() }), false).Segments);

                    break;
                case TriangleSide.Start | TriangleSide.End:
                    // Start and End are the sides from each base end to the apex.
                    UpdateEqualLengthMark(new[] { new Line2d(Points.First(), LastPoint), new Line2d(Points[1], LastPoint) });

                    break;
                case TriangleSide.Base | TriangleSide.Start:
                    UpdateEqualLengthMark(new[] { new Line2d(Points.First(), LastPoint), new Line2d(Points.First(), Points[1]) });

                    break;
                case TriangleSide.Base | TriangleSide.End:
                    UpdateEqualLengthMark(new[] { new Line2d(Points[1], LastPoint), new Line2d(Points[1], Points.First()) });

                    break;
            }
        }

        /// <summary>
        /// Creates the equal-angle arc hidden and just below entities; UpdateEqualAngleMark
        /// replaces its geometry and adds a transform per marked corner.
        /// </summary>
        private RenderDescription BuildEqualAngleMark()
        {
            var element = new GeometryElement(ArcBuilder.Make(new Arc2d(Point2d.Zero, 1, 0, Math.PI, false)), Brushes.Common[PatternBrush.DisplayLine]);

            _equalAngleMarkRenderDescription = new RenderDescription(element)
            {
                Flags = RenderDescriptionFlags.None,
                IsVisible = false,
                ZOrder = PatternRenderingZOrders.Entity - 1
            };

            return _equalAngleMarkRenderDescription;
        }

        /// <summary>
        /// Compares the interior angles within 0.001, in the same order as GetEqualSides: all three
        /// first, then each pair, and the first pair that matches wins.
        /// </summary>
        private TriangleAngle GetEqualAngles()
        {
            var startAndEnd = Math.Abs(StartAngle - EndAngle) < 0.001;
            var startAndOpposite = Math.Abs(StartAngle - OppositeAngle) < 0.001;
            var endAndOpposite = Math.Abs(EndAngle - OppositeAngle) < 0.001;

            if (startAndEnd && startAndOpposite && endAndOpposite)
            {
                return TriangleAngle.All;
            }

            if (startAndEnd)
            {
                return TriangleAngle.Start | TriangleAngle.End;
            }

            if (startAndOpposite)
            {
                return TriangleAngle.Start | TriangleAngle.Opposite;
            }

            if (endAndOpposite)
            {
                return TriangleAngle.End | TriangleAngle.Opposite;
            }

            return TriangleAngle.None;
        }

        /// <summary>
        /// Places an arc that starts along the base direction at Points[0], so a positive sweep
        /// covers the corner at the start point.
        /// </summary>
        private Matrix3x2 GetStartArcTransform()
        {
            var angle = (float)(Points[1] - Points[0]).Angle;

            return Matrix3x2.Rotation(angle) * Matrix3x2.Translation(Points[0].ToVector2());
        }

        /// <summary>
        /// At Points[1] the arc points back toward Points[0] and is mirrored in Y, so the same
        /// sweep turns the opposite way and stays inside the triangle.
        /// </summary>
        private Matrix3x2 GetEndArcTransform()
        {
            var angle = (float)(Points[0] - Points[1]).Angle;

            return Matrix3x2.Scaling(1, -1) * Matrix3x2.Rotation(angle) * Matrix3x2.Translation(Points[1].ToVector2());
        }

        /// <summary>
        /// At the apex the arc starts toward Points[0].
        /// </summary>
        private Matrix3x2 GetOppositeArcTransform()
        {
            var angle = (float)(Points[0] - LastPoint).Angle;

            return Matrix3x2.Rotation(angle) * Matrix3x2.Translation(LastPoint.ToVector2());
        }

        /// <summary>
        /// Builds one arc of the given sweep in local coordinates and draws it at each transform,
        /// so every equal corner shows the same arc.
        /// </summary>
        private void UpdateEqualAngleMark(double angle, IEnumerable<Matrix3x2> multipleRenders)
        {
            var element = (GeometryElement) _equalAngleMarkRenderDescription.Element;

            var origin = Point2d.Zero;
            var radius = EqualAngleRadius / Canvas.Viewer.ScaleFactor;

            // Small angles get a larger arc so it stays visible; with angle 0.3 the radius grows
            // by about 0.2236, the difference from π/6.
            if (angle < EqualAngleRadiusChange)
            {
                radius += EqualAngleRadiusChange - angle;
            }

            const double startAngle = 0;
            // The sweep is negated on the mirror side, to follow the flipped winding of the
            // triangle.
            var endAngle = _isOtherIntersection ? -angle : angle;

            var arc = new Arc2d(origin, radius, startAngle, endAngle, false);

            // If the arc would reach half of any side, it falls back to the plain zoom-scaled
            // radius so it stays near its corner.
            if (arc.GetArcLength() >= DistanceFromStart / 2 || arc.GetArcLength() >= DistanceFromEnd / 2 || arc.GetArcLength() >= (Points[0] - Points[1]).Abs() / 2)
            {
                arc = new Arc2d(origin, EqualAngleRadius / Canvas.Viewer.ScaleFactor, startAngle, endAngle, false);
            }

            element.MutateGeometryFunction = () => ArcBuilder.Make(arc);
            element.MultipleRenders = multipleRenders.ToList();

            _equalAngleMarkRenderDescription.IsVisible = true;
        }

        /// <summary>
        /// Hides the arc first, then shows it only for a matching angle pair of a triangle that is
        /// not nearly flat.
        /// </summary>
        private void UpdateEqualAngleMark()
        {
            _equalAngleMarkRenderDescription.IsVisible = false;

            if (Points.Count < 2 || IsBelowMinimumAngleForMarks)
            {
                return;
            }

            switch (GetEqualAngles())
            {
                case TriangleAngle.All:
                    // For an equilateral triangle all three corners get the arc, using StartAngle
                    // as the shared sweep.
                    UpdateEqualAngleMark(StartAngle, new[] { GetStartArcTransform(), GetEndArcTransform(), GetOppositeArcTransform() });

                    break;
                case TriangleAngle.Start | TriangleAngle.End:
                    UpdateEqualAngleMark(StartAngle, new[] { GetStartArcTransform(), GetEndArcTransform() });

                    break;
                case TriangleAngle.Start | TriangleAngle.Opposite:
                    UpdateEqualAngleMark(StartAngle, new[] { GetStartArcTransform(), GetOppositeArcTransform() });

                    break;
                case TriangleAngle.End | TriangleAngle.Opposite:
                    UpdateEqualAngleMark(EndAngle, new[] { GetEndArcTransform(), GetOppositeArcTransform() });

                    break;
            }
        }

        /// <summary>
        /// Creates the right-angle mark hidden as a one-point polyline; UpdateRightAngleMark gives
        /// it real points later.
        /// </summary>
        private RenderDescription BuildRightAngleMark()
        {
            var element = new GeometryElement(PolylineBuilder.Make(new[] { Point2d.Zero }), Brushes.Common[PatternBrush.DisplayLine]);

            _rightAngleMarkRenderDescription = new RenderDescription(element)
            {
                Flags = RenderDescriptionFlags.None,
                IsVisible = false,
                ZOrder = PatternRenderingZOrders.Entity - 1
            };

            return _rightAngleMarkRenderDescription;
        }

        /// <summary>
        /// Returns three points of an L-shaped square mark at corner a: one along the side toward
        /// b, a corner point turned by half of rotation from the b side, and one along the side
        /// toward c. With rotation π the middle point sits a quarter turn from the b side, giving a
        /// square corner.
        /// </summary>
        private IEnumerable<Point2d> GetRightAngleMarkPoints(Point2d a, Point2d b, Point2d c, double rotation)
        {
            var lineSize = (RightAngleLineSize / Canvas.Viewer.ScaleFactor);

            var v1 = (b - a).Unit();
            var v2 = (c - a).Unit();

            yield return a + v1 * lineSize;
            yield return a + (v1 * lineSize) + v1.Rotate((_isOtherIntersection ? -rotation : rotation) / 2) * lineSize;
            yield return a + v2 * lineSize;
        }

        /// <summary>
        /// Checks the start, end and apex corners in that order for an angle within 0.001 of π/2
        /// and marks only the first that matches; an empty list means no right angle.
        /// </summary>
        private List<Point2d> GetRightAngleMarkPoints()
        {
            if (Math.Abs(StartAngle - Math.PI / 2) < 0.001)
            {
                return GetRightAngleMarkPoints(Points[0], Points[1], LastPoint, Math.PI).ToList();
            }

            if (Math.Abs(EndAngle - Math.PI / 2) < 0.001)
            {
                // At the end corner the sides are taken in the other order, so the turn is negated
                // to keep the mark inside the triangle.
                return GetRightAngleMarkPoints(Points[1], Points[0], LastPoint, -Math.PI).ToList();
            }

            if (Math.Abs(OppositeAngle - Math.PI / 2) < 0.001)
            {
                return GetRightAngleMarkPoints(LastPoint, Points[0], Points[1], Math.PI).ToList();
            }

            return new List<Point2d>();
        }

        /// <summary>
        /// The mark stays hidden unless the triangle has a base, is not nearly flat and has a right
        /// angle.
        /// </summary>
        private void UpdateRightAngleMark()
        {
            _rightAngleMarkRenderDescription.IsVisible = false;

            if (Points.Count < 2 || IsBelowMinimumAngleForMarks)
            {
                return;
            }

            var points = GetRightAngleMarkPoints();

            if (!points.Any())
            {
                return;
            }

            var element = (GeometryElement) _rightAngleMarkRenderDescription.Element;
            // The captured point list is reused by the geometry function whenever the element
            // rebuilds.
            element.MutateGeometryFunction = () => PolylineBuilder.Make(points);

            _rightAngleMarkRenderDescription.IsVisible = true;
        }

        /// <summary>
        /// Tells which side of the base the pointer apex lies on: it intersects the start and end
        /// circles and reports true only when there are two intersections and LastPoint is within
        /// 0.011 of the second one.
        /// </summary>
        private bool IsLastPointOnOtherIntersection()
        {
            if (Points.Count < 2)
            {
                return false;
            }

            var circle1 = new Circle2d(Points[0], DistanceFromStart, CircularDirection.Counterclockwise);
            var circle2 = new Circle2d(Points[1], DistanceFromEnd, CircularDirection.Counterclockwise);

            var tvals = circle1.GetIntersectionTvals(circle2, .001);

            if (tvals.Count >= 2)
            {
                return LastPoint.IsWithinCircle(circle1.AtT(tvals[1]), 0.011);
            }

            return false;
        }

        /// <summary>
        /// Only in isosceles mode: both distances are set to their average, for example 4 and 6
        /// become 5 and 5, and the apex is recomputed from them. Setting the distances is a side
        /// effect callers rely on.
        /// </summary>
        private Point2d? GetPointForIsosceles()
        {
            if (!(CurrentState is IsoscelesTriangleDrag))
            {
                return null;
            }

            var distance = (DistanceFromStart + DistanceFromEnd) / 2;
            SetDistanceFrom(distance, distance);

            return GetLastPointFromBaseSide();
        }

        /// <summary>
        /// Only in right-angle mode. Near the guide arc, the apex snaps onto the circle whose
        /// diameter is the base, where the apex angle is a right angle; elsewhere it is set
        /// perpendicular to the base at one end.
        /// </summary>
        private Point2d? GetPointForRightAngle()
        {
            if (!(CurrentState is RightTriangleDrag))
            {
                return null;
            }

            // A start angle of π puts the arc on the other half of the circle, matching the side
            // the pointer is on.
            var startAngle = _isOtherIntersection ? Math.PI : 0;
            var arc = GetBaseSideArc(startAngle, RightAngleArcPadding);

            // The distance is converted to screen units, so snapping starts within
            // ArcGuideSnapDistance on screen at any zoom.
            if (arc.DistanceTo(LastPoint) * Canvas.Viewer.ScaleFactor <= ArcGuideSnapDistance)
            {
                // StartAngle corrected by how far the apex angle is from π/2, which gives the
                // start angle the pointer would have if it were exactly on the arc.
                var oppositeAngleDelta = OppositeAngle - Math.PI / 2;
                var angle = StartAngle + oppositeAngleDelta;

                var arcSnapLine = GetBaseSideArc(startAngle, 0);

                foreach (var rightAngleSnappingAngle in RightAngleSnappingAngles)
                {
                    if (angle < rightAngleSnappingAngle - RightAngleSnapPointTolerance || angle > rightAngleSnappingAngle + RightAngleSnapPointTolerance)
                    {
                        continue;
                    }

                    // Maps the snap angle onto the unpadded arc, where π/6 gives t 1/3 and π/4
                    // gives 1/2; on the mirror side t becomes 1 - t, because that arc runs the
                    // other way.
                    var tval = _isOtherIntersection ? 1 - GetTAtAngle(rightAngleSnappingAngle) : GetTAtAngle(rightAngleSnappingAngle);

                    return arcSnapLine.AtT(tval);
                }

                // No snap angle is close, so the apex goes to the nearest point on the padded arc.
                return arc.ClosestCurvePoint(LastPoint);
            }

            // Away from the arc, the right angle goes at the base end with the shorter distance,
            // and the apex is placed that far from it, square to the base.
            if (_distanceFromStart < _distanceFromEnd)
            {
                var vec = Points[1] - Points[0];
                var unit = vec.Unit();
                var arcPoint = unit.Rotate(_isOtherIntersection ? -Math.PI / 2 : Math.PI / 2) * _distanceFromStart;

                return Points[0] + arcPoint;
            }

            var v = (Points[0] - Points[1]).Unit();
            var a = v.Rotate(_isOtherIntersection ? Math.PI / 2 : -Math.PI / 2) * _distanceFromEnd;

            return Points[1] + a;
        }

        /// <summary>
        /// Runs after every pointer move and queued preview rebuild. With one point the pointer
        /// sets the base angle and length; with two it sets both distances, picks the side, and
        /// lets the isosceles or right-angle state move the apex. After that it refreshes the three
        /// angle properties, the marks and the visual.
        /// </summary>
        private void RefreshFromLastPoint()
        {
            if (!IsCreating)
            {
                return;
            }

            switch (Points.Count)
            {
                case 1:
                    var vector = LastPoint - Points[0];

                    Set(() => BaseSideAngle, ref _baseSideAngle, vector.Angle);
                    // The length is floored at 0.0195, so a pointer right on the start point still
                    // gives a base that is not degenerate.
                    Set(() => BaseSideLength, ref _baseSideLength, Math.Max(vector.Abs(), 0.0195));

                    break;
                case 2:
                    SetDistanceFrom();
                    // The side must be found from the measured distances before any apex is
                    // recomputed, since every recompute below uses _isOtherIntersection.
                    _isOtherIntersection = IsLastPointOnOtherIntersection();

                    Point2d? point;

                    // The || stops at the first mode that returns a point, so right-angle handling
                    // is only tried when the state is not isosceles; distances are measured again
                    // because the mode moved the apex.
                    if ((point = GetPointForIsosceles()) != null || (point = GetPointForRightAngle()) != null)
                    {
                        Set(() => LastPoint, ref _lastPoint, point.Value);
                        SetDistanceFrom();
                    }
                    else if ((point = GetLastPointFromBaseSide()) != null)
                    {
                        // Re-solves the apex from the distances just measured, keeping LastPoint
                        // on the circle intersection that the distances describe.
                        Set(() => LastPoint, ref _lastPoint, point.Value);
                    }

                    break;
            }

            RaisePropertyChanged(() => StartAngle);
            RaisePropertyChanged(() => EndAngle);
            RaisePropertyChanged(() => OppositeAngle);

            UpdateEqualLengthMark();
            UpdateEqualAngleMark();
            UpdateRightAngleMark();

            // Uses the backing field directly.
            UpdateVisual(_lastPoint);
        }

        public Point2d LastPoint
        {
            get => _lastPoint;
            // Writing the apex always runs a full refresh of distances, angles and marks; code
            // that must avoid that writes _lastPoint through Set instead.
            set
            {
                Set(() => LastPoint, ref _lastPoint, value);
                RefreshFromLastPoint();
            }
        }

        /// <summary>
        /// Returns null while either coordinate field is empty.
        /// </summary>
        private Point2d? GetStart()
        {
            if (!(_startX.HasValue && _startY.HasValue))
            {
                return null;
            }

            return new Point2d(_startX.Value, _startY.Value);
        }

        /// <summary>
        /// Shared setter for StartX and StartY. Empty or whitespace text clears the coordinate;
        /// text that does not parse is ignored with no change notice; a change under 0.01 is
        /// ignored. Before creation the new value may start a triangle from typed values; during
        /// creation it moves the start point.
        /// </summary>
        private void SetStart<T>(Expression<Func<T>> propertyExpression, ref double? property, string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                property = null;
            }
            else
            {
                if (!TryParseInvariantString(value, out var number))
                {
                    return;
                }

                if (property.HasValue && Math.Abs(property.Value - number) < 0.01)
                {
                    return; // No change made
                }

                property = number;

                if (!IsCreating)
                {
                    TryEnterCreationFromProperties();

                    return;
                }

                var point = GetStart();
                if (point == null)
                {
                    return;
                }

                Points[0] = point.Value;

                if (Points.Count > 1)
                {
                    // Only the length is recomputed from the moved start to the existing base end;
                    // the base angle keeps its value.
                    Set(() => BaseSideLength, ref _baseSideLength, Math.Max((Points[1] - Points[0]).Abs(), 0.0195));
                }

                RebuildStartPointMark();
                RebuildVisualPreview();
            }

            RaisePropertyChanged(propertyExpression);
        }

        /// <summary>
        /// Text form of the start X coordinate, read and written in the invariant culture; an empty
        /// string means not set.
        /// </summary>
        public string StartX
        {
            get => GetInvariantString(_startX);
            set => SetStart(() => StartX, ref _startX, value);
        }

        public string StartY
        {
            get => GetInvariantString(_startY);
            set => SetStart(() => StartY, ref _startY, value);
        }

        /// <summary>
        /// Base direction in radians; changes under 0.001 are ignored. During creation with a base
        /// it turns the base end around the start point at the current length and moves the apex to
        /// match.
        /// </summary>
        public double BaseSideAngle
        {
            get => _baseSideAngle;
            set
            {
                if (Math.Abs(_baseSideAngle - value) < 0.001)
                {
                    return;
                }

                Set(() => BaseSideAngle, ref _baseSideAngle, value);

                if (!IsCreating)
                {
                    TryEnterCreationFromProperties();

                    return;
                }

                // With only the start point placed, the angle is kept for when the base is built.
                if (Points.Count < 2)
                {
                    return;
                }

                // Rotating a vector along X with the base length gives the base end; at angle 0
                // and length 10 from (0, 0) it lands at (10, 0).
                Points[1] = Points[0] + new Point2d(_baseSideLength, 0).Rotate(value);

                var point = GetLastPointFromBaseSide();
                if (point != null)
                {
                    LastPoint = point.Value;
                }

                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// Solves the apex as an intersection of a circle of radius DistanceFromStart around
        /// Points[0] and one of radius DistanceFromEnd around Points[1]. It returns null without a
        /// base, with a distance under 0.0195, or when the circles do not meet; for example base 10
        /// with distances 3 and 4 gives null, since 3 + 4 &lt; 10.
        /// </summary>
        private Point2d? GetLastPointFromBaseSide()
        {
            if (Points.Count < 2 || _distanceFromStart < 0.0195 || _distanceFromEnd < 0.0195)
            {
                return null;
            }

            var circle1 = new Circle2d(Points[0], _distanceFromStart, CircularDirection.Counterclockwise);
            var circle2 = new Circle2d(Points[1], _distanceFromEnd, CircularDirection.Counterclockwise);

            var tvals = circle1.GetIntersectionTvals(circle2, .001);

            if (!tvals.Any())
            {
                return null;
            }

            // Uses the second intersection for the mirror side when there is one; if the circles
            // touch at a single point, that point is used on either side.
            return _isOtherIntersection && tvals.Count > 1 ? circle1.AtT(tvals[1]) : circle1.AtT(tvals[0]);
        }

        /// <summary>
        /// Adds the base end from the current angle and length. If the distances cannot reach an
        /// apex, the start distance is grown by the shortfall, so base 10 with distances 3 and 4
        /// becomes 6 and 4, and the apex is solved again; if that still fails, only the base is
        /// added.
        /// </summary>
        private void CreateBaseSideLine()
        {
            Points.Add(Points[0] + new Point2d(_baseSideLength, 0).Rotate(_baseSideAngle));

            var point = GetLastPointFromBaseSide();
            if (point == null)
            {
                var offset = _baseSideLength - (_distanceFromStart + _distanceFromEnd);
                SetDistanceFrom(_distanceFromStart + offset, _distanceFromEnd);

                point = GetLastPointFromBaseSide();
                if (point == null)
                {
                    return;
                }
            }

            LastPoint = point.Value;

            RebuildVisualPreview();
        }

        /// <summary>
        /// Moves the base end to the current angle and length. When an apex exists it also moves
        /// the apex, and resets DistanceFromEnd to the measured end-to-apex length, keeping the
        /// start distance.
        /// </summary>
        private void UpdateBaseSideLineEndPoint()
        {
            Points[1] = Points[0] + new Point2d(_baseSideLength, 0).Rotate(_baseSideAngle);

            var point = GetLastPointFromBaseSide();
            if (point == null)
            {
                RebuildVisualPreview();

                return;
            }

            LastPoint = point.Value;

            RebuildVisualPreview();
            SetDistanceFrom(_distanceFromStart, (LastPoint - Points[1]).Abs());

            // A base whose length was edited no longer matches the picked line, so the link to it
            // is dropped and base inclusion goes back to the saved setting.
            if (_selectedEntity != null)
            {
                _selectedEntity = null;
                SelectionAssistant.AssistantMode = SelectionAssistantMode.Disabled;
                IsBaseSideIncludedEnabled = true;
                IsBaseSideIncluded = Settings.IsBaseSideIncluded;
            }
        }

        /// <summary>
        /// Floored at 0.0195, and changes smaller than that are ignored. Before creation it may
        /// start a triangle from typed values; with only a start point it creates the base, and
        /// with a base it moves the base end.
        /// </summary>
        public double BaseSideLength
        {
            get => _baseSideLength;
            set
            {
                if (Math.Abs(_baseSideLength - value) < 0.0195)
                {
                    return;
                }

                Set(() => BaseSideLength, ref _baseSideLength, Math.Max(value, 0.0195));

                if (!IsCreating)
                {
                    TryEnterCreationFromProperties();

                    return;
                }

                switch (Points.Count)
                {
                    case 1:
                        CreateBaseSideLine();

                        break;
                    case 2:
                        UpdateBaseSideLineEndPoint();

                        break;
                }
            }
        }

        /// <summary>
        /// Sets both distances with the same 0.0195 floor as the typed setters, without recomputing
        /// the apex; callers do that themselves.
        /// </summary>
        private void SetDistanceFrom(double start, double end)
        {
            Set(() => DistanceFromStart, ref _distanceFromStart, Math.Max(start, 0.0195));
            Set(() => DistanceFromEnd, ref _distanceFromEnd, Math.Max(end, 0.0195));
        }

        /// <summary>
        /// Measures both distances from the current apex to the base ends; it does nothing before a
        /// base exists.
        /// </summary>
        private void SetDistanceFrom()
        {
            if (Points.Count < 2)
            {
                return;
            }

            SetDistanceFrom((LastPoint - Points[0]).Abs(), (LastPoint - Points[1]).Abs());
        }

        /// <summary>
        /// Shared by the two distance setters: stores the floored value, may start creation from
        /// typed values, then recomputes the apex. If no apex fits, the stored value is announced
        /// again so bound fields refresh, but LastPoint stays where it was.
        /// </summary>
        private void SetDistanceFrom(Expression<Func<double>> propertyExpression, ref double property, double value)
        {
            Set(propertyExpression, ref property, Math.Max(value, 0.0195));

            if (!IsCreating)
            {
                TryEnterCreationFromProperties();

                return;
            }

            var point = GetLastPointFromBaseSide();
            if (point == null)
            {
                RaisePropertyChanged(propertyExpression);

                return;
            }

            LastPoint = point.Value;
            UpdateVisual(LastPoint);
        }

        public double DistanceFromStart
        {
            get => _distanceFromStart;
            set => SetDistanceFrom(() => DistanceFromStart, ref _distanceFromStart, Math.Max(value, 0.0195));
        }

        public double DistanceFromEnd
        {
            get => _distanceFromEnd;
            set => SetDistanceFrom(() => DistanceFromEnd, ref _distanceFromEnd, Math.Max(value, 0.0195));
        }

        /// <summary>
        /// Absolute difference of the two direction angles, folded into the range 0 to π:
        /// directions 0.1 and 6.2 differ by 6.1, which is more than π, so the result is 2π - 6.1,
        /// about 0.183.
        /// </summary>
        private static double ConstrainAngle(Point2d v1, Point2d v2)
        {
            var v = Math.Abs(v2.Angle - v1.Angle);

            if (v > Math.PI)
            {
                return 2 * Math.PI - v;
            }

            return v;
        }

        /// <summary>
        /// Interior angle at Points[0] between the base and the side to the apex; 0 before a base
        /// exists, as are EndAngle and OppositeAngle.
        /// </summary>
        public double StartAngle
        {
            get => Points.Count >= 2 ? ConstrainAngle(Points[1] - Points[0], LastPoint - Points[0]) : 0;
        }

        public double EndAngle
        {
            get => Points.Count >= 2 ? ConstrainAngle(Points[0] - Points[1], LastPoint - Points[1]) : 0;
        }

        /// <summary>
        /// Interior angle at the apex.
        /// </summary>
        public double OppositeAngle
        {
            get => Points.Count >= 2 ? ConstrainAngle(LastPoint - Points[1], LastPoint - Points[0]) : 0;
        }

        public bool IsBaseSideIncluded
        {
            get => _isBaseSideIncluded;
            set => Set(() => IsBaseSideIncluded, ref _isBaseSideIncluded, value);
        }

        /// <summary>
        /// Bound to whether the base-inclusion option can be changed; it is turned off while a
        /// picked line serves as the base.
        /// </summary>
        public bool IsBaseSideIncludedEnabled
        {
            get => _isBaseSideIncludedEnabled;
            set => Set(() => IsBaseSideIncludedEnabled, ref _isBaseSideIncludedEnabled, value);
        }

        /// <summary>
        /// When true, a finished triangle is added as separate line entities, one per side, instead
        /// of one polygon.
        /// </summary>
        public bool IsCreatingLineElements
        {
            get => _isCreatingLineElements;
            set => Set(() => IsCreatingLineElements, ref _isCreatingLineElements, value);
        }

        public bool IsChangingSelectedToReference
        {
            get => _isChangingSelectedToReference;
            set => Set(() => IsChangingSelectedToReference, ref _isChangingSelectedToReference, value);
        }

        public bool IsChangingSelectedToReferenceEnabled
        {
            get => _isChangingSelectedToReferenceEnabled;
            set => Set(() => IsChangingSelectedToReferenceEnabled, ref _isChangingSelectedToReferenceEnabled, value);
        }

        /// <summary>
        ///     Gets the points used for the creation of the element.
        /// </summary>
        protected override IEnumerable<Point2d> GetCreationPoints()
        {
            return Points.Concat(new[] { LastCreatedPoint + new Point2d(0.0195, 0) });
        }

        /// <summary>
        ///     Builds the destination entity with the specified <paramref name="points" />.
        /// </summary>
        /// <param name="points">The points.</param>
        /// <returns>The destination entity.</returns>
        protected override Entity BuildEntity(IList<Point2d> points)
        {
            // Two points give a line; any other count gives a polygon closed by repeating the
            // first point.
            if (points.Count == 2)
            {
                return new LineEntity(GetSelectedPlottingLayer() ?? EditingSource.ReferenceLayer, ContinuousEntity.EmptySecondaryLayerCollection, points[0], points[1], Seam.EmptySeam, ContinuousEntity.EmptyDynamicEntityCollection);
            }

            return new PolyEntity(GetSelectedPlottingLayer() ?? EditingSource.ReferenceLayer, ContinuousEntity.EmptySecondaryLayerCollection, points.Concat(new[] { points.First() }), Seam.EmptySeam, ContinuousEntity.EmptyDynamicEntityCollection);
        }

        /// <summary>
        /// Tests whether point lies on the line through a and b, with special cases for vertical
        /// and horizontal lines where the slope cannot be used.
        /// </summary>
        private static bool IsPointCollinear(Point2d a, Point2d b, Point2d point, double tolerance = 0.001)
        {
            if (Math.Abs(b.X - a.X) <= 1e-12)
            {
                return Math.Abs(a.X - point.X) < 0.001;
            }

            if (Math.Abs(b.Y - a.Y) <= 1e-12)
            {
                return Math.Abs(a.Y - point.Y) < 0.001;
            }

            var m = (b.Y - a.Y) / (b.X - a.X);
            var d = a.Y - m * a.X;

            // Compares point.Y with the line's Y at point.X, using the slope m and intercept d.
            return Math.Abs(m * point.X + d - point.Y) < tolerance;
        }

        /// <summary>
        /// When the base is excluded, Points[0] is dropped: for P0, P1, P2 this returns P1, P2, and
        /// with the first point appended the polyline becomes P1, P2, P0, the two sides without the
        /// base.
        /// </summary>
        private IEnumerable<Point2d> GetPoints(IList<Point2d> points)
        {
            if (!_isBaseSideIncluded)
            {
                return points.Skip(1);
            }

            return points;
        }

        /// <summary>
        /// Builds the entity to commit: two points give a line, three give a line when collinear or
        /// else a polygon, and any other count gives null, so that nothing is committed.
        /// </summary>
        private Entity BuildEntityForExitCreation(IList<Point2d> points)
        {
            switch (points.Count)
            {
                case 2:
                    return new LineEntity(GetSelectedPlottingLayer() ?? EditingSource.ReferenceLayer, ContinuousEntity.EmptySecondaryLayerCollection, points[0], points[1], Seam.EmptySeam, ContinuousEntity.EmptyDynamicEntityCollection);
                case 3:
                    // The regular algorithm returns wrong overlaps even after 'Points' get verified at the GetLastPointFromBaseSide method.
                    // This is an extra security to prevent such cases
                    if (IsPointCollinear(points[0], points[1], points[2]))
                    {
                        // For collinear points the longest of the three possible segments covers
                        // all of them, so it is kept as a single line.
                        var line = new[] { new Line2d(points[0], points[1]), new Line2d(points[0], points[2]), new Line2d(points[1], points[2]) }
                            .OrderByDescending(l => l.Length).First();

                        return new LineEntity(GetSelectedPlottingLayer() ?? EditingSource.ReferenceLayer, ContinuousEntity.EmptySecondaryLayerCollection, line, Seam.EmptySeam, ContinuousEntity.EmptyDynamicEntityCollection);
                    }

                    // GetPoints(points).Concat(points.First()) closes the shape at the start
                    // point, or leaves the base open when it is excluded.
                    return new PolyEntity(GetSelectedPlottingLayer() ?? EditingSource.ReferenceLayer, ContinuousEntity.EmptySecondaryLayerCollection, GetPoints(points).Concat(new[] { points.First() }), Seam.EmptySeam, ContinuousEntity.EmptyDynamicEntityCollection);
            }

            return null;
        }

        /// <summary>
        /// Splits a polygon into one line entity per segment, copying layer, secondary layers,
        /// seam, dynamic entities, extension styles and order from the polygon; a line is returned
        /// as is and any other entity gives nothing.
        /// </summary>
        private static IEnumerable<Entity> BuildLineEntities(Entity entity)
        {
            switch (entity)
            {
                case PolyEntity polyEntity:
                    return polyEntity.Geometry.Segments.Select(s => new LineEntity(entity.Layer, entity.SecondaryLayers, s, polyEntity.Seam, polyEntity.DynamicEntities, polyEntity.ExtensionStyles, polyEntity.Order));
                case LineEntity lineEntity:
                    return new[] { lineEntity };
            }

            return Enumerable.Empty<Entity>();
        }

        /// <summary>
        /// Starts creation without pointer clicks once the base length, both distances and both
        /// start coordinates hold usable values. The points are put in place first, and are cleared
        /// again if no apex fits.
        /// </summary>
        private void TryEnterCreationFromProperties()
        {
            if (IsCreating || _baseSideLength < 0.0195 || _distanceFromStart < 0.0195 || _distanceFromEnd < 0.0195)
            {
                return;
            }

            var start = GetStart();
            if (start == null)
            {
                return;
            }

            Points.Add(start.Value);
            Points.Add(start.Value + new Point2d(_baseSideLength, 0).Rotate(_baseSideAngle));

            var point = GetLastPointFromBaseSide();
            if (point == null)
            {
                Points.Clear();

                return;
            }

            // Writes the backing field, so the setter's refresh does not run before creation state
            // is set.
            Set(() => LastPoint, ref _lastPoint, point.Value);
            FirstCreatedPoint = start.Value;
            LastCreatedPoint = Points.Last();

            Canvas.EnableContinuousRendering(true);
            Canvas.BeginBitmapRendering();
            // IsCreating must be true before RebuildVisualPreview, which does nothing otherwise.
            IsCreating = true;

            RebuildVisualPreview();
            AcceptCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Clicking on a usable line starts a triangle on that line: its start, direction and arc
        /// length become the start point, base angle and base length, and its end becomes the
        /// second point, so the next click places the apex.
        /// </summary>
        protected override void EnterCreation(Point2d point, bool isCreatingVisualPreview = true)
        {
            if (SelectionAssistant.IsOverEntity)
            {
                _selectedEntity = (ContinuousEntity)SelectionAssistant.ClosestEntity;

                _startX = _selectedEntity.Start.X;
                _startY = _selectedEntity.Start.Y;
                RaisePropertyChanged(() => StartX);
                RaisePropertyChanged(() => StartY);

                Set(() => BaseSideAngle, ref _baseSideAngle, (_selectedEntity.End - _selectedEntity.Start).Angle);
                Set(() => BaseSideLength, ref _baseSideLength, Math.Max(_selectedEntity.GetArcLength(), 0.0195));

                base.EnterCreation(_selectedEntity.Start, isCreatingVisualPreview);
                RebuildStartPointMark();

                Points.Add(_selectedEntity.End);
                RebuildVisualPreview();

                // The base already exists as the picked line, so it is left out of the new shape
                // and the option is locked; Reset restores the saved value.
                _isBaseSideIncludedOriginal = _isBaseSideIncluded;
                IsBaseSideIncluded = false;
                IsBaseSideIncludedEnabled = false;

                return;
            }

            // A click elsewhere starts at the tracked LastPoint, not at the raw click point.
            base.EnterCreation(LastPoint, isCreatingVisualPreview);
            RebuildStartPointMark();
        }

        /// <summary>
        /// The base class is given LastPoint, which may have been snapped or constrained; after the
        /// base is placed, modifiers held at that moment switch mode right away, and the third
        /// point finishes the triangle.
        /// </summary>
        protected override void ContinueCreation(Point2d point)
        {
            base.ContinueCreation(LastPoint);

            if (Points.Count == 2)
            {
                switch (CurrentModifierFlags)
                {
                    case ModifierFlags.Alt:
                        EnableIsoscelesMode();

                        break;
                    case ModifierFlags.Ctrl | ModifierFlags.Alt:
                        EnableRightAngleMode();

                        break;
                }
            }

            if (Points.Count == 3)
            {
                ExitCreation(Point2d.Zero);
            }
        }

        /// <summary>
        /// A single point closer than 0.0195 to LastPoint is ignored; otherwise LastPoint is added,
        /// and the result is committed as a line or a triangle.
        /// </summary>
        protected override void ExitCreation(Point2d point)
        {
            if (Points.Count == 1)
            {
                if (Points[0].IsWithinCircle(LastPoint, 0.0195))
                {
                    return;
                }

                Points.Add(LastPoint);
            }

            var entity = BuildEntityForExitCreation(Points);
            if (entity == null)
            {
                return;
            }

            // The picked line is moved to the reference layer only when the option is on, a line
            // was picked, and that line is not already on the reference layer.
            var selectedChanged = IsChangingSelectedToReference && _selectedEntity != null && _selectedEntity.Layer != ((IPatternEditor)Editor).EditingSource.ReferenceLayer;

            if (!IsCreatingLineElements)
            {
                OperationReport report;

                if (entity is LineEntity lineEntity)
                {
                    report = new LineCreationToolReport(lineEntity);
                }
                else
                {
                    report = new PolyCreationToolReport((PolyEntity) entity);
                }

                if (!selectedChanged)
                {
                    AddEntity(entity, report, false, IsAutomaticallyClosing);
                }
                else
                {
                    // Replaces the picked line with a copy on the reference layer and adds the new
                    // entity in the same call, so the two changes are reported together.
                    ReplaceEntities
                    (
                        new[] { _selectedEntity }.ToReadOnly(),
                        new[] { _selectedEntity.With(((IPatternEditor)Editor).EditingSource.ReferenceLayer, null, default(ReadOnlyCollection<DynamicEntity>), default(bool?)), entity }.ToReadOnly(),
                        report,
                        false,
                        true
                    );
                }
            }
            else
            {
                switch (entity)
                {
                    case LineEntity lineEntity:
                        var report = new LineCreationToolReport(lineEntity);

                        AddEntity(lineEntity, report, false, IsAutomaticallyClosing);

                        break;
                    case PolyEntity polyEntity:
                        // Each polygon side becomes its own line, and the report carries both the
                        // lines and the polygon they came from.
                        var lines = BuildLineEntities(entity).ToList().AsReadOnly();
                        var reportPoly = new PolyCreationToolReport(lines, polyEntity);

                        if (!selectedChanged)
                        {
                            AddEntities(lines, reportPoly, false, IsAutomaticallyClosing);
                        }
                        else
                        {
                            ReplaceEntities
                            (
                                new[] { _selectedEntity }.ToReadOnly(),
                                new[] { _selectedEntity.With(((IPatternEditor)Editor).EditingSource.ReferenceLayer, null, default(ReadOnlyCollection<DynamicEntity>), default(bool?)) }.Concat(lines).ToReadOnly(),
                                reportPoly,
                                false,
                                true
                            );
                        }

                        break;
                }
            }

            // The base exit runs before Reset, so the per-triangle state is cleared only after the
            // entity has been committed.
            base.ExitCreation(point);
            Reset();
        }

        /// <summary>
        /// Snaps the tracked pointer; while the view has keyboard focus the apex follows the canvas
        /// point, and before creation the start fields follow it too.
        /// </summary>
        protected override void UpdateCreation(ProfileData data = null)
        {
            SnapController.Snap(InputEventManager.TrackedPoint);

            if (View.IsKeyboardFocused)
            {
                LastPoint = LastMutationCanvasPoint;
            }

            if (!IsCreating)
            {
                _startX = LastPoint.X;
                _startY = LastPoint.Y;
                RaisePropertyChanged(() => StartX);
                RaisePropertyChanged(() => StartY);

                return;
            }

            // Re-evaluates Accept, which depends on how far LastPoint is from the start point.
            AcceptCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Clears marks, guides and per-triangle state after a commit or a cancel; the distances
        /// are kept, so the next triangle reuses them.
        /// </summary>
        private void Reset()
        {
            RemoveStartPointMark();
            RemoveArcGuideRenderDescriptions();

            _equalLengthMarkRenderDescription.IsVisible = false;
            _equalAngleMarkRenderDescription.IsVisible = false;
            _rightAngleMarkRenderDescription.IsVisible = false;

            // Restores the user's base-inclusion choice, which EnterCreation turned off for a
            // picked line.
            if (_selectedEntity != null)
            {
                _isBaseSideIncluded = _isBaseSideIncludedOriginal;
            }

            _selectedEntity = null;
            _isOtherIntersection = false;
            _baseSideAngle = 0;
            _baseSideLength = 0;
            _isBaseSideIncludedEnabled = true;

            RaisePropertyChanged();

            // Lets the start fields follow the pointer again at once.
            UpdateCreation();
        }

        protected override void CancelCreating()
        {
            base.CancelCreating();

            Reset();
        }

        /// <summary>
        /// Replaces the preview with an entity built from the current points plus the trailing
        /// point, showing geometry and snap points.
        /// </summary>
        protected override void RebuildVisualPreview()
        {
            if (IsCreating == false)
            {
                return;
            }

            Canvas.EndBitmapRendering();

            Canvas.RequestChanges(new RebuildVisualPreviewParameter(
                GetVisualDataSource(),
                BuildEntity(GetCreationPoints().ToList()),
                EntityVisualBuildOptions.GeometryPoints | EntityVisualBuildOptions.SnapPoints,
                true,
                true));

            // Queued so that angles and marks refresh after the preview change has been applied.
            Canvas.QueueDispatch(RefreshFromLastPoint);
        }

        /// <summary>
        /// While snapping is on, the start mark is hidden and picking lines is off, so detection
        /// does not compete with snap targets.
        /// </summary>
        protected override void EnableSnapping()
        {
            base.EnableSnapping();

            if (_startPointRenderDescription != null)
            {
                _startPointRenderDescription.IsVisible = false;
            }

            SelectionAssistant.ClearDetectionState();
            SelectionAssistant.AssistantMode = SelectionAssistantMode.Disabled;

            UpdateCreation();
        }

        /// <summary>
        /// Turning snapping off shows the start mark again and returns to line detection, with a
        /// fresh detection pass.
        /// </summary>
        protected override void DisableSnapping()
        {
            base.DisableSnapping();

            if (_startPointRenderDescription != null)
            {
                _startPointRenderDescription.IsVisible = true;
            }

            SelectionAssistant.AssistantMode = SelectionAssistantMode.DetectionOnly;
            SelectionAssistant.Detect(null);

            UpdateCreation();
        }

        /// <summary>
        /// Needs a base; the new state makes GetPointForIsosceles equalise the two distances on
        /// every refresh.
        /// </summary>
        private void EnableIsoscelesMode()
        {
            if (!IsCreating || Points.Count < 2)
            {
                return;
            }

            CurrentState = new IsoscelesTriangleDrag();

            UpdateCreation();
        }

        /// <summary>
        /// Leaves isosceles mode only when it is active, returning to the idle state.
        /// </summary>
        private void DisableIsoscelesMode()
        {
            if (!(CurrentState is IsoscelesTriangleDrag))
            {
                return;
            }

            Idle();
            UpdateCreation();
        }

        /// <summary>
        /// A dotted arc drawn with the view's stroke width, using a custom dash pattern of equal
        /// dash and gap.
        /// </summary>
        private RenderDescription BuildArcGuide(Arc2d arc)
        {
            var strokeStyleProperties = new StrokeStyleProperties
            {
                DashStyle = DashStyle.Custom
            };

            var dots = new float[] { 1, 1 };
            var strokeStyle = new StrokeStyle(ResourceManager.Direct2DFactory, strokeStyleProperties, dots);

            var element = new RenderDescription(
                new GeometryElement(
                    ArcBuilder.Make(arc),
                    Brushes.Common[PatternBrush.DisplayLine],
                    BasicElementFlags.None,
                    strokeWidthOptions: GeometryStrokeWidthOptions.UseStrokeWidthFromView,
                    strokeStyle: strokeStyle
                )
            )
            {
                Flags = RenderDescriptionFlags.None,
                ZOrder = PatternRenderingZOrders.DisplayLine
            };

            return element;
        }

        /// <summary>
        /// A point ellipse shown on a guide arc where the apex can snap.
        /// </summary>
        private RenderDescription BuildArcGuideSnapPoint(Point2d point)
        {
            var element = GeometryPointBuilder.BuildGeometryPointSelectionEllipse(Editor, point,
                Brushes.Common[PatternBrush.GeometryPoint], Brushes.Common[PatternBrush.Transparent]);

            element.Flags = RenderDescriptionFlags.None;
            element.ZOrder = PatternRenderingZOrders.PointSelection;

            return element;
        }

        /// <summary>
        /// A short radial tick of ArcGuideCapSize screen units, pointing outward from the arc end,
        /// so the guide's ends are easy to see.
        /// </summary>
        private RenderDescription BuildArcGuideLineCap(Point2d point, double angle)
        {
            var a = new Line2d
            (
                point,
                point + new Point2d(ArcGuideCapSize / Canvas.Viewer.ScaleFactor, 0).Rotate(angle)
            );

            return new RenderDescription(
                new GeometryElement(LineBuilder.Make(a), Brushes.Common[PatternBrush.DisplayLine], strokeWidthOptions: GeometryStrokeWidthOptions.UseStrokeWidthFromView)
            )
            {
                Flags = RenderDescriptionFlags.None,
                ZOrder = PatternRenderingZOrders.DisplayLine
            };
        }

        /// <summary>
        /// Arc on the circle whose diameter is the base: centred at its midpoint with radius half
        /// the base length, starting along the base direction plus startAngleDelta, padded at both
        /// ends. For a base from (0, 0) to (10, 0) with no padding it is the upper half of the
        /// circle with centre (5, 0) and radius 5; a delta of π gives the lower half.
        /// </summary>
        private Arc2d GetBaseSideArc(double startAngleDelta = 0, double padding = 0)
        {
            var vec = Points[1] - Points[0];
            var center = Points[0].Center(Points[1]);
            var radius = _baseSideLength / 2;
            var startAngle = startAngleDelta + vec.Angle + padding;
            var sweepAngle = Math.PI - padding * 2;

            return new Arc2d(center, radius, startAngle, sweepAngle, false);
        }

        /// <summary>
        /// Maps an angle onto the t range of a half-circle arc: π/6 gives 1/3, π/4 gives 1/2, π/3
        /// gives 2/3.
        /// </summary>
        private static double GetTAtAngle(double angle)
        {
            return angle / Math.PI * 2;
        }

        /// <summary>
        /// Snapping is turned off first so it does not override the apex on the guides. Guides are
        /// built on both sides of the base: two padded dotted arcs, four end caps and three snap
        /// dots per unpadded arc, twelve descriptions in all.
        /// </summary>
        private void EnableRightAngleMode()
        {
            if (SnapController.Mode != null)
            {
                DisableSnapping();
            }

            var arc1 = GetBaseSideArc(0, RightAngleArcPadding);
            var arc2 = GetBaseSideArc(Math.PI, RightAngleArcPadding);

            _arcGuideRenderDescriptions.AddRange(new[]
            {
                BuildArcGuide(arc1),
                BuildArcGuide(arc2),
                BuildArcGuideLineCap(arc1.Start, arc1.StartAngle),
                BuildArcGuideLineCap(arc1.End, arc1.EndAngle),
                BuildArcGuideLineCap(arc2.Start, arc2.StartAngle),
                BuildArcGuideLineCap(arc2.End, arc2.EndAngle)
            });

            // The snap dots use the unpadded arcs, so their t values match the ones
            // GetPointForRightAngle uses.
            arc1 = GetBaseSideArc();
            arc2 = GetBaseSideArc(Math.PI);

            foreach (var rightAngleSnappingAngle in RightAngleSnappingAngles)
            {
                _arcGuideRenderDescriptions.Add(BuildArcGuideSnapPoint(arc1.AtT(GetTAtAngle(rightAngleSnappingAngle))));
                _arcGuideRenderDescriptions.Add(BuildArcGuideSnapPoint(arc2.AtT(GetTAtAngle(rightAngleSnappingAngle))));
            }

            Canvas.AddRenderDescriptions(_arcGuideRenderDescriptions);
            // The state is set after the guides are built, so the next update snaps the apex to
            // them.
            CurrentState = new RightTriangleDrag();

            UpdateCreation();
        }

        /// <summary>
        /// Removes all guides in one call and empties the list so they are not removed twice.
        /// </summary>
        private void RemoveArcGuideRenderDescriptions()
        {
            if (!_arcGuideRenderDescriptions.Any())
            {
                return;
            }

            Canvas.RemoveRenderDescriptions(_arcGuideRenderDescriptions);
            _arcGuideRenderDescriptions.Clear();
        }

        private void DisableRightAngleMode()
        {
            if (!(CurrentState is RightTriangleDrag))
            {
                return;
            }

            RemoveArcGuideRenderDescriptions();
            Idle();
            UpdateCreation();
        }

        /// <summary>
        /// Any change of modifier keys first leaves the current mode, then enters the mode that
        /// matches the exact new key combination, so releasing a key returns to a free drag.
        /// </summary>
        protected override void Editor_CurrentModifierFlagsChanged(object sender, EventArgs e)
        {
            base.Editor_CurrentModifierFlagsChanged(sender, e);

            switch (CurrentState)
            {
                case IsoscelesTriangleDrag _:
                    DisableIsoscelesMode();

                    break;
                case RightTriangleDrag _:
                    DisableRightAngleMode();

                    break;
            }

            switch (CurrentModifierFlags)
            {
                case ModifierFlags.Alt:
                    EnableIsoscelesMode();

                    break;
                case ModifierFlags.Ctrl | ModifierFlags.Alt:
                    // Right-angle mode needs a base for its guides, and EnableRightAngleMode does
                    // not check this itself.
                    if (Points.Count > 1)
                    {
                        EnableRightAngleMode();
                    }

                    break;
            }
        }

        /// <summary>
        /// When focus returns with the pointer over the view, the apex jumps to the pointer so the
        /// preview matches it.
        /// </summary>
        protected override void View_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            base.View_GotKeyboardFocus(sender, e);

            if (View.IsMouseOver)
            {
                LastPoint = LastMutationCanvasPoint;
            }

            if (IsCreating)
            {
                UpdateVisual(LastPoint);
            }
        }

        /// <summary>
        /// Clears the right-angle guides when the view loses keyboard focus.
        /// </summary>
        protected override void View_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            base.View_LostKeyboardFocus(sender, e);

            RemoveArcGuideRenderDescriptions();
        }

        /// <summary>
        /// Every mark is sized in screen units, so zooming or panning rebuilds them at the new
        /// scale.
        /// </summary>
        protected override void Viewer_ViewChanged(object sender, EventArgs e)
        {
            base.Viewer_ViewChanged(sender, e);

            UpdateEqualAngleMark();
            UpdateEqualLengthMark();
            UpdateRightAngleMark();
        }

        /// <summary>
        /// Accept is possible only during creation when the apex is more than 0.0195 from the start
        /// point.
        /// </summary>
        protected override bool CanAccept()
        {
            if (IsCreating && Points.Count >= 1)
            {
                return !Points[0].IsWithinCircle(LastPoint, 0.0195);
            }

            return false;
        }

        /// <summary>
        /// Adds the current apex as a point and finishes; with only a start point this commits a
        /// line to LastPoint.
        /// </summary>
        protected override void Accept(ProfileData data = null)
        {
            if (!CanAccept())
            {
                return;
            }

            Points.Add(LastPoint);

            ExitCreation(Point2d.Zero);

            base.Accept(data);
        }

        /// <summary>
        /// Moves the apex to the other intersection, across the base, keeping both distances; if no
        /// apex can be solved, the side still flips and the apex stays.
        /// </summary>
        private void Flip()
        {
            if (!CanFlip())
            {
                return;
            }

            _isOtherIntersection = !_isOtherIntersection;

            var point = GetLastPointFromBaseSide();
            if (point == null)
            {
                return;
            }

            LastPoint = point.Value;

            RebuildVisualPreview();
        }

        private bool CanFlip()
        {
            return IsCreating && Points.Count > 1;
        }

        /// <summary>
        /// Created on first access; it can run only during creation once the base exists.
        /// </summary>
        public RelayCommand FlipCommand => _flipCommand ?? (_flipCommand = new RelayCommand(Flip, CanFlip));

        /// <summary>
        /// With a base in place, focus goes to the base length field; with only a start point it
        /// goes to the end distance; before creation it goes to the start X field.
        /// </summary>
        public override void Focus()
        {
            if (IsCreating)
            {
                Focus(Points.Count > 1 ? TriangleCreationToolFocusProperty.BaseSideLength : TriangleCreationToolFocusProperty.DistanceFromEnd);

                return;
            }

            Focus(TriangleCreationToolFocusProperty.StartX);
        }

        /// <summary>
        /// Coordinate modes map to no field in this tool.
        /// </summary>
        protected override Enum GetPropertyToFocus(CoordinateMode coordinateMode)
        {
            return null;
        }

        protected override (Enum, Enum) GetPropertiesFromCoordinateMode(CoordinateMode coordinateMode)
        {
            return (null, null);
        }

        /// <summary>
        ///     Gets the help text.
        /// </summary>
        /// <returns>An <see cref="IEnumerable{T}"/> that contains help texts.</returns>
        protected override IEnumerable<object> GetHelpTextItems()
        {
            yield return new HelpTextItem("LMB", Resources.PolyCreationToolHelpTextForLmb);
            yield return new HelpTextItem("RMB", Resources.PolyCreationToolHelpTextForRmb);
            yield return new HelpTextItem("Ctrl", Resources.TriangleCreationToolHelpTextCtrl, ModifierFlags.Ctrl);
            yield return new HelpTextItem("Ctrl + Alt", Resources.TriangleCreationToolHelpTextCtrlAlt, ModifierFlags.Ctrl | ModifierFlags.Alt);
            yield return new HelpTextItem("Alt", Resources.TriangleCreationToolHelpTextAlt, ModifierFlags.Alt);
            yield return new HelpTextItem("Shift", Resources.PolyCreationToolHelpTextForShift, ModifierFlags.Shift);
            yield return new HelpTextItem("Tab", Resources.FocusPropertiesHelpText);
            yield return new HelpTextItem("Esc", Resources.CancelElementCreationHelpText);
        }
    }
}
