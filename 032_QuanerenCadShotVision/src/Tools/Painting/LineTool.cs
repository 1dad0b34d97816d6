/*
 * Straight-line painting tool driven by two clicks. The first press creates a WPF line and two end
 * caps, and its release fixes the start point. After that, plain mouse moves drag the line's end.
 * The next press and release sets the end and accepts. _fromMouseDown pairs each release with a
 * press this tool handled, _hasStart records which click comes next, and a rejected release point
 * resets back to the first click.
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
    public sealed class LineTool : PaintTool
    {
        private Point _end;
        private Point _start;
        private bool _hasStart;
        private Line _line;
        private Shape _startCap;
        private Shape _mouseBrush;
        private bool _fromMouseDown;

        public LineTool(ICadShotEditor editor, Branch branch)
            : base(editor, branch)
        {
            SetStatusText(Resources.LineToolInitialStatus);
        }

        /// <summary>
        /// Yields start then end; until set, each is the default point (0,0).
        /// </summary>
        public override IEnumerable<Point2d> Points => new[] { _start, _end }.Select(p => p.ToPoint());

        public override IEnumerable<Point2d> CanvasPoints => new[] { _start, _end }.Select(p => GetCanvasPoint(p.ToVector2()));

        protected override void HandleMouseUp(ProfileData data)
        {
            // A release counts only if HandleMouseDown ran for the matching press.
            if (!_fromMouseDown)
            {
                return;
            }

            _fromMouseDown = false;

            var point = Editor.InputEventManager.ReleasePoint;

            if (ValidatePoint(point))
            {
                if (_hasStart)
                {
                    _end = point;

                    // Example: press and release at (30,40) sets the start, moves to (100,40)
                    // stretch the line, and a press and release at (100,40) sets the end and
                    // accepts.
                    Accept();
                }
                else
                {
                    _start = point;
                    _hasStart = true;

                    SetStatusText(Resources.LineToolNextStatus);
                }

                return;
            }

            // A release at a point ValidatePoint rejects discards both clicks, not just the
            // current one.
            Reset();
        }

        protected override bool HandleMouseDown(ProfileData data)
        {
            if (!base.HandleMouseDown(data))
            {
                return false;
            }

            // On the second press, the line and caps already exist. Only the release flag is set,
            // and nothing new is drawn.
            if (_hasStart)
            {
                _fromMouseDown = true;

                return false;
            }

            _fromMouseDown = true;

            _line = new Line
            {
                X1 = MouseDownPoint.X,
                Y1 = MouseDownPoint.Y,
                X2 = MouseDownPoint.X,
                Y2 = MouseDownPoint.Y,
                Fill = Brushes.Transparent,
                Stroke = new SolidColorBrush(Settings.Settings.Default.SelectedPaintColor),
                StrokeLineJoin = BrushType == BrushType.Circle ? PenLineJoin.Round : PenLineJoin.Miter,
                StrokeThickness = StrokeWidth
            };

            _startCap = CreatePathEnd(MouseDownPoint);
            _mouseBrush = CreatePathEnd(MouseDownPoint);

            Editor.PaintSurface.Children.Add(_startCap);
            Editor.PaintSurface.Children.Add(_mouseBrush);
            Editor.PaintSurface.Children.Add(_line);

            return true;
        }

        /// <summary>
        /// Once the start is fixed, moves with no button held go to HandleMouseDownMove, so the end
        /// follows the cursor.
        /// </summary>
        protected override void HandleMouseMove(ProfileData data)
        {
            if (!_hasStart)
            {
                base.HandleMouseMove(data);

                return;
            }

            HandleMouseDownMove(data);
        }

        protected override bool HandleMouseDownMove(ProfileData data)
        {
            if (!base.HandleMouseDownMove(data))
            {
                return false;
            }

            // Before the first release, both ends and both caps sit on the tracked point. The
            // pending start therefore follows a drag until the release fixes it.
            if (!_hasStart)
            {
                // Null while no press has created the shapes yet.
                if (_startCap == null)
                {
                    return false;
                }

                _startCap.RenderTransform = GetCenteredPositionTransform(TrackedPoint);

                _line.X1 = TrackedPoint.X;
                _line.Y1 = TrackedPoint.Y;
            }

            _line.X2 = TrackedPoint.X;
            _line.Y2 = TrackedPoint.Y;

            _mouseBrush.RenderTransform = GetCenteredPositionTransform(TrackedPoint);

            return true;
        }

        /// <summary>
        /// _start and _end keep their last values; only _hasStart goes back, so the next press
        /// begins a new line.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            SetStatusText(Resources.LineToolInitialStatus);

            Editor.PaintSurface.Children.Remove(_mouseBrush);
            Editor.PaintSurface.Children.Remove(_startCap);
            Editor.PaintSurface.Children.Remove(_line);

            _hasStart = false;
        }
    }
}
