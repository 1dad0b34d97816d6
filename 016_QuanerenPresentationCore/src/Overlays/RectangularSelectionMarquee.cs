using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Quaneren.Presentation.Core.Themes;

namespace Quaneren.Presentation.Core.Overlays
{
    /// <summary>
    ///     Represents a standard rectangular selection marquee that is used to
    ///     select a marquee from a diagram or view by the end user.
    /// </summary>
    public sealed class RectangularSelectionMarquee : ISelectionMarquee
    {
        /// <summary>
        /// A single geometry instance is reused for every drag. Only its Rect changes, and the Path
        /// keeps pointing at it.
        /// </summary>
        private readonly RectangleGeometry _geometry = new RectangleGeometry();
        private readonly Storyboard _storyboard = new Storyboard();
        private readonly FrameworkElement _host;

        /// <summary>
        ///     Creates a new <see cref="RectangularSelectionMarquee" /> object with
        ///     the specified <paramref name="host" />.
        /// </summary>
        /// <param name="host">
        ///     An instance of type <see cref="System.Windows.FrameworkElement" />
        ///     used to access theme resources.
        /// </param>
        public RectangularSelectionMarquee(FrameworkElement host)
        {
            // The host is required because every brush lookup goes through its resource tree.
            _host = host ?? throw new ArgumentNullException(nameof(host));
            // The path is not hit-test visible, so mouse input passes through the marquee to the
            // view under it. Unlike the elliptical marquee, it does not start collapsed, so
            // IsVisible is true until Hide is called.
            Path = new Path
                    {
                        Data = _geometry,
                        Fill = GetFillBrush(),
                        Stroke = GetStrokeBrush(),
                        StrokeThickness = 1,
                        StrokeDashArray = new DoubleCollection(new[]
                                                               {
                                                                   3.0,
                                                                   3.0
                                                               }),
                        StrokeDashCap = PenLineCap.Square,
                        SnapsToDevicePixels = true,
                        UseLayoutRounding = true,
                        IsHitTestVisible = false
                    };

            // Create the DoubleAnimation to animate the dash array.
            DoubleAnimation dashArrayAnimation = new DoubleAnimation
                                                 {
                                                     From = 0.0,
                                                     To = GetDashArrayTotal(Path),
                                                     Duration = new Duration(TimeSpan.Parse("0:0:1")),
                                                     RepeatBehavior = RepeatBehavior.Forever
                                                 };

            // Append the animation to the storyboard and set the target
            // property with its target.
            _storyboard.Children.Add(dashArrayAnimation);
            // The storyboard targets the Path object directly. The animation moves
            // StrokeDashOffset from 0 to the dash total (3 + 3 = 6) each second.
            Storyboard.SetTarget(dashArrayAnimation, Path);
            Storyboard.SetTargetProperty(dashArrayAnimation, new PropertyPath(Shape.StrokeDashOffsetProperty));

            // Limit animations to 20 frames per second.  Works nicely.
            Timeline.SetDesiredFrameRate(_storyboard, 20);

            // We don't need to change our animation while running.
            if (dashArrayAnimation.CanFreeze)
            {
                dashArrayAnimation.Freeze();
            }

            if (_storyboard.CanFreeze)
            {
                // Freezing the storyboard is done only after its children and target settings are
                // added. A frozen storyboard cannot take any further changes.
                _storyboard.Freeze();
            }

            // Run the storyboard to get things going.
            _storyboard.Begin();
            // Begin followed by Pause creates the clock in a stopped state. Show and Hide then
            // only Resume and Pause it.
            _storyboard.Pause();
        }

        /// <summary>
        ///     Gets the <see cref="System.Windows.Shapes.Path" /> object used to
        ///     draw this selection marquee.
        /// </summary>
        public Path Path { get; }

        /// <summary>
        ///     Gets the Boolean value indicating if this selection marquee is Visible.
        /// </summary>
        public bool IsVisible => Path.Visibility == Visibility.Visible;

        /// <summary>
        ///     Occurs when this selection marquee is resized while visible.
        /// </summary>
        public event EventHandler<MarqueeResizeEventArgs> Resizing;

        /// <summary>
        /// A theme brush found on the host is used exactly as it is. Only the fallback brush is
        /// created here, and it is frozen so it cannot be changed later.
        /// </summary>
        private Brush GetBrushFromResource(ResourceKey resourceKey, Color defaultColor)
        {
            if (_host.TryFindResource(resourceKey) is Brush result)
            {
                return result;
            }

            result = new SolidColorBrush(defaultColor);

            if (result.CanFreeze)
            {
                result.Freeze();
            }

            return result;
        }

        /// <summary>
        /// The fallback fill is white with alpha 0x14, which makes it mostly transparent.
        /// </summary>
        private Brush GetFillBrush() =>
            GetBrushFromResource(AssetResourceKeys.SelectionMarqueeFill, Color.FromArgb(0x14, 0xFF, 0xFF, 0xFF));

        private Brush GetStrokeBrush() =>
            GetBrushFromResource(AssetResourceKeys.SelectionMarqueeStroke, Color.FromArgb(0xFF, 0xA9, 0xA9, 0xA9));

