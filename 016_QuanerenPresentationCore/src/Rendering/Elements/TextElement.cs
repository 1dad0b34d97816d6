/*
 * Draws text by keeping a DirectWrite TextFormat for rendering and a WPF Typeface for measuring,
 * both sized as font size times the current DPI pixels-per-dip, taken from the provider or from
 * WindowScaleManager. Changing the text, font size, alignment, transform or query function
 * recomputes LayoutRectangle through CalculateLayoutRectangle, which measures with FormattedText
 * and places the rectangle around the origin according to the alignments. Bounds maps that
 * rectangle through Transform, which flips Y and then applies the local and world matrices. For
 * Scaled elements, ScaleText must run with the current factor before Bounds and
 * BoundsWithBackground return anything but Empty. That call shrinks the rectangle and rebuilds the
 * format at the size divided by the factor. Most fields share one lock, while brushes and the font
 * size are written with Interlocked.Exchange.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using Quaneren.Presentation.Core.ExtensionMethods;
using SharpDX;
using SharpDX.DirectWrite;
using FlowDirection = System.Windows.FlowDirection;
using FontFamily = System.Windows.Media.FontFamily;
using FontStyle = SharpDX.DirectWrite.FontStyle;
using FontWeight = SharpDX.DirectWrite.FontWeight;

namespace Quaneren.Presentation.Core.Rendering.Elements
{
    using Utilities = SharpDX.Utilities;

    /// <summary>
    /// Represents an element that renders text on screen.
    /// </summary>
    public class TextElement : RenderElement
    {
        /// <summary>
        /// Guards most of the mutable fields behind the properties. Only the field assignment
        /// happens under the lock: the setters that recompute LayoutRectangle do so after releasing
        /// it.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// May be null, in which case DpiScale falls back to WindowScaleManager.CurrentDpiScale.
        /// </summary>
        private readonly IDpiScaleProvider _dpiScaleProvider;

        /// <summary>
        /// Factor used by the last ScaleText call. Zero means no scaled format exists yet, so the
        /// next ScaleText call always rebuilds.
        /// </summary>
        private float _lastScaleFactor;
        /// <summary>
        /// Kept for BoundsWithBackground, which divides the background padding by the same factor
        /// that shrank ScaledLayoutRectangle, so the padding and the rectangle shrink together.
        /// </summary>
        private float _scaledLayoutFactor;
        /// <summary>
        /// Cached result for Bounds in the unscaled path. Infinite marks it as not yet computed.
        /// </summary>
        private RectangleF _bounds = RectangleF.Infinite;
        /// <summary>
        /// Transform and layout used for the cached _bounds; a mismatch with either one forces a
        /// recompute.
        /// </summary>
        private Matrix3x2 _boundsTransform;
        private RectangleF _boundsLayout;

        private float _fontSize;
        private Matrix3x2 _transform;
        private Matrix3x2 _localTransform;

        private string _text;
        /// <summary>
        /// Stored as an int so that Interlocked.Exchange can replace it atomically.
        /// </summary>
        private int _brush;

        private BasicElementFlags _flags;

        /// <summary>
        /// Owned by this instance and replaced whenever the font size or scale factor changes. Its
        /// size already includes PixelsPerDip.
        /// </summary>
        private TextFormat _format;
        private TextElementHorizontalAlignment _horizontalAlignment;
        private TextElementVerticalAlignment _verticalAlignment;
        /// <summary>
        /// When set, Text returns its result instead of _text, but only if that result is non-null.
        /// LayoutRectangle is recomputed only when a setter runs, not when the returned text
        /// changes.
        /// </summary>
        private Func<string> _textQueryFunction;
        /// <summary>
        /// Stored and exposed for callers; nothing in this class applies it.
        /// </summary>
        private Vector2? _viewSpaceDisplacement;

        private TextElementBackgroundFlags _backgroundFlags;
        private int _backgroundFillBrush;
        private int _backgroundStrokeBrush;
        private Vector2 _backgroundPadding;
        private Vector2 _backgroundRadius;
        private ViewClip? _viewClip;

        /// <summary>
        /// Creates a new instance of the <see cref="TextElement"/> class.
        /// </summary>
        public TextElement(
            IDpiScaleProvider dpiScaleProvider,
            Matrix3x2 transform,
            string text,
            string fontName,
            float fontSize,
            int brush = -1,
            BasicElementFlags flags = BasicElementFlags.None,
            FontWeight fontWeight = FontWeight.Normal,
            FontStyle fontStyle = FontStyle.Normal,
            TextElementHorizontalAlignment horizontalAlignment = TextElementHorizontalAlignment.Center,
            TextElementVerticalAlignment verticalAlignment = TextElementVerticalAlignment.Center,
            Func<string> textQueryFunction = null,
            Vector2? viewSpaceDisplacement = null,
            Matrix3x2? localTransform = null,
            Size2F? minimumLayoutSize = null)
        {
            if (!HasSupportedFlags(flags))
                throw new NotSupportedException($"One of the basic element flag are not supported for text elements: {flags}");

            _dpiScaleProvider = dpiScaleProvider;

            _transform = transform;

            _text = text;
            _brush = brush;

            _flags = flags;

            _fontSize = fontSize;
            // The DirectWrite size is the requested size times PixelsPerDip, e.g. 12 at 1.5 pixels
            // per dip gives 18.
            _format = new TextFormat(ResourceManager.DirectWriteFactory, fontName, fontWeight, fontStyle, fontSize * (float)DpiScale.PixelsPerDip);
            _horizontalAlignment = horizontalAlignment;
            _verticalAlignment = verticalAlignment;
            _textQueryFunction = textQueryFunction;
            _viewSpaceDisplacement = viewSpaceDisplacement;
            _localTransform = localTransform ?? Matrix3x2.Identity;

            // FontFamily and Typeface are built from the format's own values, so measuring in
            // CalculateLayoutRectangle uses the same family, style, weight and stretch as drawing.
            FontFamily = new FontFamily(_format.FontFamilyName);
            Typeface = new Typeface(
                FontFamily,
                GetFontStyle(_format.FontStyle),
                GetFontWeight(_format.FontWeight),
                GetFontStretch(_format.FontStretch));

            // Must come after Typeface and the alignments are set, because
            // CalculateLayoutRectangle reads them and MinimumLayoutSize.
            MinimumLayoutSize = minimumLayoutSize ?? Size2F.Zero;
            LayoutRectangle = CalculateLayoutRectangle(fontSize * (float)DpiScale.PixelsPerDip, Text);
        }

        /// <summary>
        /// Creates a new copy of the provided <see cref="TextElement"/> with the provided transform matrix.
        /// </summary>
        public TextElement(TextElement element, Matrix3x2 transform)
        {
            // Copies the source state but takes the new transform. A new TextFormat is created, so
            // each instance owns and disposes its own.
            _dpiScaleProvider = element._dpiScaleProvider;
            _textQueryFunction = element._textQueryFunction;
            _transform = transform;

            _text = element._text;
            _brush = element._brush;

            _flags = element._flags;

            _fontSize = element._fontSize;
            // Built from the unscaled _fontSize rather than the source's current format size. The
            // copy therefore starts unscaled, with ScaledLayoutRectangle still Infinite and
            // _lastScaleFactor zero.
            _format = new TextFormat(ResourceManager.DirectWriteFactory,
                element._format.FontFamilyName,
                element._format.FontWeight,
                element._format.FontStyle,
                element._format.FontStretch,
                _fontSize * (float)DpiScale.PixelsPerDip);
            _horizontalAlignment = element._horizontalAlignment;
            _verticalAlignment = element._verticalAlignment;
            _viewSpaceDisplacement = element._viewSpaceDisplacement;
            _localTransform = element._localTransform;

            FontFamily = new FontFamily(_format.FontFamilyName);
            Typeface = new Typeface(
                FontFamily,
                GetFontStyle(_format.FontStyle),
                GetFontWeight(_format.FontWeight),
                GetFontStretch(_format.FontStretch));
            // Measured after FontFamily, Typeface and the alignments are set.
            // CalculateLayoutRectangle does not read the background fields copied below.
            LayoutRectangle = CalculateLayoutRectangle(_fontSize * (float)DpiScale.PixelsPerDip, Text);

            _backgroundFlags = element._backgroundFlags;
            _backgroundFillBrush = element._backgroundFillBrush;
            _backgroundStrokeBrush = element._backgroundStrokeBrush;
            _backgroundPadding = element._backgroundPadding;
            _backgroundRadius = element._backgroundRadius;
        }

        /// <inheritdoc/>
        public override void Dispose()
        {
            // SharpDX Utilities.Dispose disposes the format and nulls the field.
            Utilities.Dispose(ref _format);
        }

        /// <inheritdoc/>
        public override void DisposeAsReference()
        {
            // Handled as a full dispose, since the format is the only disposable resource this
            // class holds.
            Dispose();
        }

        /// <summary>
        /// Gets the current DPI scale to apply.
        /// </summary>
        public DpiScale DpiScale =>
            _dpiScaleProvider?.DpiScale ?? WindowScaleManager.CurrentDpiScale;

        /// <summary>
        /// Gets or sets the transformation matrix of the render element.
        /// </summary>
        public Matrix3x2 Transform
        {
            get
            {
                // With TranslationVectorOnly, any rotation, scaling or skew in _transform is
                // dropped, so only the translation reaches the text.
                var transform = Flags.HasFlag(BasicElementFlags.TranslationVectorOnly)
                    ? Matrix3x2.Translation(_transform.TranslationVector)
                    : _transform;

                // SharpDX multiplies row vectors, so the Y flip applies first, then the local
                // transform, then the world transform. For example, point (0, 10) becomes (0, -10)
                // before the local transform.
                return Matrix3x2.Scaling(1, -1) * _localTransform * transform;
            }
            set
            {
                _transform = value;
                // Forces the next ScaleText call to rebuild even if the factor has not changed.
                _lastScaleFactor = 0;

                LayoutRectangle = CalculateLayoutRectangle(_fontSize * (float)DpiScale.PixelsPerDip, Text);
            }
        }

        /// <summary>
        /// Gets or sets an additional local transformation matrix for the render element.
        /// </summary>
        public Matrix3x2 LocalTransform
        {
            get { lock (_lock) { return _localTransform; } }
            set { lock (_lock) { _localTransform = value; } }
        }

        /// <summary>
        /// Gets or sets the text that should be rendered.
        /// </summary>
        public string Text
        {
            // The query function is invoked on every read while holding the lock. A null result
            // falls back to _text.
            get { lock (_lock) { return _textQueryFunction?.Invoke() ?? _text; } }
            // The recompute reads Text again, so with a query function set, the layout follows the
            // function's result rather than the assigned value.
            set { lock (_lock) { _text = value; } LayoutRectangle = CalculateLayoutRectangle(_fontSize * (float)DpiScale.PixelsPerDip, Text); }
        }

        /// <summary>
        /// Gets or sets the brush that should be applied when rendering. Set to -1 for execution-provided brush.
        /// </summary>
        public int Brush
        {
            get => _brush;
            set => Interlocked.Exchange(ref _brush, value);
        }

        /// <summary>
        /// Gets or sets the text element flags that should be applied when rendering.
        /// </summary>
        public BasicElementFlags Flags
        {
            get { lock (_lock) { return _flags; } }
            set { lock (_lock) { _flags = value; } }
        }

        /// <summary>
        /// Gets the font size of this instance.
        /// </summary>
        public float FontSize
        {
            get => _fontSize;
            set
            {
                // The font size is swapped atomically, but the format swap below is not
                // synchronized.
                Interlocked.Exchange(ref _fontSize, value);
                var format = _format;
                // The new format is installed before the old one is disposed, so _format never
                // refers to a disposed object. It is built at the unscaled size.
                _format = new TextFormat(ResourceManager.DirectWriteFactory, format.FontFamilyName, format.FontWeight, format.FontStyle, format.FontStretch, _fontSize * (float)DpiScale.PixelsPerDip);
                format.Dispose();
                // Zeroing the last factor makes the next ScaleText call rebuild the format at the new size.
                _lastScaleFactor = 0;
                LayoutRectangle = CalculateLayoutRectangle(_fontSize * (float)DpiScale.PixelsPerDip, Text);
            }
        }
        
        /// <summary>
        /// Gets the text format of this instance.
        /// </summary>
        public TextFormat Format => _format;

        /// <summary>
        /// Gets the desired font family to use when rendering text. The actual set font used may differ depending on availability.
        /// </summary>
        public FontFamily FontFamily { get; }

        /// <summary>
        /// Gets the typeface to use when rendering text.
        /// </summary>
        public Typeface Typeface { get; }

        /// <summary>
        /// Gets the horizontal alignment of this instance.
        /// </summary>
        public TextElementHorizontalAlignment HorizontalAlignment
        {
            get { lock (_lock) { return _horizontalAlignment; } }
            // The lock covers only the assignment. The layout recompute happens outside it and
            // reads the new alignment.
            set { lock (_lock) _horizontalAlignment = value; LayoutRectangle = CalculateLayoutRectangle(_fontSize * (float)DpiScale.PixelsPerDip, Text); }
        }

        /// <summary>
        /// Gets the vertical alignment of this instance.
        /// </summary>
        public TextElementVerticalAlignment VerticalAlignment
        {
            get { lock (_lock) { return _verticalAlignment; } }
            // Vertical counterpart of HorizontalAlignment; CalculateLayoutRectangle uses it to set
            // the rectangle's Y.
            set { lock (_lock) _verticalAlignment = value; LayoutRectangle = CalculateLayoutRectangle(_fontSize * (float)DpiScale.PixelsPerDip, Text); }
        }

        /// <summary>
        /// Gets the function used to query the text that should be rendered.
        /// </summary>
        public Func<string> TextQueryFunction
        {
            get { lock (_lock) { return _textQueryFunction; } }
            // Setting a function immediately remeasures using its current result.
            set { lock (_lock) { _textQueryFunction = value; } LayoutRectangle = CalculateLayoutRectangle(_fontSize * (float)DpiScale.PixelsPerDip, Text); }
        }

        /// <summary>
        /// Gets the view space translation vector to apply after transforming this instance.
        /// </summary>
        public Vector2? ViewSpaceDisplacement
        {
            get { lock (_lock) { return _viewSpaceDisplacement; } }
            set { lock (_lock) { _viewSpaceDisplacement = value; } }
        }

        /// <summary>
        /// Gets the flags that indicates how the text background is drawn (if any).
        /// </summary>
        public TextElementBackgroundFlags BackgroundFlags
        {
            get { lock (_lock) { return _backgroundFlags; } }
            set { lock (_lock) { _backgroundFlags = value; } }
        }

        /// <summary>
        /// Gets the brush used to fill the background rectangle of the text.
        /// </summary>
        public int BackgroundFillBrush
        {
            get => _backgroundFillBrush;
            set => Interlocked.Exchange(ref _backgroundFillBrush, value);
        }

        /// <summary>
        /// Gets the brush used to stroke the outline of the background rectangle of the text.
        /// </summary>
        public int BackgroundStrokeBrush
        {
            get => _backgroundStrokeBrush;
            set => Interlocked.Exchange(ref _backgroundStrokeBrush, value);
        }

        /// <summary>
        /// Gets the padding between the background rectangle and the text itself.
        /// </summary>
        public Vector2 BackgroundPadding
        {
            get { lock (_lock) { return _backgroundPadding; } }
            set { lock (_lock) { _backgroundPadding = value; } }
        }

        /// <summary>
        /// Gets the corner radius of the background rectangle of the text.
        /// </summary>
        public Vector2 BackgroundRadius
        {
            get { lock (_lock) { return _backgroundRadius; } }
            set { lock (_lock) { _backgroundRadius = value; } }
        }

        /// <summary>
        /// Gets the layout rectangle of the text.
        /// </summary>
        public RectangleF LayoutRectangle { get; private set; }

        /// <summary>
        /// Gets or sets the minimum layout size, regardless of how it's sized by the text itself.
        /// </summary>
        public Size2F MinimumLayoutSize { get; set; }

        /// <summary>
        /// Gets the bounding rectangle of this instance (without including the background).
        /// </summary>
        public override RectangleF Bounds
        {
            get
            {
                var transform = Transform;

                // Scaled elements use the rectangle from the last ScaleText call and never use the
                // _bounds cache.
                if (Flags.HasFlag(BasicElementFlags.Scaled))
                {
                    // Before any ScaleText call, Empty is returned so that an Infinite rectangle
                    // is never transformed.
                    if (ScaledLayoutRectangle == RectangleF.Infinite)
                        return RectangleF.Empty;

                    return transform.TransformRectangle(ScaledLayoutRectangle);
                }

                // Computed on first access and reused while the transform and layout stay the same.
                if (_bounds == RectangleF.Infinite || _boundsTransform != transform || _boundsLayout != LayoutRectangle)
                {
                    _boundsTransform = transform;
                    _boundsLayout = LayoutRectangle;
                    _bounds = transform.TransformRectangle(LayoutRectangle);
                }
                
                return _bounds;
            }
        }

        /// <summary>
        /// Gets the bounding rectangle of this instance including the background padding.
        /// </summary>
        public RectangleF BoundsWithBackground
        {
            get
            {
                var transform = Transform;

                if (Flags.HasFlag(BasicElementFlags.Scaled))
                {
                    if (ScaledLayoutRectangle == RectangleF.Infinite)
                        return RectangleF.Empty;

                    var scaledLayoutRectangle = ScaledLayoutRectangle;

                    // Inflate pads both sides. With padding (4, 2) and factor 2, each side grows
                    // by (2, 1), so width grows by 4 and height by 2 before the transform.
                    scaledLayoutRectangle.Inflate(BackgroundPadding.X / _scaledLayoutFactor,
                                                  BackgroundPadding.Y / _scaledLayoutFactor);

                    return transform.TransformRectangle(scaledLayoutRectangle);
                }

                // In the unscaled path, padding is added directly in layout units and the result
                // is not cached.
                var bounds = LayoutRectangle;
                bounds.Inflate(BackgroundPadding.X, BackgroundPadding.Y);
                return transform.TransformRectangle(bounds);
            }
        }

        /// <summary>
        /// Gets the layout rectangle after scaling the text using the <see cref="ScaleText"/>
        /// method. Returns <see cref="RectangleF.Infinite"/> if this method has not been called.
        /// </summary>
        public RectangleF ScaledLayoutRectangle { get; private set; } = RectangleF.Infinite;

        /// <summary>
        /// Gets the view clip of this instance.
        /// </summary>
        public ViewClip? ViewClip
        {
            get { lock (_lock) { return _viewClip; } }
            set { lock (_lock) { _viewClip = value; } }
        }

        #region [Methods]

        private static bool HasSupportedFlags(BasicElementFlags flags)
        {
            return flags.HasFlag(BasicElementFlags.None) ||
                (flags & (BasicElementFlags.Scaled | BasicElementFlags.TranslationVectorOnly)) != 0;
        }

        /// <summary>
        /// Scales the text size according to the provided <paramref name="scaleFactor"/> before
        /// rendering.
        /// </summary>
        public void ScaleText(float scaleFactor)
        {
            // Returns early only when a previous factor exists and the new one matches it within
            // float.Epsilon. This avoids rebuilding the format on every frame.
            if (Math.Abs(_lastScaleFactor) > float.Epsilon &&
                Math.Abs(scaleFactor - _lastScaleFactor) < float.Epsilon)
                return;
            _lastScaleFactor = scaleFactor;
            _scaledLayoutFactor = scaleFactor;

            // Example: layout (-50, -10, 100, 20), centered, factor 2, gives width 50 and height
            // 10. Left is -50 + (100 - 50) * 0.5 = -25 and top is -10 + (20 - 10) * 0.5 = -5, so
            // the result stays centered on the origin.
            var scaledWidth = LayoutRectangle.Width / scaleFactor;
            var scaledHeight = LayoutRectangle.Height / scaleFactor;

            float scaledLeft;
            switch (HorizontalAlignment)
            {
                case TextElementHorizontalAlignment.Left:
                    // Left alignment keeps the left edge in place and lets the rectangle shrink
                    // toward it.
                    scaledLeft = LayoutRectangle.X;
                    break;
                case TextElementHorizontalAlignment.Center:
                    scaledLeft = LayoutRectangle.X + (LayoutRectangle.Width - scaledWidth) * 0.5f;
                    break;
                case TextElementHorizontalAlignment.Right:
                    // Right alignment keeps the right edge fixed: the left edge moves by the full
                    // width lost.
                    scaledLeft = LayoutRectangle.X + (LayoutRectangle.Width - scaledWidth);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            float scaledTop;
            switch (VerticalAlignment)
            {
                case TextElementVerticalAlignment.Top:
                    // Top alignment keeps the top edge in place.
                    scaledTop = LayoutRectangle.Y;
                    break;
                case TextElementVerticalAlignment.Center:
                    scaledTop = LayoutRectangle.Y + (LayoutRectangle.Height - scaledHeight) * 0.5f;
                    break;
                case TextElementVerticalAlignment.Bottom:
                    // Bottom alignment keeps the bottom edge fixed by moving the top down by the
                    // full height lost.
                    scaledTop = LayoutRectangle.Y + (LayoutRectangle.Height - scaledHeight);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Read by Bounds and BoundsWithBackground while the Scaled flag is set.
            ScaledLayoutRectangle = new RectangleF(scaledLeft, scaledTop, scaledWidth, scaledHeight);

            // Family, weight and style are read before disposal, because a disposed format can no
            // longer be queried.
            var fontFamilyName = _format.FontFamilyName;
            var fontWeight = _format.FontWeight;
            var fontStyle = _format.FontStyle;
            _format.Dispose();
            // The format shrinks by the same factor as the rectangle. For example, size 12 at 1.0
            // pixels per dip with factor 2 gives 6. The stretch argument is not passed here.
            _format = new TextFormat(ResourceManager.DirectWriteFactory, fontFamilyName, fontWeight, fontStyle, _fontSize * (float)DpiScale.PixelsPerDip / scaleFactor);
        }
        
        /// <summary>
        /// The caller passes a size that already includes PixelsPerDip. The result is anchored at
        /// the origin, so the transform alone places the text.
        /// </summary>
        private RectangleF CalculateLayoutRectangle(float fontSize, string text)
        {
            // Passing 1 as pixelsPerDip keeps FormattedText from applying another DPI adjustment
            // on top of the already scaled size. Null text would fail here, and so would the
            // Length check below.
            var formattedText = new FormattedText(text,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                Typeface,
                fontSize,
                Brushes.Transparent,
                1);

            // Single-character text keeps its fractional width. Longer text rounds up to whole
            // units, and both are raised to MinimumLayoutSize. For example, a measured 37.2
            // becomes 38, and a minimum of 40 raises it to 40.
            var width = Math.Max(text.Length == 1 ? (float)formattedText.Width : (float)Math.Ceiling(formattedText.Width), MinimumLayoutSize.Width);
            var height = Math.Max(text.Length == 1 ? (float)formattedText.Height : (float)Math.Ceiling(formattedText.Height), MinimumLayoutSize.Height);

            float x;
            // The origin acts as the anchor. With width 38, Left gives x = 0, Center gives x = -19
            // and Right gives x = -38.
            switch (HorizontalAlignment)
            {
                case TextElementHorizontalAlignment.Left:
                    x = 0;
                    break;
                case TextElementHorizontalAlignment.Center:
                    x = width * -0.5f;
                    break;
                case TextElementHorizontalAlignment.Right:
                    x = -width;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            float y;
            // Same anchoring on Y. With height 16, Top gives y = 0, Center gives y = -8 and Bottom
            // gives y = -16.
            switch (VerticalAlignment)
            {
                case TextElementVerticalAlignment.Top:
                    y = 0;
                    break;
                case TextElementVerticalAlignment.Center:
                    y = height * -0.5f;
                    break;
                case TextElementVerticalAlignment.Bottom:
                    y = -height;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return new RectangleF(x, y, width, height);
        }

        /// <summary>
        /// Maps the DirectWrite style to the WPF style used in Typeface. Any value not listed
        /// throws.
        /// </summary>
        private static System.Windows.FontStyle GetFontStyle(FontStyle style)
        {
            switch (style)
            {
                case FontStyle.Normal:
                    return FontStyles.Normal;
                case FontStyle.Oblique:
                    return FontStyles.Oblique;
                case FontStyle.Italic:
                    return FontStyles.Italic;
                default:
                    throw new ArgumentOutOfRangeException(nameof(style), style, null);
            }
        }

        /// <summary>
        /// Maps the DirectWrite weight to the WPF weight used in Typeface. Any value not listed
        /// throws.
        /// </summary>
        private static System.Windows.FontWeight GetFontWeight(FontWeight weight)
        {
            switch (weight)
            {
                case FontWeight.Thin:
                    return FontWeights.Thin;
                case FontWeight.ExtraLight:
                    return FontWeights.ExtraLight;
                case FontWeight.Light:
                    return FontWeights.Light;
                case FontWeight.Normal:
                    return FontWeights.Normal;
                case FontWeight.Medium:
                    return FontWeights.Medium;
                case FontWeight.SemiBold:
                    // DirectWrite SemiBold and WPF DemiBold both denote weight 600.
                    return FontWeights.DemiBold;
                case FontWeight.Bold:
                    return FontWeights.Bold;
                case FontWeight.ExtraBold:
                    return FontWeights.ExtraBold;
                case FontWeight.Black:
                    return FontWeights.Black;
                case FontWeight.ExtraBlack:
                    return FontWeights.ExtraBlack;
                default:
                    throw new ArgumentOutOfRangeException(nameof(weight), weight, null);
            }
        }

        /// <summary>
        /// Maps the DirectWrite stretch to the WPF stretch used in Typeface. Any value not listed
        /// throws.
        /// </summary>
        private static System.Windows.FontStretch GetFontStretch(SharpDX.DirectWrite.FontStretch stretch)
        {
            switch (stretch)
            {
                // Undefined maps to Normal, so a format created without an explicit stretch still
                // yields a valid WPF typeface.
                case SharpDX.DirectWrite.FontStretch.Undefined:
                    return FontStretches.Normal;
                case SharpDX.DirectWrite.FontStretch.UltraCondensed:
                    return FontStretches.UltraCondensed;
                case SharpDX.DirectWrite.FontStretch.ExtraCondensed:
                    return FontStretches.ExtraCondensed;
                case SharpDX.DirectWrite.FontStretch.Condensed:
                    return FontStretches.Condensed;
                case SharpDX.DirectWrite.FontStretch.SemiCondensed:
                    return FontStretches.SemiCondensed;
                case SharpDX.DirectWrite.FontStretch.Normal:
                    return FontStretches.Normal;
                case SharpDX.DirectWrite.FontStretch.SemiExpanded:
                    return FontStretches.SemiExpanded;
                case SharpDX.DirectWrite.FontStretch.Expanded:
                    return FontStretches.Expanded;
                case SharpDX.DirectWrite.FontStretch.ExtraExpanded:
                    return FontStretches.ExtraExpanded;
                case SharpDX.DirectWrite.FontStretch.UltraExpanded:
                    return FontStretches.UltraExpanded;
                default:
                    throw new ArgumentOutOfRangeException(nameof(stretch), stretch, null);
            }
        }

        #endregion [Methods]
    }
}
