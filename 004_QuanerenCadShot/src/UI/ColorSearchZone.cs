using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Quaneren.CadShot.UI
{
    /// <summary>
    /// A square the user drags over the photo to show where a colour (table or pattern) is
    /// sampled. When the view is zoomed, VisualSource is the photo and the square shows the
    /// part of it that lies under it.
    /// </summary>
    public class ColorSearchZone : UserControl
    {
        /// <summary>The side of the square, in the units of the canvas it sits on.</summary>
        public const double Side = 48;

        private readonly Rectangle _frame = new Rectangle { Stroke = Brushes.Lime, StrokeThickness = 2, Fill = Brushes.Transparent };
        private Visual _source;
        private Point? _dragStart;

        public ColorSearchZone()
        {
            Width = Side;
            Height = Side;
            Content = _frame;
            Cursor = Cursors.SizeAll;
        }

        /// <summary>The visual shown inside the square; null shows nothing.</summary>
        public Visual VisualSource
        {
            get { return _source; }
            set
            {
                _source = value;
                UpdateFill();
            }
        }

        /// <summary>The square's area in the coordinates of relativeTo.</summary>
        public Rect GetSearchRect(Visual relativeTo)
        {
            return TransformToVisual(relativeTo).TransformBounds(new Rect(0, 0, ActualWidth, ActualHeight));
        }

        /// <summary>The square's centre in the coordinates of relativeTo.</summary>
        public Point GetSearchCenter(Visual relativeTo)
        {
            return TransformToVisual(relativeTo).Transform(new Point(ActualWidth / 2, ActualHeight / 2));
        }

        private void UpdateFill()
        {
            UIElement source = _source as UIElement;
            if (source == null || !IsLoaded)
            {
                _frame.Fill = Brushes.Transparent;
                return;
            }
            Rect area = GetSearchRect(source);
            _frame.Fill = new VisualBrush(source) { ViewboxUnits = BrushMappingMode.Absolute, Viewbox = area, Stretch = Stretch.Fill };
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            _dragStart = e.GetPosition(Parent as IInputElement);
            CaptureMouse();
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_dragStart == null)
                return;
            Point now = e.GetPosition(Parent as IInputElement);
            Canvas.SetLeft(this, Canvas.GetLeft(this) + now.X - _dragStart.Value.X);
            Canvas.SetTop(this, Canvas.GetTop(this) + now.Y - _dragStart.Value.Y);
            _dragStart = now;
            UpdateFill();
            e.Handled = true;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            _dragStart = null;
            ReleaseMouseCapture();
        }
    }
}