        /// <summary>
        /// The sum of the dashes is one full dash period, so the animated offset loops without a
        /// jump. An empty array would give 0 and no motion, so it throws instead.
        /// </summary>
        private static double GetDashArrayTotal(Shape shape)
        {
            if (shape.StrokeDashArray.Count == 0)
            {
                throw new InvalidOperationException("Dash array is empty");
            }

            return shape.StrokeDashArray.Sum();
        }

        /// <summary>
        /// Normalizes two corners dragged in any direction. For example, (10,20) and (4,30) give
        /// (4,20) with size 6×10.
        /// </summary>
        private static Rect MakeRect(Point point1, Point point2)
        {
            return new Rect(new Point(point2.X < point1.X ? point2.X : point1.X, point2.Y < point1.Y ? point2.Y : point1.Y), new Size(Math.Abs(point2.X - point1.X), Math.Abs(point2.Y - point1.Y)));
        }

        /// <summary>
        ///     Makes the <see cref="System.Windows.Shapes.Path" /> object used to
        ///     draw this selection marquee visible.
        /// </summary>
        /// <param name="location">
        ///     A <see cref="System.Windows.Point" /> representing the location where
        ///     the user has pressed the mouse button.
        /// </param>
        public void Show(Point location)
        {
            // The marquee starts as a zero-size rect at the press point, so a stale rect from the
            // previous drag is never shown.
            _geometry.Rect = new Rect(location, new Size(0, 0));
            _storyboard.Resume();
            Path.Visibility = Visibility.Visible;
        }

        /// <summary>
        ///     Hides the <see cref="System.Windows.Shapes.Path" /> object used to
        ///     draw this selection marquee.
        /// </summary>
        public void Hide()
        {
            // The clock is paused before the path is collapsed, so the animation does not run
            // while nothing is drawn.
            _storyboard.Pause();
            Path.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        ///     Resizes the size of this selection marquee.
        /// </summary>
        /// <param name="initialLocation">
        ///     A <see cref="System.Windows.Point" /> representing the location used
        ///     to draw this selection marquee.
        /// </param>
        /// <param name="location">
        ///     A <see cref="System.Windows.Point" /> representing the new location
        ///     used to draw this selection marquee.
        /// </param>
        /// <returns>
        ///     A <see cref="System.Windows.Rect" /> representing the new size of this
        ///     selection marquee, or <see cref="System.Windows.Rect.Empty" /> if this
        ///     selection marquee instance isn't visible.
        /// </returns>
        public Rect Resize(Point initialLocation, Point location)
        {
            if (Path.Visibility != Visibility.Visible)
            {
                return Rect.Empty;
            }

            Rect bounds = MakeRect(initialLocation, location);
            // The geometry and the event use the same normalized bounds, so listeners see exactly
            // the rect that is drawn.
            _geometry.Rect = bounds;
            Resizing?.Invoke(this, new MarqueeResizeEventArgs(bounds));
            return bounds;
        }

        /// <summary>
        ///     Selects this selection marquee and performs the selection logic that
        ///     is required based on its instance.
        /// </summary>
        /// <param name="initialLocation">
        ///     A <see cref="System.Windows.Point" /> representing the location used
        ///     to draw this selection marquee.
        /// </param>
        /// <param name="location">
        ///     A <see cref="System.Windows.Point" /> representing the new location
        ///     used to draw this selection marquee.
        /// </param>
        /// <returns>
        ///     A <see cref="System.Windows.Rect" /> representing the bounds of the
        ///     selection made with this selection marquee instance.
        /// </returns>
        public Rect Select(Point initialLocation, Point location)
        {
            if (Path.Visibility != Visibility.Visible)
            {
                return Rect.Empty;
            }

            return MakeRect(initialLocation, location);
        }

        /// <summary>
        ///     Selects this selection marquee, performs the selection logic that is
        ///     required based on its instance and then hides it.
        /// </summary>
        /// <param name="initialLocation">
        ///     A <see cref="System.Windows.Point" /> representing the location used
        ///     to draw this selection marquee.
        /// </param>
        /// <param name="location">
        ///     A <see cref="System.Windows.Point" /> representing the new location
        ///     used to draw this selection marquee.
        /// </param>
        /// <returns>
        ///     A <see cref="System.Windows.Rect" /> representing the size of the
        ///     selection made with this selection marquee instance.
        /// </returns>
        public Rect SelectAndHide(Point initialLocation, Point location)
        {
            if (Path.Visibility != Visibility.Visible)
            {
                return Rect.Empty;
            }

            // Hide runs only after the visibility check. Calling this method when the marquee is
            // already hidden returns Rect.Empty.
            Hide();
            return MakeRect(initialLocation, location);
        }

        /// <summary>
        ///     Updates the <see cref="Brush" /> objects used to fill and stroke
        ///     this selection marquee with.
        /// </summary>
        /// <remarks>
        ///     Call this method if you change, or have changed the theme styles for
        ///     the selection marquee interior and/or exterior after the instance's
        ///     creation.
        /// </remarks>
        public void UpdateBrushes()
        {
            // The brushes are looked up again on the host, so a theme change is picked up.
            // Fallback brushes are created again if the lookup fails.
            Path.Fill = GetFillBrush();
            Path.Stroke = GetStrokeBrush();
        }
    }
}
