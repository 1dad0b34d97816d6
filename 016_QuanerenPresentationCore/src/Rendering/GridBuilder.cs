/*
 * Builds the render descriptions for a canvas grid: lines, numeric axis labels and translucent
 * bands behind the labels. Build clears the last output, resolves brush indices on the canvas and
 * squares the visible range. For each enabled axis it asks GridCellCalculator for a cell size and
 * whole-cell bounds, then steps across them adding a line and usually a label per step. Stepping
 * happens in display units from LengthUnitsConverter when one is set, and each position is
 * converted back to native units for drawing. Output stays in three lists until the next Build or
 * Dispose, and cell size and minimums are written back into GridProperties.
 */
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using GalaSoft.MvvmLight.Messaging;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using FontStyle = SharpDX.DirectWrite.FontStyle;
using DashStyle = SharpDX.Direct2D1.DashStyle;
using FlowDirection = System.Windows.FlowDirection;
using FontFamily = System.Windows.Media.FontFamily;

namespace Quaneren.Presentation.Core.Rendering
{
    /// <summary>
    /// Keeps its output between calls: each Build replaces the contents of the three description
    /// lists that the public properties expose.
    /// </summary>
    public class GridBuilder
    {
        /// <summary>
        /// Owns the brushes referenced by index below and supplies the DPI scale and render target
        /// size used for padding and measuring.
        /// </summary>
        private readonly Canvas _canvas;
        /// <summary>
        /// One output list per kind of element; Dispose disposes and empties all three.
        /// </summary>
        private readonly List<RenderDescription> _lineRenderDescriptions = new List<RenderDescription>();
        private readonly List<RenderDescription> _rowLabelRenderDescriptions = new List<RenderDescription>();
        private readonly List<RenderDescription> _columnLabelRenderDescriptions = new List<RenderDescription>();

        public GridBuilder(Canvas canvas)
        {
            // A null canvas fails here instead of at the first Build.
            _canvas = canvas ?? throw new ArgumentNullException(nameof(canvas));
        }

        // The rounding digit count used to round cells to
        private const int PositionRoundingDigits = 3;

        // Multiplier applied to lines so they cross the entire Canvas plus a little few on the following Z axis 
        // (When the grid moves it doesn't go blank for a few frames before every needed draw)
        private const int OverdrawMultiplier = 3;

        // Used when calculating cell position of the origin, considering it's initial cell modulus is 0
        private const double OriginEpsilon = .001;

        /// <summary>
        /// Indices into the canvas brush collection, set again at the start of every Build from the
        /// current GridProperties colors.
        /// </summary>
        private int _backgroundBrush;
        private int _originBrush;
        private int _lineBrush;
        private int _labelBrush;
        private int _alternateLabelBrush;

        // Helpful for determining alternate brush states
        private double _lastRowLabelBackdropWidth;

        // The invariant view clips used to crop text labels so labels don't overlap each other
        private static ViewClip RowLabelViewClip => new ViewClip(0, 0, 10, 40);
        private static ViewClip ColumnLabelViewClip => new ViewClip(60, 80, 0, 0);

        // Padding of row labels from origin (flipped for columns)
        private float RowLabelXPadding => (float)(8.0 * _canvas.DpiScale.DpiScaleX);

        // Padding of column labels from origin (flipped for rows)
        private float ColumnLabelYPadding => (float)(8.0 * _canvas.DpiScale.DpiScaleY);

        /// <summary>
        /// These expose the live lists, not copies, so their contents change with the next Build or
        /// Dispose.
        /// </summary>
        public IEnumerable<RenderDescription> LineRenderDescriptions => _lineRenderDescriptions;
        public IEnumerable<RenderDescription> RowLabelRenderDescriptions => _rowLabelRenderDescriptions;
        public IEnumerable<RenderDescription> ColumnLabelRenderDescriptions => _columnLabelRenderDescriptions;
        /// <summary>
        /// Concat is deferred, so the combined sequence is read at enumeration time, in the order
        /// lines, column labels, row labels.
        /// </summary>
        public IEnumerable<RenderDescription> AllRenderDescriptions => _lineRenderDescriptions.Concat(_columnLabelRenderDescriptions).Concat(_rowLabelRenderDescriptions);

