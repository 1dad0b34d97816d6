/*
 * Draws an elliptical rubber-band selection as a dashed Path whose dashes march because a
 * storyboard animates StrokeDashOffset. Show places a tiny ellipse at the press point and resumes
 * the animation. Resize fits the ellipse inside the box spanned by the press point and the current
 * point, raises Resizing and returns that box. Select and SelectAndHide return the same box, and
 * SelectAndHide also hides the path. Resize, Select and SelectAndHide all return Rect.Empty until
 * Show has made the path visible. The Path property lets a host add the shape to its visual tree.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Quaneren.Presentation.Core.Overlays
{
    internal sealed class EllipticalSelectionMarquee : ISelectionMarquee
    {
        private readonly Path _path;
        private readonly EllipseGeometry _geometry = new EllipseGeometry();
        private readonly Storyboard _storyboard = new Storyboard();

        public EllipticalSelectionMarquee()
        {
            // Black at alpha 0x08 gives a faint tint. The brush never changes, so it is frozen.
            SolidColorBrush fillBrush = new SolidColorBrush(Color.FromArgb(0x08, 0x00, 0x00, 0x00));
            if (fillBrush.CanFreeze)
            {
                fillBrush.Freeze();
            }

            _path = new Path
                    {
                        Data = _geometry,
                        Fill = fillBrush,
                        Stroke = Brushes.DarkGray,
                        StrokeThickness = 1,
                        StrokeDashArray = new DoubleCollection(new[]
                                                               {
                                                                   12.0,
                                                                   3.0
                                                               }),
                        StrokeDashCap = PenLineCap.Square,
                        SnapsToDevicePixels = true,
                        UseLayoutRounding = true,
                        Visibility = Visibility.Collapsed
                    };

            // Create the DoubleAnimation to animate the dash array.
            DoubleAnimation dashArrayAnimation = new DoubleAnimation
                                                 {
                                                     From = 0.0,
                                                     To = GetDashArrayTotal(_path),
                                                     Duration = new Duration(TimeSpan.Parse("0:0:1")),
                                                     RepeatBehavior = RepeatBehavior.Forever
                                                 };

            // Append the animation to the storyboard and set the target
            // property with its target.
            _storyboard.Children.Add(dashArrayAnimation);
            // Animating the offset from 0 to the dash total 15 (12 + 3) moves the pattern one full
            // period per second, so each Forever repeat starts where the last one visibly ended.
            Storyboard.SetTarget(dashArrayAnimation, _path);
            Storyboard.SetTargetProperty(dashArrayAnimation, new PropertyPath(Shape.StrokeDashOffsetProperty));

            // Limit animations to 20 frames per second.  Works nicely.
            Timeline.SetDesiredFrameRate(_storyboard, 20);

            // We don't need to change our animation while running.
            if (dashArrayAnimation.CanFreeze)
            {
                // The animation and storyboard are frozen before Begin, because nothing changes
                // them after construction.
                dashArrayAnimation.Freeze();
            }

            if (_storyboard.CanFreeze)
            {
                _storyboard.Freeze();
            }

            // Run the storyboard to get things going.
            _storyboard.Begin();
            // Begin followed by Pause leaves the clock created but halted, so Show and Hide only
            // need Resume and Pause.
            _storyboard.Pause();
        }

        private static double GetDashArrayTotal(Shape shape)
        {
            // Summing an empty array would give 0, which would make an animation that never moves.
            // The throw makes that setup fail at construction instead.
            if (shape.StrokeDashArray.Count == 0)
            {
                throw new InvalidOperationException("Dash array is empty");
            }

            return shape.StrokeDashArray.Sum();
        }

        private static Rect MakeRect(Point point1, Point point2)
        {
            // Builds the box from two corners given in any order. For example, (10,40) and (4,20)
            // give origin (4,20) and size 6x20.
            return new Rect(new Point(point2.X < point1.X ? point2.X : point1.X, point2.Y < point1.Y ? point2.Y : point1.Y), new Size(Math.Abs(point2.X - point1.X), Math.Abs(point2.Y - point1.Y)));
        }

        public bool IsVisible => _path.Visibility == Visibility.Visible;

        public event EventHandler<MarqueeResizeEventArgs> Resizing;

        public void Show(Point location)
        {
            _geometry.Center = location;
            // A radius of 1 draws a dot at the press point until the first Resize.
            _geometry.RadiusX = 1;
            _geometry.RadiusY = 1;
            _path.Visibility = Visibility.Visible;
            _storyboard.Resume();
        }

        public void Hide()
        {
            _path.Visibility = Visibility.Collapsed;
            _storyboard.Pause();
        }

        public Rect Resize(Point initialLocation, Point location)
        {
            if (_path.Visibility != Visibility.Visible)
            {
                return Rect.Empty;
            }

            // The center is the midpoint of the two points. The radii are half the signed deltas,
            // so dragging left or up makes them negative. For example, press (0,0) and move to
            // (20,10) gives center (10,5) with radii 10 and 5.
            _geometry.Center = new Point((location.X + initialLocation.X) / 2, (location.Y + initialLocation.Y) / 2);
            _geometry.RadiusX = (location.X - initialLocation.X) / 2;
            _geometry.RadiusY = (location.Y - initialLocation.Y) / 2;

            Rect result = MakeRect(initialLocation, location);
            // Listeners receive the normalized bounding box, not the ellipse.
            Resizing?.Invoke(this, new MarqueeResizeEventArgs(result));
            return result;
        }

        public Rect Select(Point initialLocation, Point location)
        {
            if (_path.Visibility != Visibility.Visible)
            {
                return Rect.Empty;
            }

            return MakeRect(initialLocation, location);
        }

        public Rect SelectAndHide(Point initialLocation, Point location)
        {
            if (_path.Visibility != Visibility.Visible)
            {
                return Rect.Empty;
            }


            // Hide collapses the path and pauses the animation before the box is returned.
            Hide();
            return MakeRect(initialLocation, location);
        }

        /// <summary>
        /// Does nothing, because both brushes are fixed at construction.
        /// </summary>
        public void UpdateBrushes()
        {
        }

        public Path Path => _path;
    }
}
