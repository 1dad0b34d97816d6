/*
 * A WPF ruler control that draws a border, a triangular marker, and tiered tick marks with numeric
 * labels onto its template canvas. Build clears the canvas and redraws everything in a fixed
 * order. It runs when the template is applied, when LengthUnits or Visibility changes, or when a
 * caller invokes it; other property changes appear only after the next Build. Lengths are in a
 * native unit and become view pixels through the optional SizeConversionRequested and
 * PointConversionRequested handlers, which act as identity when none is attached. Scrolling
 * translates the whole canvas, while the marker moves on its own through TargetLocation.
 */
using System;
using System.Globalization;
using System.Reflection;
using Quaneren.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using JetBrains.Annotations;


namespace Quaneren.Presentation.Core.Controls
{
    /// <summary>
    /// Maps a native-unit value to view pixels; the ruler uses one handler for lengths and another
    /// for points.
    /// </summary>
    public delegate double UnitConversionMethod(double value);


    /// <summary>
    /// The template must contain a Canvas named PART_Canvas; OnApplyTemplate throws
    /// NotImplementedException when it is missing.
    /// </summary>
    [TemplatePart(Name = "PART_Canvas", Type = typeof(Canvas))]
    [Obfuscation(Exclude = true)]
    public class UniformRuler : Control
    {
        /// <summary>
        /// Null until OnApplyTemplate runs, and while it is null, Build and TranslatePosition
        /// return at once and Clear does nothing.
        /// </summary>
        private Canvas _partCanvas;
        /// <summary>
        /// Set by BuildTarget; while it is null, OnTargetLocationChanged returns without moving
        /// anything.
        /// </summary>
        private Shape _target;


        // ========================================================
        // ---------- APPEARANCE & BEHAVIOR DEPENDENCY PROPERTIES -
        // ========================================================

        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register(
                nameof(Orientation),
                typeof(Orientation),
                typeof(UniformRuler),
                new PropertyMetadata(Orientation.Horizontal));