        /// <summary>
        /// Returns the index of an existing canvas brush with the same color when FindMatchingBrush
        /// gives a non-negative index, otherwise creates a solid brush on the render target and
        /// returns the index from AddBrush.
        /// </summary>
        private int GetGridBrush(System.Windows.Media.Color color)
        {
            var brushIndex = _canvas.FindMatchingBrush(color);

            if (brushIndex < 0)
            {
                return _canvas.AddBrush(color.ToSolidColorBrush(_canvas.RenderTarget));
            }

            return brushIndex;
        }

        private int GetBackgroundBrush(GridProperties properties)
        {
            // Opacity is clamped into the GridProperties backdrop range and combined with the
            // backdrop color's scRGB channels, so that color's own alpha is not used.
            var brushColor = System.Windows.Media.Color.FromScRgb(
                properties.LabelBackdropOpacity.MinMax(GridProperties.MinimumBackdropOpacity, GridProperties.MaximumBackdropOpacity),
                properties.LabelBackdropColor.ScR, properties.LabelBackdropColor.ScG, properties.LabelBackdropColor.ScB);

            return GetGridBrush(brushColor);
        }

        // Extends the given range to overdraw when the view is panned off the current drawn state
        private static (double minimum, double maximum, double newLength) ExpandGridRange(double minimum, double maximum, bool useOverdrawMultiplier)
        {
            // Without overdraw the snapped range is returned as is, with its plain span as the
            // length.
            if (!useOverdrawMultiplier)
            {
                return (minimum, maximum, Math.Abs(maximum - minimum));
            }

            // The growth amount is three times the span; for a range of 0 to 10 a Line2d along the
            // X axis is expanded by 30 and its new endpoints and length are read back.
            var length = Math.Abs(maximum - minimum) * OverdrawMultiplier;
            var a = new Point2d(minimum, 0);
            var b = new Point2d(maximum, 0);
            var line = new Line2d(a, b);
            var newLine = line.Expand(length, true, true);
            return (newLine.A.X, newLine.B.X, newLine.Length);
        }

        /// <summary>
        /// Recentres the vertical extent of column lines on the midpoint of y1 and y2 and gives it
        /// the total length passed in, which Build derives from the expanded X range.
        /// </summary>
        private static (double newMinimum, double newMaximum) ExtendColumnLine(double y1, double y2, double length, bool useOverdrawMultiplier)
        {
            if (!useOverdrawMultiplier)
            {
                return (y1, y2);
            }

            var a = new Point2d(0, y1);
            var b = new Point2d(0, y2);

            var center = b.Center(a);
            // Each end moves half the length from the centre along its own direction: y1 0, y2 10
            // and length 30 give centre 5 and ends -10 and 20.
            var newA = center + (a - center).Unit() * (length / 2);
            var newB = center + (b - center).Unit() * (length / 2);

            return (newA.Y, newB.Y);
        }

        /// <summary>
        /// Same as ExtendColumnLine but along X, for the horizontal extent of row lines.
        /// </summary>
        private static (double newMinimum, double newMaximum) ExtendRowLine(double x1, double x2, double length, bool useOverdrawMultiplier)
        {
            if (!useOverdrawMultiplier)
            {
                return (x1, x2);
            }

            var a = new Point2d(x1, 0);
            var b = new Point2d(x2, 0);

            var center = b.Center(a);
            var newA = center + (a - center).Unit() * (length / 2);
            var newB = center + (b - center).Unit() * (length / 2);

            return (newA.X, newB.X);
        }

