/*
 * Freehand painting tool. A press starts a stroke, and each move with the button held appends the
 * tracked point to a list and a line segment to a WPF path on the editor's paint surface. A start
 * cap stays at the press point while a second cap follows the cursor. Leaving the view mid-stroke
 * calls Reset, which removes the shapes and forgets the points.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Quaneren.CadShotVision.Presentation;
using Quaneren.CadShotVision.Settings;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.CadShotVision.Properties;

namespace Quaneren.CadShotVision.Tools.Painting
{
    public sealed class FreehandTool : PaintTool
    {
        private Path _path;
        private PathGeometry _geometry;
        private Shape _startCap;
        private Shape _mouseBrush;

        /// <summary>
        /// Stroke points in arrival order. The first is the press point, and HandleMouseDownMove
        /// reads the last one to begin each new segment.
        /// </summary>
        private readonly List<Point> _points = new List<Point>();

        public FreehandTool(ICadShotEditor editor, Branch branch)
            : base(editor, branch)
        {
            SetStatusText(Resources.FreehandToolStatus);
        }

        /// <summary>
        /// Select is deferred, so each enumeration maps the current points through the canvas
        /// viewer again.
        /// </summary>
        public override IEnumerable<Point2d> CanvasPoints => _points.Select(p => GetCanvasPoint(p.ToVector2()));

        public override IEnumerable<Point2d> Points => _points.Select(p => p.ToPoint());

        protected override bool HandleMouseDown(ProfileData data)
        {
            if (!base.HandleMouseDown(data))
            {
                return false;
            }

            // Clearing first drops points from any earlier stroke, so each stroke starts from
            // exactly the press point.
            _points.Clear();
            _points.Add(MouseDownPoint);

            // A single open figure (the final false leaves it unclosed) starts at the press point;
            // segments from later moves are appended to this figure.
            _geometry = new PathGeometry
            {
                Figures = new PathFigureCollection
                {
                    new PathFigure(MouseDownPoint, new List<PathSegment>
                    {
                        new PolyLineSegment(new []
                        {
                            MouseDownPoint
                        }, true)
                    }, false)
                }
            };

            // Shapes from an earlier stroke that was never reset are taken off the surface before
            // the fields are replaced.
            if (_path != null)
            {
                Editor.PaintSurface.Children.Remove(_path);
            }

            if (_startCap != null)
            {
                Editor.PaintSurface.Children.Remove(_startCap);
            }

            if (_mouseBrush != null)
            {
                Editor.PaintSurface.Children.Remove(_mouseBrush);
            }

            // A circle brush gets round joins between segments and any other brush gets mitred
            // ones. The colour is read from the default settings when the stroke starts.
            _path = new Path
            {
                Fill = Brushes.Transparent,
                Stroke = new SolidColorBrush(Settings.Settings.Default.SelectedPaintColor),
                StrokeLineJoin = BrushType == BrushType.Circle ? PenLineJoin.Round : PenLineJoin.Miter,
                StrokeThickness = StrokeWidth,
                Data = _geometry
            };
            _startCap = CreatePathEnd(MouseDownPoint);
            _mouseBrush = CreatePathEnd(MouseDownPoint);

            Editor.PaintSurface.Children.Add(_startCap);
            Editor.PaintSurface.Children.Add(_mouseBrush);
            Editor.PaintSurface.Children.Add(_path);

            return true;
        }

        protected override bool HandleMouseDownMove(ProfileData data)
        {
            if (!base.HandleMouseDownMove(data))
            {
                return false;
            }

            // Moving outside the view aborts the whole stroke instead of clipping it, and the move
            // is reported as not handled.
            if (Editor.IsOutsideView(TrackedPoint))
            {
                Reset();
                return false;
            }

            var lastPoint = _points[_points.Count - 1];

            _points.Add(TrackedPoint);

            // Each move adds its own two-point segment. For example, points (0,0), (5,2), (9,4)
            // give segments (0,0)-(5,2) and (5,2)-(9,4).
            _geometry.Figures[0].Segments.Add(new PolyLineSegment(new[]
            {
                lastPoint,
                TrackedPoint
            }, true));

            _mouseBrush.RenderTransform = GetCenteredPositionTransform(TrackedPoint);

            return true;
        }

        protected override bool ValidatePointOnMouseDownMove()
        {
            // Also requires at least one recorded point, which the last-point lookup in
            // HandleMouseDownMove depends on.
            return base.ValidatePointOnMouseDownMove() && _points.Any();
        }

        public override void Reset()
        {
            base.Reset();

            Editor.PaintSurface.Children.Remove(_mouseBrush);
            Editor.PaintSurface.Children.Remove(_startCap);
            Editor.PaintSurface.Children.Remove(_path);

            _points.Clear();

            _path = null;
            _mouseBrush = null;
            _startCap = null;
        }
    }
}