        /// <summary>
        /// There is no change callback, so a new orientation takes effect on the next Build.
        /// </summary>
        public Orientation Orientation
        {
            get => (Orientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        // ------------------------------------------------------------

        public static readonly DependencyProperty AutoSizeProperty =
            DependencyProperty.Register(
                nameof(AutoSize),
                typeof(bool),
                typeof(UniformRuler),
                new PropertyMetadata(false));

        /// <summary>
        /// When true, each Build overwrites Height for a horizontal ruler or Width for a vertical
        /// one.
        /// </summary>
        public bool AutoSize
        {
            get => (bool)GetValue(AutoSizeProperty);
            set => SetValue(AutoSizeProperty, value);
        }

        // ------------------------------------------------------------

        public static readonly DependencyProperty VerticalOriginProperty =
            DependencyProperty.Register(
                nameof(VerticalOrigin),
                typeof(UniformRulerVerticalOrigin),
                typeof(UniformRuler),
                new PropertyMetadata(UniformRulerVerticalOrigin.Top));

        /// <summary>
        /// Used only by vertical rulers: Top measures downward from the top edge, and Bottom
        /// mirrors positions so they count upward from the bottom.
        /// </summary>
        public UniformRulerVerticalOrigin VerticalOrigin
        {
            get => (UniformRulerVerticalOrigin)GetValue(VerticalOriginProperty);
            set => SetValue(VerticalOriginProperty, value);
        }

        // ------------------------------------------------------------

        public static readonly DependencyProperty EdgeSpacingProperty =
            DependencyProperty.Register(
                nameof(EdgeSpacing),
                typeof(double),
                typeof(UniformRuler),
                new PropertyMetadata(6.0));

        /// <summary>
        /// Pixel gap before the zero mark and after the last mark; it is added to every mark
        /// position and counted twice in BorderLength.
        /// </summary>
        public double EdgeSpacing
        {
            get => (double)GetValue(EdgeSpacingProperty);
            set => SetValue(EdgeSpacingProperty, value);
        }

        // ------------------------------------------------------------

        public static readonly DependencyProperty LengthProperty =
            DependencyProperty.Register(
                nameof(Length),
                typeof(double),
                typeof(UniformRuler),
                new PropertyMetadata(0.0));

        /// <summary>
        /// Marks run from 0 up to and including this value; it has no callback, so set it before
        /// Build.
        /// </summary>
        public double Length
        {
            get => (double)GetValue(LengthProperty);
            set => SetValue(LengthProperty, value);
        }

        // ------------------------------------------------------------

        public static readonly DependencyProperty LengthUnitsProperty =
            DependencyProperty.Register(
                nameof(LengthUnits),
                typeof(LengthUnits),
                typeof(UniformRuler),
                new PropertyMetadata(LengthUnits.Inches, OnLengthUnitsChanged));

        /// <summary>
        /// A unit change rebuilds at once because all three increments are derived from
        /// LengthUnits.
        /// </summary>
        private static void OnLengthUnitsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((UniformRuler)d).Build();
        }

        public LengthUnits LengthUnits
        {
            get => (LengthUnits)GetValue(LengthUnitsProperty);
            set => SetValue(LengthUnitsProperty, value);
        }

        // ------------------------------------------------------------

        public static readonly DependencyProperty OriginOffsetProperty =
            DependencyProperty.Register(
                nameof(OriginOffset),
                typeof(double),
                typeof(UniformRuler),
                new PropertyMetadata(0.0));

        /// <summary>
        /// Passed through GetViewPoint to get the canvas shift used by TranslatePosition; the same
        /// amount is removed when placing the marker.
        /// </summary>
        public double OriginOffset
        {
            get => (double)GetValue(OriginOffsetProperty);
            set => SetValue(OriginOffsetProperty, value);
        }

        // ------------------------------------------------------------

        public double PrimaryMarkIncrement
        {
            get
            {
                // Native spacing of labelled marks; an unknown LengthUnits value throws. For
                // Inches the steps are 12, 6 and 1, so each primary span holds one secondary mark
                // and ten tertiary marks.
                switch (LengthUnits)
                {
                    case LengthUnits.Inches:
                        return 12.0;
                    case LengthUnits.Feet:
                        return 36.0;
                    case LengthUnits.Centimeters:
                        // Centimeters and Millimeters share the same increments in all three
                        // tiers; only the label values from Units differ.
                        return 19.68503937007874;
                    case LengthUnits.Millimeters:
                        return 19.68503937007874;
                    case LengthUnits.Meters:
                        return 39.37007874015748;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Pixel length of primary ticks, measured inward from the ruler edge; secondary and
        /// tertiary lengths work the same way.
        /// </summary>
        public static readonly DependencyProperty PrimaryMarkLengthProperty =
            DependencyProperty.Register(
                nameof(PrimaryMarkLength),
                typeof(double),
                typeof(UniformRuler),
                new PropertyMetadata(12.0));

        public double PrimaryMarkLength
        {
            get => (double)GetValue(PrimaryMarkLengthProperty);
            set => SetValue(PrimaryMarkLengthProperty, value);
        }

        // ------------------------------------------------------------

        public double SecondaryMarkIncrement
        {
            get
            {
                switch (LengthUnits)
                {
                    case LengthUnits.Inches:
                        return 6.0;
                    case LengthUnits.Feet:
                        return 6.0;
                    case LengthUnits.Centimeters:
                        return 3.937007874015748;
                    case LengthUnits.Millimeters:
                        return 3.937007874015748;
                    case LengthUnits.Meters:
                        return 19.68503937007874;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public static readonly DependencyProperty SecondaryMarkLengthProperty =
            DependencyProperty.Register(
                nameof(SecondaryMarkLength),
                typeof(double),
                typeof(UniformRuler),
                new PropertyMetadata(6.0));

        public double SecondaryMarkLength
        {
            get => (double)GetValue(SecondaryMarkLengthProperty);
            set => SetValue(SecondaryMarkLengthProperty, value);
        }

        // ------------------------------------------------------------

        public double TertiaryMarkIncrement
        {
            get
            {
                switch (LengthUnits)
                {
                    case LengthUnits.Inches:
                        return 1.0;
                    case LengthUnits.Feet:
                        return 1.0;
                    case LengthUnits.Centimeters:
                        return 0.3937007874015748;
                    case LengthUnits.Millimeters:
                        return 0.3937007874015748;
                    case LengthUnits.Meters:
                        return 3.937007874015748;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public static readonly DependencyProperty TertiaryMarkLengthProperty =
            DependencyProperty.Register(
                nameof(TertiaryMarkLength),
                typeof(double),
                typeof(UniformRuler),
                new PropertyMetadata(3.0));

        public double TertiaryMarkLength
        {
            get => (double)GetValue(TertiaryMarkLengthProperty);
            set => SetValue(TertiaryMarkLengthProperty, value);
        }

        // ------------------------------------------------------------

        public static readonly DependencyProperty MarkDetailLevelProperty =
            DependencyProperty.Register(
                nameof(MarkDetailLevel),
                typeof(double),
                typeof(UniformRuler),
                new PropertyMetadata(2.0));

        /// <summary>
        /// Minimum number of view pixels one increment must span for its tier to draw. With an
        /// identity conversion and level 2, the Inches tertiary step of 1 px is hidden, while the 6
        /// px secondary step is shown.
        /// </summary>
        public double MarkDetailLevel
        {
            get => (double)GetValue(MarkDetailLevelProperty);
            set => SetValue(MarkDetailLevelProperty, value);
        }

        // ------------------------------------------------------------

        public static readonly DependencyProperty MarkStrokeBrushProperty =
            DependencyProperty.Register(
                nameof(MarkStrokeBrush),
                typeof(Brush),
                typeof(UniformRuler),
                new PropertyMetadata(Brushes.Black));

        /// <summary>
        /// Lines bind to this brush, so changing it recolours existing ticks without a rebuild.
        /// </summary>
        public Brush MarkStrokeBrush
        {
            get => (Brush)GetValue(MarkStrokeBrushProperty);
            set => SetValue(MarkStrokeBrushProperty, value);
        }

        // ------------------------------------------------------------

        public static readonly DependencyProperty LabelPaddingProperty =
            DependencyProperty.Register(
                nameof(LabelPadding),
                typeof(Size),
                typeof(UniformRuler),
                new PropertyMetadata(new Size(3.0, 3.0)));

        /// <summary>
        /// Width is the gap between a primary tick and its label; Height offsets labels from the
        /// edge and also adds to the horizontal auto height.
        /// </summary>
        public Size LabelPadding
        {
            get => (Size)GetValue(LabelPaddingProperty);
            set => SetValue(LabelPaddingProperty, value);
        }

        // ------------------------------------------------------------

        public static readonly DependencyProperty TargetWidthProperty =
            DependencyProperty.Register(
                nameof(TargetWidth),
                typeof(double),
                typeof(UniformRuler),
                new PropertyMetadata(8.0));

        /// <summary>
        /// Base width of the marker triangle; TargetHeight is its depth and also adds to the auto
        /// size.
        /// </summary>
        public double TargetWidth
        {
            get => (double)GetValue(TargetWidthProperty);
            set => SetValue(TargetWidthProperty, value);
        }

        // ------------------------------------------------------------

        public static readonly DependencyProperty TargetHeightProperty =
            DependencyProperty.Register(
                nameof(TargetHeight),
                typeof(double),
                typeof(UniformRuler),
                new PropertyMetadata(6.0));

        public double TargetHeight
        {
            get => (double)GetValue(TargetHeightProperty);
            set => SetValue(TargetHeightProperty, value);
        }

        // ------------------------------------------------------------

        public static readonly DependencyProperty TargetFillBrushProperty =
            DependencyProperty.Register(
                nameof(TargetFillBrush),
                typeof(Brush),
                typeof(UniformRuler),
                new PropertyMetadata(Brushes.Black));

        /// <summary>
        /// The marker binds to this brush, so changes apply live.
        /// </summary>
        public Brush TargetFillBrush
        {
            get => (Brush)GetValue(TargetFillBrushProperty);
            set => SetValue(TargetFillBrushProperty, value);
        }

        // ------------------------------------------------------------

        private void OnTargetLocationChanged(Point point)
        {
            // Skipped until a marker exists, and also while Length is within 0.001 of zero.
            if (_target == null || Math.Abs(Length) < 0.001)
                return;

            var viewSize = GetViewSize(Length);
            var viewPosition = Orientation == Orientation.Horizontal ? point.X : point.Y;

            // Undoes the canvas shift applied by TranslatePosition. For example, point.X 150, an
            // origin view point of 40 and EdgeSpacing 6 give 150 - (40 - 6) = 116.
            viewPosition -= GetViewPoint(OriginOffset) - EdgeSpacing;

            // Clamps the marker between the zero mark at EdgeSpacing and the last mark at
            // EdgeSpacing + viewSize; with EdgeSpacing 6 and viewSize 100, 116 becomes 106.
            if (viewPosition < EdgeSpacing)
                viewPosition = EdgeSpacing;

            if (viewPosition > EdgeSpacing + viewSize)
                viewPosition = EdgeSpacing + viewSize;

            // The offsets of 1 and -1 line the marker tip up with the ticks, which start at y=1
            // when horizontal and end at CanvasWidth-1 when vertical.
            _target.RenderTransform = Orientation == Orientation.Horizontal
                                          ? new TranslateTransform(viewPosition, 1)
                                          : new TranslateTransform(-1, viewPosition);
        }

        /// <summary>
        /// The dependency property only calls this when the value actually changes;
        /// RefreshTargetLocation re-applies the same point when needed.
        /// </summary>
        private static void OnTargetLocationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((UniformRuler)d).OnTargetLocationChanged((Point)e.NewValue);
        }

        /// <summary>
        /// Given in the caller's coordinates; only X is read for a horizontal ruler and only Y for
        /// a vertical one.
        /// </summary>
        public static readonly DependencyProperty TargetLocationProperty =
            DependencyProperty.Register(
                nameof(TargetLocation),
                typeof(Point),
                typeof(UniformRuler),
                new PropertyMetadata(new Point(), OnTargetLocationChanged));

        public Point TargetLocation
        {
            get => (Point)GetValue(TargetLocationProperty);
            set => SetValue(TargetLocationProperty, value);
        }


        // ========================================================
        // --------------------- UNIT CONVERSION METHODS ---------- 
        // ========================================================

        public event UnitConversionMethod? SizeConversionRequested;

        /// <summary>
        /// Returns the value unchanged when no handler is attached. With several handlers attached,
        /// the multicast invocation returns the last one's result.
        /// </summary>
        private double GetViewSize(double value)
        {
            return SizeConversionRequested == null ? value : SizeConversionRequested.Invoke(value);
        }

        public event UnitConversionMethod? PointConversionRequested;

        /// <summary>
        /// Same fallback as GetViewSize, but used for positions (OriginOffset), so the two handlers
        /// can differ, for example by an offset term.
        /// </summary>
        private double GetViewPoint(double value)
        {
            return PointConversionRequested == null ? value : PointConversionRequested.Invoke(value);
        }

        /// <summary>
        /// View length plus EdgeSpacing at both ends, floored at 0. A Length mapping to 100 px with
        /// EdgeSpacing 6 gives 112.
        /// </summary>
        public double BorderLength
        {
            get
            {
                return Math.Max(GetViewSize(Length) + EdgeSpacing * 2, 0);
            }
        }

        /// <summary>
        /// Lower bound applied to the auto height and the auto width.
        /// </summary>
        public double MinimumAutoSize
        {
            get
            {
                return 16;
            }
        }


        // ========================================================
        // -------------------- RULER CONSTRUCTION METHODS --------
        // ========================================================

        private void SetHorizontalRulerSize()
        {
            // FontSize stands in for the label line height. With FontSize 12, TargetHeight 6 and
            // padding height 3, the result is ceil(21) = 21.
            Height = Math.Max(Math.Ceiling(FontSize + TargetHeight + LabelPadding.Height), MinimumAutoSize);
        }

        private void SetVerticalRulerSize()
        {
            // Sizes the width from the label for the rounded unit value of Length, which is the
            // text of the far-end label.
            var units = Units.GetUnits(LengthUnits);

            var dummy = new TextBlock
            {
                Text = Math.Round(units.FromNative(Length)).ToString(CultureInfo.InvariantCulture),
                FontSize = FontSize,
                FontFamily = FontFamily,
                SnapsToDevicePixels = true,
            };

            // A large bound lets DesiredSize report the text's natural width without adding the
            // TextBlock to the visual tree.
            dummy.Measure(new Size(1000, 1000));
            // For example, a text width of 17.3 gives 18 + 6 + 3 + 1 = 28, which is above the 16
            // minimum.
            Width = Math.Max(Math.Ceiling(dummy.DesiredSize.Width) + TargetHeight + LabelPadding.Width + 1, MinimumAutoSize);
        }

        private void SetRulerSize()
        {
            // With AutoSize off, the control keeps whatever size layout gives it.
            if (!AutoSize)
                return;

            switch (Orientation)
            {
                case Orientation.Horizontal:
                    SetHorizontalRulerSize();
                    break;
                case Orientation.Vertical:
                    SetVerticalRulerSize();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Width of a vertical ruler's canvas. An auto size was just set on Width, and the canvas
        /// ActualWidth only follows it after the next layout pass.
        /// </summary>
        private double CanvasWidth => AutoSize ? Width : _partCanvas.ActualWidth;

        /// <summary>
        /// The background rectangle spans BorderLength along the axis and the control's actual size
        /// across it. Colours and thickness are bound to the control's own properties, so later
        /// changes show without a rebuild.
        /// </summary>
        private void BuildBorder()
        {
            var border = new Border
            {
                SnapsToDevicePixels = true,
            };

            switch (Orientation)
            {
                case Orientation.Horizontal:
                    border.Width = BorderLength;
                    // Binding to ActualHeight rather than copying it keeps the border filling the
                    // control as layout changes.
                    border.SetBinding(HeightProperty, new Binding("ActualHeight") { Source = this });
                    break;
                case Orientation.Vertical:
                    border.SetBinding(WidthProperty, new Binding("ActualWidth") { Source = this });
                    border.Height = BorderLength;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            border.SetBinding(Border.BackgroundProperty, new Binding("Background") { Source = this });
            border.SetBinding(Border.BorderBrushProperty, new Binding("BorderBrush") { Source = this });
            border.SetBinding(Border.BorderThicknessProperty, new Binding("BorderThickness") { Source = this });
            _partCanvas.Children.Add(border);
        }

        /// <summary>
        /// The closed triangle has its tip at the ruler edge: at (0,0) opening downward when
        /// horizontal, and at the right edge opening left when vertical. Its place along the axis
        /// comes only from RenderTransform.
        /// </summary>
        private void BuildTarget()
        {
            var target = new Polyline
            {
                SnapsToDevicePixels = true
            };

            switch (Orientation)
            {
                case Orientation.Horizontal:
                    target.Points = new PointCollection(new[]
                    {
                        new Point(0, 0),
                        new Point(-TargetWidth / 2, TargetHeight),
                        new Point(TargetWidth / 2, TargetHeight),
                        new Point(0, 0),
                    });
                    break;
                case Orientation.Vertical:
                    target.Points = new PointCollection(new[]
                    {
                        new Point(CanvasWidth, 0),
                        new Point(CanvasWidth - TargetHeight, -TargetWidth / 2),
                        new Point(CanvasWidth - TargetHeight, TargetWidth / 2),
                        new Point(CanvasWidth, 0),
                    });
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            target.SetBinding(Shape.FillProperty, new Binding("TargetFillBrush") { Source = this });
            _partCanvas.Children.Add(target);
            // Kept so OnTargetLocationChanged can move this shape after the build.
            _target = target;
        }

        /// <summary>
        /// Measures a step as a difference from the view size at zero, so a conversion with a
        /// constant term still yields the step width. With f(x)=2x+5 and increment 1, 7-5=2 passes
        /// level 2.
        /// </summary>
        private bool TestMarkDetailLevel(double increment, double level)
        {
            var viewSizeAtZero = GetViewSize(0);
            var viewSizeAtIntervalRange = GetViewSize(increment) - viewSizeAtZero;

            return viewSizeAtIntervalRange >= level;
        }

        /// <summary>
        /// The position is in view pixels from the zero mark, and EdgeSpacing shifts it into canvas
        /// coordinates. Horizontal ticks hang down from y=1; vertical ticks end at CanvasWidth-1
        /// and extend left by the given length.
        /// </summary>
        private Shape BuildMarkLine(double position, double length)
        {
            var mark = new Line
            {
                StrokeThickness = 1.0,
                SnapsToDevicePixels = true,
            };

            switch (Orientation)
            {
                case Orientation.Horizontal:
                    mark.X1 = position + EdgeSpacing;
                    mark.Y1 = 1;
                    mark.X2 = position + EdgeSpacing;
                    mark.Y2 = 1 + length;
                    break;
                case Orientation.Vertical:
                    switch (VerticalOrigin)
                    {
                        case UniformRulerVerticalOrigin.Top:
                            mark.X1 = CanvasWidth - length - 1;
                            mark.Y1 = position + EdgeSpacing;
                            mark.X2 = CanvasWidth - 1;
                            mark.Y2 = position + EdgeSpacing;
                            break;
                        case UniformRulerVerticalOrigin.Bottom:
                            mark.X1 = CanvasWidth - length - 1;
                            // Mirrors from the far end: with BorderLength 112 and EdgeSpacing 6,
                            // position 0 lands at y=106 and position 100 at y=6.
                            mark.Y1 = BorderLength - EdgeSpacing - position;
                            mark.X2 = CanvasWidth - 1;
                            mark.Y2 = BorderLength - EdgeSpacing - position;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            mark.SetBinding(Shape.StrokeProperty, new Binding("MarkStrokeBrush") { Source = this });
            return mark;
        }

        /// <summary>
        /// When invertPosition is true, the label sits on the inner side of its mark instead of
        /// past it; BuildPrimaryMarks uses this only for the last label.
        /// </summary>
        private UIElement BuildMarkLabel(double position, string text, bool invertPosition = false)
        {
            var label = new TextBlock
            {
                Text = text,
                SnapsToDevicePixels = true
            };

            if (invertPosition)
            {
                // DesiredSize is read only by the inverted horizontal placement and stays zero
                // unless measured, so measuring is skipped otherwise.
                label.Measure(new Size(1000, 1000));
            }

            switch (Orientation)
            {
                case Orientation.Horizontal:
                    label.RenderTransform = invertPosition
                         ? new TranslateTransform(position + EdgeSpacing - label.DesiredSize.Width, LabelPadding.Height + 1)
                         : new TranslateTransform(position + EdgeSpacing + LabelPadding.Width, LabelPadding.Height + 1);
                    break;
                case Orientation.Vertical:
                    switch (VerticalOrigin)
                    {
                        case UniformRulerVerticalOrigin.Top:
                            // FontSize serves as the text height, so an inverted label ends
                            // LabelPadding.Height above the mark instead of starting that far
                            // below it.
                            label.RenderTransform = invertPosition
                                ? new TranslateTransform(1, position + EdgeSpacing - LabelPadding.Height - FontSize)
                                : new TranslateTransform(1, position + EdgeSpacing + LabelPadding.Height);
                            break;
                        case UniformRulerVerticalOrigin.Bottom:
                            // This is the mirror of the Top case, measured back from BorderLength.
                            label.RenderTransform = invertPosition
                                ? new TranslateTransform(1, BorderLength - EdgeSpacing - position)
                                : new TranslateTransform(1, BorderLength - LabelPadding.Height - EdgeSpacing - FontSize - position);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // These bindings keep labels following the control's font and foreground after the
            // build.
            label.SetBinding(TextBlock.FontFamilyProperty, new Binding("FontFamily") { Source = this });
            label.SetBinding(TextBlock.FontSizeProperty, new Binding("FontSize") { Source = this });
            label.SetBinding(TextBlock.ForegroundProperty, new Binding("Foreground") { Source = this });
            return label;
        }

        private void BuildPrimaryMarks()
        {
            // Tick lines depend on the primary step, but labels depend on the tertiary step, so
            // labels appear only at zoom levels fine enough to show tertiary marks.
            var primaryVisible = TestMarkDetailLevel(PrimaryMarkIncrement, MarkDetailLevel);
            var tertiaryVisible = TestMarkDetailLevel(TertiaryMarkIncrement, MarkDetailLevel);
            var units = Units.GetUnits(LengthUnits);
            // Rounds the fractional number of primary steps in Length. Length 24.3 with step 12
            // gives 0.025, which rounds to 0 and counts as aligned. Length 30 gives 0.5, which
            // also rounds to 0 under the default to-even rounding, and 0.6 rounds to 1, which is
            // not aligned.
            var offsetAligned = (int)Math.Round(Length / PrimaryMarkIncrement % 1) == 0;

            // The bound is inclusive, and repeated addition accumulates floating-point error, so
            // the final step may fall just short of or past Length.
            for (double i = 0; i <= Length; i += PrimaryMarkIncrement)
            {
                var viewPosition = GetViewSize(i);
                // True for the final mark drawn, since the next step would exceed Length.
                var isLastMark = i + PrimaryMarkIncrement > Length;

                if (primaryVisible)
                {
                    var mark = BuildMarkLine(viewPosition, PrimaryMarkLength);
                    _partCanvas.Children.Add(mark);
                }

                if (tertiaryVisible)
                {
                    // Label text is the whole-number unit value of the native position, formatted
                    // in the invariant culture.
                    var labelString = Math.Round(units.FromNative(i)).ToString(CultureInfo.InvariantCulture);
                    var label = BuildMarkLabel(viewPosition, labelString, isLastMark && offsetAligned);
                    _partCanvas.Children.Add(label);
                }
            }
        }

        private void BuildSecondaryMarks()
        {
            // The whole tier is skipped when one secondary step is narrower than MarkDetailLevel
            // pixels.
            if (!TestMarkDetailLevel(SecondaryMarkIncrement, MarkDetailLevel))
                return;

            for (double i = 0; i <= Length; i += SecondaryMarkIncrement)
            {
                // Skips positions that fall within 0.001 of a primary multiple. For Inches, 0 and
                // 12 are skipped, while 6 and 18 are drawn.
                if (Math.Abs(i % PrimaryMarkIncrement) < 0.001)
                    continue;

                var viewPosition = GetViewSize(i);
                var mark = BuildMarkLine(viewPosition, SecondaryMarkLength);
                _partCanvas.Children.Add(mark);
            }
        }

        private void BuildTertiaryMarks()
        {
            // Centimeters and millimeters require 5 px per tertiary step instead of
            // MarkDetailLevel.
            var tertiaryDetailLevel = LengthUnits == LengthUnits.Centimeters || LengthUnits == LengthUnits.Millimeters ? 5.0 : MarkDetailLevel;

            if (!TestMarkDetailLevel(TertiaryMarkIncrement, tertiaryDetailLevel))
                return;

            for (double i = 0; i <= Length; i += TertiaryMarkIncrement)
            {
                // Skips positions already covered by a secondary or primary tick, so only one line
                // is drawn at each position.
                if (Math.Abs(i % SecondaryMarkIncrement) < 0.001)
                    continue;

                if (Math.Abs(i % PrimaryMarkIncrement) < 0.001)
                    continue;

                var viewPosition = GetViewSize(i);
                var mark = BuildMarkLine(viewPosition, TertiaryMarkLength);
                _partCanvas.Children.Add(mark);
            }
        }

        /// <summary>
        /// Rebuilds everything from scratch. The order matters: the size comes first because the
        /// marker and marks read the ruler's width, and the offset and marker placement come
        /// last.
        /// </summary>
        public void Build()
        {
            // Before the template is applied there is no canvas, so the call does nothing.
            if (_partCanvas == null)
                return;

            // Clearing comes before the visibility check, so a hidden ruler is left with an empty
            // canvas.
            _partCanvas.Children.Clear();

            // Nothing is drawn unless the ruler is Visible; OnVisibilityChanged calls Build again
            // when visibility changes.
            if (Visibility != Visibility.Visible)
                return;

            SetRulerSize();
            BuildBorder();
            BuildTarget();
            BuildPrimaryMarks();
            BuildSecondaryMarks();
            BuildTertiaryMarks();
            // Resets the canvas shift to the origin offset alone, dropping any displacement from
            // earlier TranslatePosition calls.
            TranslatePosition(new Vector());
            // Places the new marker, which BuildTarget created at the axis origin.
            OnTargetLocationChanged(TargetLocation);
        }

        /// <summary>
        /// Removes the drawn elements without changing any property; a later Build redraws them.
        /// </summary>
        public void Clear()
        {
            _partCanvas?.Children.Clear();
        }

        private static void OnVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((UniformRuler)d).Build();
        }

        /// <summary>
        /// Shifts the whole canvas along the axis by the origin's view point minus EdgeSpacing plus
        /// the displacement. An origin of 40, EdgeSpacing 6 and displacement.X -20 give 14. The
        /// displacement is not stored.
        /// </summary>
        public void TranslatePosition(Vector displacement)
        {
            if (_partCanvas is null)
                return;

            switch (Orientation)
            {
                case Orientation.Horizontal:
                    _partCanvas.RenderTransform = new TranslateTransform(GetViewPoint(OriginOffset) - EdgeSpacing + displacement.X, 0);
                    break;
                case Orientation.Vertical:
                    _partCanvas.RenderTransform = new TranslateTransform(0, GetViewPoint(OriginOffset) - EdgeSpacing + displacement.Y);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Re-applies the current TargetLocation, which is needed when the conversion or
        /// OriginOffset changes but the point does not.
        /// </summary>
        public void RefreshTargetLocation()
        {
            OnTargetLocationChanged(TargetLocation);
        }


        // ========================================================
        // --------------------------------- STYLE ABSTRACTIONS ---
        // ========================================================

        private T GetTemplatePart<T>(string partName) where T : class
        {
            // The 'as' cast gives null for a missing part or one of another type, and both cases
            // throw.
            var part = GetTemplateChild(partName) as T;
            if (part == null)
                throw new NotImplementedException("Required template part not implemented.");
            return part;
        }


        // ========================================================
        // ---------------------------------------- INITIALIZATION 
        // ========================================================

        static UniformRuler()
        {
            // Makes the theme style for UniformRuler supply the template that contains
            // PART_Canvas.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformRuler), new FrameworkPropertyMetadata(typeof(UniformRuler)));
            // Adds a rebuild callback to the inherited Visibility property for this type only.
            VisibilityProperty.OverrideMetadata(typeof(UniformRuler), new FrameworkPropertyMetadata(OnVisibilityChanged));
        }

        [UsedImplicitly]
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The canvas must be assigned before Build, which returns early while it is null.
            _partCanvas = GetTemplatePart<Canvas>("PART_Canvas");
            Build();
        }
    }
}