        // If a label is required to have an alternating brush to help the eye distinguish between them, this is true. Position space based.
        private static bool GetAlternateBrushState(GridProperties properties, GridLabels label, double cellValue, double cellSize)
        {
            // Label kinds not in AlternatingLabels always use the normal brush.
            if (!properties.AlternatingLabels.HasFlag(label))
            {
                return false;
            }

            // Parity of the cell index counted from zero: value 20 with cell size 10 is index 2,
            // true; 30 is index 3, false. Abs makes -30 behave like 30.
            var result = Math.Round(Math.Abs(cellValue) / cellSize) % 2 == 0;

            // SwapAlternatingColors inverts which parity gets the alternate brush.
            return properties.SwapAlternatingColors ? !result : result;
        }

        private RenderDescription BuildGridLineRenderDescription(Vector2 a, Vector2 b, int brush, GridLineProperties properties)
        {
            // A custom dash pattern is used only when Dashes has at least two entries, otherwise
            // the line is solid; a new StrokeStyle is created for every dashed line.
            var strokeStyle = properties.Dashes != null && properties.Dashes.Length > 1
                ? new StrokeStyle(ResourceManager.Direct2DFactory, new StrokeStyleProperties { DashStyle = DashStyle.Custom }, properties.Dashes)
                : null;

            var geometryElement = new GeometryElement(LineBuilder.Make(a, b, 0), brush, strokeWidth: properties.StrokeWidth,
                strokeWidthOptions: GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled, strokeStyle: strokeStyle);

            // Aliased mode draws the thin lines without antialiasing, so they are not smeared
            // across neighbouring pixels.
            var renderDescription = new RenderDescription(geometryElement)
            {
                AntialiasMode = AntialiasMode.Aliased,
                ZOrder = properties.ZOrder
            };

            return renderDescription;
        }

        private void AddColumnLine(GridProperties properties, double position, double y1, double y2, bool isOriginLine)
        {
            // Origin styling applies only when this is the origin line and the origin options
            // include Vertical; otherwise the origin column is drawn like any other line.
            var useOriginOptions = isOriginLine && properties.OriginProperties.Options.HasFlag(GridLineOptions.Vertical);
            var position32 = (float)position;
            // Column lines are vertical: fixed x at the position, y running from y1 to y2.
            var a = new Vector2(position32, (float)y1);
            var b = new Vector2(position32, (float)y2);
            var brush = useOriginOptions ? _originBrush : _lineBrush;
            var gridProperties = useOriginOptions ? properties.OriginProperties : properties.LineProperties;

            var renderDescription = BuildGridLineRenderDescription(a, b, brush, gridProperties);

            _lineRenderDescriptions.Add(renderDescription);
        }

        private void AddRowLine(GridProperties properties, double position, double x1, double x2, bool isOriginLine)
        {
            // Row counterpart of the column rule: origin styling needs the Horizontal flag in the
            // origin options.
            var useOriginOptions = isOriginLine && properties.OriginProperties.Options.HasFlag(GridLineOptions.Horizontal);
            var position32 = (float)position;
            var a = new Vector2((float)x1, position32);
            var b = new Vector2((float)x2, position32);
            var brush = useOriginOptions ? _originBrush : _lineBrush;
            var gridProperties = useOriginOptions ? properties.OriginProperties : properties.LineProperties;

            var renderDescription = BuildGridLineRenderDescription(a, b, brush, gridProperties);

            _lineRenderDescriptions.Add(renderDescription);
        }

