/*
 * Draws the on-screen brush outline used while painting. It builds two concentric outlines of the
 * brush type: one in the paint-cursor brush from the canvas resources and one in black, 2 units
 * wider, each stored with its own width. Setting Center translates each shape so its middle lands
 * on the point, and Visibility shows or hides both together. The owner adds the shapes to a WPF
 * canvas and removes them from that same canvas before replacing the cursor.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Quaneren.Presentation.Core.Rendering;
using Brushes = System.Windows.Media.Brushes;
using Panel = System.Windows.Controls.Panel;

namespace Plugin.HideShot.Editor.Tools.Painting
{
    internal class PaintCursor
    {
        public PaintCursor(Canvas canvas, Point point, Quaneren.Core.Imaging.BrushType brushType, double strokeWidth, bool isVisible)
        {
            var brushes = HideBrushes.GetCommonBrushesFromResources(canvas);

            // E.g. a stroke width of 10 gives a 10-unit colored outline and a 12-unit black one,
            // both centered on the same point.
            _visuals.Add(CreateShape(point, brushes[HideBrush.PaintCursor], brushType, strokeWidth, isVisible));
            _visuals.Add(CreateShape(point, new SolidColorBrush(Colors.Black), brushType, strokeWidth + 2, isVisible));
        }
    
        public Point Center
        {
            set
            {
                // Each shape uses its own stored width, so the wider black outline is shifted one
                // unit further and the two stay concentric.
                foreach (var t in _visuals)
                    t.Item1.RenderTransform = GetCenteredPositionTransform(value, t.Item2);
            }
        }

        public Visibility Visibility
        {
            set
            {
                foreach (var t in _visuals)
                    t.Item1.Visibility = value;
            }
        }

        public void AddToCanvas(System.Windows.Controls.Canvas canvas)
        {
            // A null canvas is ignored; the same holds in RemoveFromCanvas.
            if (canvas == null)
                return;

            foreach (var t in _visuals)
                canvas.Children.Add(t.Item1);
        }

        public void RemoveFromCanvas(System.Windows.Controls.Canvas canvas)
        {
            if (canvas == null)
                return;

            foreach (var t in _visuals)
                canvas.Children.Remove(t.Item1);
        }

        private static System.Tuple<Shape, double> CreateShape(Point point, Brush brush, Quaneren.Core.Imaging.BrushType brushType, double strokeWidth, bool isVisible)
        {
            Shape shape;
            // Only Circle and Square are handled; any other brush type throws
            // ArgumentOutOfRangeException.
            switch (brushType)
            {
                case Quaneren.Core.Imaging.BrushType.Circle:
                    shape = new Ellipse
                    {
                        Fill = Brushes.Transparent,
                        Stroke = brush,
                        StrokeThickness = 1,
                        Width = strokeWidth, Height = strokeWidth,
                        RenderTransform = GetCenteredPositionTransform(point, strokeWidth),
                        Visibility = isVisible ? Visibility.Visible : Visibility.Hidden
                    };
                    break;
                case Quaneren.Core.Imaging.BrushType.Square:
                    shape = new Rectangle
                    {
                        Fill = Brushes.Transparent,
                        Stroke = brush,
                        StrokeThickness = 1,
                        Width = strokeWidth, Height = strokeWidth,
                        RenderTransform = GetCenteredPositionTransform(point, strokeWidth),
                        Visibility = isVisible ? Visibility.Visible : Visibility.Hidden
                    };
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }

            // Z-index 1 places the outlines above canvas children left at the default index 0.
            Panel.SetZIndex(shape, 1);
            // The width is returned with the shape so Center can recompute the centering offset
            // later.
            return new System.Tuple<Shape, double>(shape, strokeWidth);
        }

        /// <summary>
        /// Shifts the top-left corner back by half the width; e.g. point (100, 50) with width 10
        /// gives a translation of (95, 45).
        /// </summary>
        private static TranslateTransform GetCenteredPositionTransform(Point point, double strokeWidth)
        {
            return new TranslateTransform(
                point.X - (strokeWidth * 0.5),
                point.Y - (strokeWidth * 0.5));
        }

        readonly List<System.Tuple<System.Windows.Shapes.Shape, double>> _visuals = new List<System.Tuple<System.Windows.Shapes.Shape, double>>();
    }
}