        private RenderDescription BuildLabelRenderDescription(GridProperties properties, double position, Matrix3x2 transform, ViewClip viewClip, bool isAlternateBrush,
            TextElementHorizontalAlignment horizontalAlignment = TextElementHorizontalAlignment.Center, TextElementVerticalAlignment verticalAlignment = TextElementVerticalAlignment.Center)
        {
            var position32 = position;

            // The text is the position converted to display units when a converter is set,
            // formatted with G, so the native positions passed in print as the unit values Build
            // stepped through.
            var valueText = string.Format("{0:G}", LengthUnitsConverter.CurrentConverter?.FromNative(position32) ?? position32);
            // isAlternateBrush only picks between the two label brush indices.
            var textElement = new TextElement(_canvas, transform, valueText, properties.LabelFontName,
                properties.LabelFontSize, isAlternateBrush ? _alternateLabelBrush : _labelBrush, horizontalAlignment: horizontalAlignment, verticalAlignment: verticalAlignment)
            {
                ViewClip = viewClip
            };

            // Labels take LabelZOrder; the backdrop bands use one less so they sit beneath the
            // text.
            return new RenderDescription(textElement) { ZOrder = properties.LabelZOrder };
        }

        // Adds a column label to the stored descriptions
        private void AddColumnLabel(GridProperties properties, double position, float bottom, View view, bool isAlternateBrush)
        {
            // Returns without adding anything unless Columns is in Labels, so Build can call this
            // for every line.
            if (!properties.Labels.HasFlag(GridLabels.Columns))
            {
                return;
            }

            var xOffset = (float)position;
            // Puts the label centre below the bottom edge by half the font size plus padding,
            // dividing these pixel amounts by ScaleFactor to express them in canvas units.
            var yOffset = bottom + properties.LabelFontSize / 2 / view.ScaleFactor + ColumnLabelYPadding / view.ScaleFactor;

            var transform = Matrix3x2.Translation(xOffset, yOffset);
            var renderDescription = BuildLabelRenderDescription(properties, position, transform, ColumnLabelViewClip, isAlternateBrush);

            _columnLabelRenderDescriptions.Add(renderDescription);
        }

        // Adds a row label to the stored descriptions
        private void AddRowLabel(GridProperties properties, double position, float left, View view, bool isAlternateBrush)
        {
            if (!properties.Labels.HasFlag(GridLabels.Rows))
            {
                return;
            }

            // Row labels sit just inside the left edge, padded by RowLabelXPadding in canvas
            // units, left-aligned at their line's y.
            var xOffset = left + RowLabelXPadding / view.ScaleFactor;
            var yOffset = (float)position;

            var transform = Matrix3x2.Translation(xOffset, yOffset);
            // The static row clip is grown by one font size at the top and two at the bottom for
            // the current label size.
            var adjustedRowLabelViewClip = new ViewClip(RowLabelViewClip.Left, RowLabelViewClip.Right,
                RowLabelViewClip.Top + properties.LabelFontSize, RowLabelViewClip.Bottom + properties.LabelFontSize * 2);
            var renderDescription = BuildLabelRenderDescription(properties, position, transform, adjustedRowLabelViewClip, isAlternateBrush, TextElementHorizontalAlignment.Left);

            _rowLabelRenderDescriptions.Add(renderDescription);
        }

        private void AddColumnLabelBackdrop(GridProperties properties, double maximumX, double bottom, View view)
        {
            // Needs Columns in both Labels and LabelBackdrop.
            if (!properties.Labels.HasFlag(GridLabels.Columns) || !properties.LabelBackdrop.HasFlag(GridLabels.Columns))
            {
                return;
            }

            // The band is a horizontal line whose stroke width is the label band height: font size
            // plus padding above and below.
            var backdropHeight = properties.LabelFontSize + ColumnLabelYPadding * 2;
            // It runs from the canvas point under render pixel (0, 0) to maximumX, centred half
            // the band height beyond bottom.
            var minimumX = view.GetCanvasPoint(new Vector2(0, 0)).X;
            var y = (float)bottom + backdropHeight / 2 / view.ScaleFactor;
            var a = new Vector2(minimumX, y);
            var b = new Vector2((float)maximumX, y);

            var renderElement = new RenderDescription(new GeometryElement(LineBuilder.Make(a, b, 0), _backgroundBrush,
                strokeWidth: backdropHeight, strokeWidthOptions: GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled))
            {
                // ZOrder one below LabelZOrder draws the band beneath the label text.
                Flags = RenderDescriptionFlags.IgnoreTranslatingWhenPanning,
                ZOrder = properties.LabelZOrder - 1
            };

            _columnLabelRenderDescriptions.Add(renderElement);
        }

        private void AddRowLabelBackdrop(GridProperties properties, double maximumY, double left, List<double> positions, View view)
        {
            // An empty position list also returns, since First below needs at least one entry.
            if (!properties.Labels.HasFlag(GridLabels.Rows) || !properties.LabelBackdrop.HasFlag(GridLabels.Rows) || positions.Count == 0)
            {
                return;
            }

            // Only need to recalc this when zooming
            if (!properties.UseOverdrawMultiplier || _lastRowLabelBackdropWidth == 0)
            {
                // With overdraw on, the measured width is cached after the first measure and
                // reused; without overdraw it is measured every build. The widest string is chosen
                // by character count of the values in the current culture, then measured with WPF
                // FormattedText at the canvas PixelsPerDip.
                var widestString = positions.Select(s => s.ToString(CultureInfo.CurrentCulture)).OrderByDescending(s => s.Length).First();
                var typeFace = new Typeface(new FontFamily(properties.LabelFontName), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
                var formattedText = new FormattedText(widestString, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeFace, properties.LabelFontSize, System.Windows.Media.Brushes.Transparent, _canvas.DpiScale.PixelsPerDip);
                _lastRowLabelBackdropWidth = formattedText.Width;
            }

            // The band is as wide as the widest label plus padding on each side, drawn as a
            // vertical line of that stroke width centred half its width right of left.
            var backdropWidth = (float)_lastRowLabelBackdropWidth + RowLabelXPadding * 2;
            var backdropHeight = properties.LabelFontSize + ColumnLabelYPadding * 2 - .2f;
            var x = (float)left + backdropWidth / 2 / view.ScaleFactor;
            // It runs from the canvas point at the bottom of the render target, offset by the band
            // height in canvas units, to maximumY.
            var minimumY = view.GetCanvasPoint(new Vector2(0, _canvas.RenderTarget.Size.Height)).Y;
            var a = new Vector2(x, minimumY + backdropHeight / view.ScaleFactor);
            var b = new Vector2(x, (float)maximumY);

            var renderElement = new RenderDescription(new GeometryElement(LineBuilder.Make(a, b, 0), _backgroundBrush,
                strokeWidth: backdropWidth, strokeWidthOptions: GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled))
            {
                Flags = RenderDescriptionFlags.IgnoreTranslatingWhenPanning,
                ZOrder = properties.LabelZOrder - 1
            };

            _rowLabelRenderDescriptions.Add(renderElement);
        }

        // If a label can't fit to the grid, what's calculated here is what entry to skip rendering a label on
        private int GetColumnLabelSkipCount(GridProperties properties, GridCellCalculator cellCalculator, View view)
        {
            // Measures the label for NewMinimum when it is negative, otherwise NewMaximum, with
            // LengthUnitsDigitCount decimals, as the representative label width.
            double stringProvider = cellCalculator.NewMinimum < 0 ? cellCalculator.NewMinimum : cellCalculator.NewMaximum;
            var typeFace = new Typeface(new FontFamily(properties.LabelFontName), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
            var formattedText = new FormattedText(stringProvider.ToString(string.Format("F{0}", properties.LengthUnitsDigitCount), CultureInfo.CurrentCulture),
                CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeFace, properties.LabelFontSize, System.Windows.Media.Brushes.Transparent, 1.0);

            // Cell width on screen: cell size in native units times ScaleFactor, divided by
            // PixelsPerDip to match text measured at 1.0.
            var cellSizeScaled = (LengthUnitsConverter.CurrentConverter?.ToNative(cellCalculator.CellSize) ?? cellCalculator.CellSize) * view.ScaleFactor / _canvas.DpiScale.PixelsPerDip;

            // Returns how many labels to leave out between drawn ones: text 50 wide on cells 20
            // wide gives ceil(2.5) - 1 = 2; text that fits gives 0.
            if (cellSizeScaled < formattedText.Width)
            {
                return (int)Math.Ceiling(formattedText.Width / cellSizeScaled) - 1;
            }

            return 0;
        }

        public void Build(GridProperties properties, Size2 renderSize, View view, CancellationToken cancellationToken)
        {
            // Clears the previous build first, so the early returns for null properties or
            // cancellation leave the builder empty.
            Dispose();

            if (properties == null || cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // View has no scaling, the Canvas that builds it will make sure it's scaled correctly for the current DpiScale mode
            view = new View(view.Transform, new DpiScale(1, 1), view.StrokeWidth, view.IsViewCulling);

            var renderRectangle = new RectangleF(0, 0, (float)renderSize.Width, (float)renderSize.Height);

            // Brush indices are resolved before any element is built, since the Add methods read
            // these fields.
            _backgroundBrush = GetBackgroundBrush(properties);

            _lineBrush = GetGridBrush(properties.LineProperties.Color);

            _originBrush = GetGridBrush(properties.OriginProperties.Color);

            _labelBrush = GetGridBrush(properties.LabelColor);

            _alternateLabelBrush = GetGridBrush(properties.AlternateLabelColor);

            // Calculate render-visible horizontal and vertical canvas bounds
            (Vector2 renderTopLeft, Vector2 renderBottomRight) = view.GetCanvasBounds(renderRectangle);

            // Min and Max keep the bounds correct whichever corner has the larger coordinate.
            double minimumX = Math.Min(renderTopLeft.X, renderBottomRight.X);
            double maximumX = Math.Max(renderTopLeft.X, renderBottomRight.X);
            double minimumY = Math.Min(renderTopLeft.Y, renderBottomRight.Y);
            double maximumY = Math.Max(renderTopLeft.Y, renderBottomRight.Y);

            // Square the visible range so both axes use the same cell size
            var viewWidth = maximumX - minimumX;
            var viewHeight = maximumY - minimumY;
            // Half the size difference: a 200 by 100 view gives 50, added to both ends of the
            // shorter axis so both axes span 200 around the same centre.
            double centeringDelta = Math.Abs((double)viewWidth - viewHeight) / 2.0;

            if (viewWidth > viewHeight)
            {
                minimumY -= centeringDelta;
                maximumY += centeringDelta;
            }
            else
            {
                minimumX -= centeringDelta;
                maximumX += centeringDelta;
            }

            // Bounds move into display units here; cells are stepped in these units and each
            // position is converted back with ToNative.
            minimumX = LengthUnitsConverter.CurrentConverter?.FromNative(minimumX) ?? minimumX;
            maximumX = LengthUnitsConverter.CurrentConverter?.FromNative(maximumX) ?? maximumX;
            minimumY = LengthUnitsConverter.CurrentConverter?.FromNative(minimumY) ?? minimumY;
            maximumY = LengthUnitsConverter.CurrentConverter?.FromNative(maximumY) ?? maximumY;

            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // If Vertical flag is set, the grid has vertical lines
            if (properties.LineProperties.Options.HasFlag(GridLineOptions.Vertical))
            {
                // Picks the cell size for this X range and snaps its bounds outward to whole
                // cells.
                var cellCalculator = new GridCellCalculator(properties, minimumX, maximumX, view);
                // With overdraw the snapped range is enlarged, and the enlarged length, converted
                // to native, also sets how long every column line is.
                var (newMinimum, newMaximum, newLength) = ExpandGridRange(cellCalculator.NewMinimum, cellCalculator.NewMaximum, properties.UseOverdrawMultiplier);
                var (newLineY, newMaximumLineY) = ExtendColumnLine(renderTopLeft.Y, renderBottomRight.Y, LengthUnitsConverter.CurrentConverter?.ToNative(newLength) ?? newLength, properties.UseOverdrawMultiplier);

                int skipCount = GetColumnLabelSkipCount(properties, cellCalculator, view);
                int skipState = 0;
                // Only used when labels are skipped: it starts true and flips after each drawn
                // label, so alternation then follows drawn order, not position.
                bool useAlternateLabelBrush = true;

                // Positions accumulate by repeated addition, so each is rounded to
                // PositionRoundingDigits to absorb floating-point residue before use.
                for (var i = newMinimum; i <= newMaximum; i += cellCalculator.CellSize)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        // Discards the partly built grid before returning.
                        Dispose();
                        return;
                    }

                    var lineValueRounded = Math.Round(i, PositionRoundingDigits);
                    var lineValueRoundedNative = LengthUnitsConverter.CurrentConverter?.ToNative(lineValueRounded) ?? lineValueRounded;

                    // Without overdraw, lines outside the visible X range in native units are
                    // skipped; with overdraw every stepped line is kept.
                    if (!properties.UseOverdrawMultiplier &&
                        (lineValueRoundedNative < renderTopLeft.X ||
                         lineValueRoundedNative > renderBottomRight.X))
                    {
                        continue;
                    }

                    // Positions within OriginEpsilon of zero count as the origin and are set to
                    // exactly 0, so residue such as 0.0004 still gets origin styling and prints as
                    // 0.
                    bool isOriginLine = Math.Abs(lineValueRoundedNative) < OriginEpsilon;

                    if (isOriginLine)
                    {
                        lineValueRoundedNative = 0.0f;
                    }

                    AddColumnLine(properties, lineValueRoundedNative, newLineY, newMaximumLineY, isOriginLine);

                    // When labels fit, every line is labelled and alternation depends on the
                    // position.
                    if (skipCount == 0)
                    {
                        useAlternateLabelBrush = GetAlternateBrushState(properties, GridLabels.Columns, lineValueRounded, cellCalculator.CellSize);
                        AddColumnLabel(properties, lineValueRoundedNative, renderBottomRight.Y, view, useAlternateLabelBrush);
                    }
                    else
                    {
                        // Otherwise a label is drawn once skipState exceeds skipCount and the
                        // counter restarts; with skipCount 2 the first three lines stay bare, the
                        // fourth is labelled, then every third line after it.
                        if (skipState > skipCount)
                        {
                            AddColumnLabel(properties, lineValueRoundedNative, renderBottomRight.Y, view, useAlternateLabelBrush);
                            useAlternateLabelBrush = !useAlternateLabelBrush;
                            skipState = 0;
                        }

                        skipState++;
                    }
                }

                // The column band extends to the expanded maximum, converted back to native units.
                AddColumnLabelBackdrop(properties, LengthUnitsConverter.CurrentConverter?.ToNative(newMaximum) ?? newMaximum, renderBottomRight.Y, view);

                // Writes cell size and snapped minimum back into the shared properties in native
                // units; when horizontal lines are also built, their cell size overwrites this
                // one.
                properties.CellSize = LengthUnitsConverter.CurrentConverter?.ToNative(cellCalculator.CellSize) ?? cellCalculator.CellSize;
                properties.MinimumX = LengthUnitsConverter.CurrentConverter?.ToNative(cellCalculator.NewMinimum) ?? cellCalculator.NewMinimum;
            }

            // If Horizontal flag is set, the grid has horizontal lines
            if (properties.LineProperties.Options.HasFlag(GridLineOptions.Horizontal))
            {
                // Repeats the column pass along Y, except that row labels are never skipped and
                // alternation is always position-based.
                var cellCalculator = new GridCellCalculator(properties, minimumY, maximumY, view);
                // Collects every emitted row position in native units for sizing the row backdrop.
                var alternatingLabelsTest = new List<double>();
                var (newMinimum, newMaximum, newLength) = ExpandGridRange(cellCalculator.NewMinimum, cellCalculator.NewMaximum, properties.UseOverdrawMultiplier);
                var (newLineX, newMaximumLineX) = ExtendRowLine(renderTopLeft.X, renderBottomRight.X, LengthUnitsConverter.CurrentConverter?.ToNative(newLength) ?? newLength, properties.UseOverdrawMultiplier);

                for (var i = newMinimum; i <= newMaximum; i += cellCalculator.CellSize)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        Dispose();
                        return;
                    }

                    var lineValueRounded = Math.Round(i, PositionRoundingDigits);
                    var lineValueRoundedNative = LengthUnitsConverter.CurrentConverter?.ToNative(lineValueRounded) ?? lineValueRounded;

                    // This test treats renderTopLeft.Y as the upper bound and renderBottomRight.Y
                    // as the lower one.
                    if (!properties.UseOverdrawMultiplier &&
                        (lineValueRoundedNative > renderTopLeft.Y ||
                         lineValueRoundedNative < renderBottomRight.Y))
                    {
                        continue;
                    }

                    bool isOriginLine = Math.Abs(lineValueRoundedNative) < OriginEpsilon;

                    if (isOriginLine)
                    {
                        lineValueRoundedNative = 0.0f;
                    }

                    bool useAlternateLabelBrush = GetAlternateBrushState(properties, GridLabels.Rows, lineValueRounded, cellCalculator.CellSize);
                    AddRowLine(properties, lineValueRoundedNative, newLineX, newMaximumLineX, isOriginLine);

                    AddRowLabel(properties, lineValueRoundedNative, renderTopLeft.X, view, useAlternateLabelBrush);

                    alternatingLabelsTest.Add(lineValueRoundedNative);
                }

                // The collected positions are converted back to display units so the band width is
                // measured from the same values the labels print.
                AddRowLabelBackdrop(properties, LengthUnitsConverter.CurrentConverter?.ToNative(newMaximum) ?? newMaximum, renderTopLeft.X, alternatingLabelsTest.Select(s => LengthUnitsConverter.CurrentConverter?.FromNative(s) ?? s).ToList(), view);

                properties.CellSize = LengthUnitsConverter.CurrentConverter?.ToNative(cellCalculator.CellSize) ?? cellCalculator.CellSize;
                properties.MinimumY = LengthUnitsConverter.CurrentConverter?.ToNative(cellCalculator.NewMinimum) ?? cellCalculator.NewMinimum;
            }

            // IsFinishedBuilding is set only when at least one direction is enabled and the build
            // ran to the end without being cancelled.
            if (properties.LineProperties.Options.HasFlag(GridLineOptions.Vertical) || properties.LineProperties.Options.HasFlag(GridLineOptions.Horizontal))
            {
                properties.IsFinishedBuilding = true;
            }
        }

        /// <summary>
        /// Disposes each stored description with DisposeUnsafe and empties the lists; Build calls
        /// it first and on cancellation mid-loop, and once the lists are empty further calls do
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if (_lineRenderDescriptions.Any())
            {
                _lineRenderDescriptions.ForEach(d => d.DisposeUnsafe());
                _lineRenderDescriptions.Clear();
            }

            if (_columnLabelRenderDescriptions.Any())
            {
                _columnLabelRenderDescriptions.ForEach(d => d.DisposeUnsafe());
                _columnLabelRenderDescriptions.Clear();
            }

            if (_rowLabelRenderDescriptions.Any())
            {
                _rowLabelRenderDescriptions.ForEach(d => d.DisposeUnsafe());
                _rowLabelRenderDescriptions.Clear();
            }
        }
    }
}
