/*
 * Turns a string in a system font into closed polyline outlines and keeps them as a stretched,
 * centred entity. GetPrimitives asks GDI+ for the glyph outlines in points, flattens them, flips y
 * and centres them on the origin. Primitives then scales them to inches by ScaleFactor times
 * AbsoluteScale and caches the result until Transform clears it. The With family builds new
 * entities instead of editing this one; Transform is the one method that changes the scale factor
 * in place. ToCharacterEntities splits the text into one entity per visible character by adding
 * the characters to a path one prefix at a time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Entities
{
    /// <summary>
    /// Text drawn as the outlines of a system font. The outlines are built from the font at its
    /// size in points and shown in inches (72 points to the inch), stretched by ScaleFactor and by
    /// AbsoluteScale, which keeps older drawings at their stored size.
    /// </summary>
    [Serializable]
    [Obfuscation(Exclude = true)]
    [DataContract(Name = "Font", Namespace = "http://quaneren.com/xml/entities")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class FontEntity : DiscreteEntity, IDiscreteTextEntity
    {
        /// <summary>
        /// GetPrimitives uses SizeInPoints as the em size, so the path is in points and dividing by
        /// this gives inches: a 36 pt font at scale 1 is 0.5 inch high.
        /// </summary>
        private const double PointsPerInch = 72.0;

        [DataMember(Name = "Text")]
        private readonly string _text;

        [DataMember(Name = "Font")]
        private readonly Font _font;

        [DataMember(Name = "ScaleFactor")]
        private Point2d _scaleFactor;

        [DataMember(Name = "MaintainAspectRatio")]
        private readonly bool _maintainAspectRatio;

        [DataMember(Name = "AbsoluteScale")]
        private Point2d _absoluteScale;

        [NonSerialized]
        private ReadOnlyCollection<ContinuousEntity> _primitives;

        public FontEntity(Layer layer, ReadOnlyCollection<Layer> secondaryLayers, Point2d center, double rotation, string text,
                          Font font, Point2d scaleFactor, bool maintainAspectRatio, Point2d? absoluteScale = null,
                          int order = -1, Guid? persistentId = null, string partTemplateId = null,
                          IEnumerable<ContinuousEntity> absolutePrimitives = null)
            : base(layer, secondaryLayers, center, rotation, order, persistentId, partTemplateId)
        {
            // Null text is stored as empty, so Text is never null and the outlines come out empty.
            _text = text ?? string.Empty;
            _font = font;
            _scaleFactor = scaleFactor;
            _maintainAspectRatio = maintainAspectRatio;
            // Without an absolute scale the outlines are not stretched beyond ScaleFactor.
            _absoluteScale = absoluteScale ?? new Point2d(1.0, 1.0);
            // The outlines given are copied into a read-only list; null stays null.
            _absolutePrimitives = absolutePrimitives?.ToList().AsReadOnly();
        }

        /// <summary>
        /// The absolute primitives are not passed on, so the copy starts with none.
        /// </summary>
        public FontEntity(FontEntity entity)
            : this(entity.Layer, entity.SecondaryLayers, entity.Center, entity.Rotation, entity.Text, entity.Font,
                   entity.ScaleFactor, entity.MaintainAspectRatio, entity.AbsoluteScale, entity.Order, entity.PersistentId,
                   entity.PartTemplateId)
        {
        }

        public string Text => _text;

        public Font Font => _font;

        public Point2d ScaleFactor => _scaleFactor;

        public bool MaintainAspectRatio => _maintainAspectRatio;

        public Point2d AbsoluteScale => _absoluteScale;

        /// <summary>
        /// Font size in inches, stretched like the outlines.
        /// </summary>
        public double Height => _font.SizeInPoints / PointsPerInch * _scaleFactor.Y * _absoluteScale.Y;

        /// <summary>
        /// Width of the drawn text.
        /// </summary>
        public double Width => Primitives.Any() ? new RectangularBounds(Primitives).Width : 0.0;

        public double GetTextHeight() => Height;

        public Font PrintedFont => _font;

        public Point2d PrintedScaleFactor => new Point2d(_scaleFactor.X * _absoluteScale.X, _scaleFactor.Y * _absoluteScale.Y);

        public PrintLayout PrintLayout => PrintLayout.Text;

        private string DebuggerDisplay => $"<Font \"{_text}\" {_font?.Name} {_font?.SizeInPoints}pt Center:{Center}>";

        /// <summary>
        /// Both scales must be finite and above zero.
        /// </summary>
        public bool IsScaleFactorValid()
        {
            // NaN fails the greater-than-zero tests in IsValidScale, so it is rejected along with
            // zero, negative and infinite values.
            return IsValidScale(_scaleFactor) && IsValidScale(_absoluteScale);
        }

        private static bool IsValidScale(Point2d scale)
        {
            return scale.X > 0 && scale.Y > 0 && !double.IsInfinity(scale.X) && !double.IsInfinity(scale.Y);
        }

        #region Primitives

        /// <summary>
        /// The closed outlines of the text in the font, in points, centred on the origin with y up.
        /// </summary>
        public static IEnumerable<ContinuousEntity> GetPrimitives(Layer layer, ReadOnlyCollection<Layer> secondaryLayers, string text, Font font)
        {
            // Each outline collects the points of one GDI+ subpath, in order.
            var outlines = new List<Poly2d>();
            if (string.IsNullOrEmpty(text) || font == null)
            {
                return new List<ContinuousEntity>();
            }

            using (var path = new GraphicsPath())
            {
                // GenericTypographic lays out the string without the extra padding of the default
                // format, so the bounds fit the glyphs.
                path.AddString(text, font.FontFamily, (int)font.Style, font.SizeInPoints, new PointF(0, 0), StringFormat.GenericTypographic);
                // Flattening turns the Bézier pieces into straight segments that stay within 0.05
                // points of the curve, so every outline is a plain polyline.
                path.Flatten(new Matrix(), 0.05f);
                // A string with only blanks can give a path with no points.
                if (path.PointCount == 0)
                {
                    return new List<ContinuousEntity>();
                }

                var points = path.PathPoints;
                var types = path.PathTypes;
                Poly2d current = null;
                for (var i = 0; i < points.Length; i++)
                {
                    // The mask keeps only the Start, Line or Bezier kind and strips flags such as
                    // CloseSubpath, which is tested separately below.
                    var type = (PathPointType)(types[i] & (byte)PathPointType.PathTypeMask);
                    // GDI+ has y down; the drawing has y up.
                    var point = new Point2d(points[i].X, -points[i].Y);
                    // A new outline starts at each Start point, and also at any point that follows
                    // a closed outline, because current is reset to null there.
                    if (type == PathPointType.Start || current == null)
                    {
                        current = new Poly2d { point };
                        outlines.Add(current);
                    }
                    else
                    {
                        current.Add(point);
                    }

                    // Resetting current after the close keeps the next point from being added to a
                    // finished outline.
                    if ((types[i] & (byte)PathPointType.CloseSubpath) != 0)
                    {
                        current.Close();
                        current = null;
                    }
                }
            }

            // Single-point outlines have no extent and are dropped.
            var result = outlines.Where(o => o.Count > 1)
                .Select(o => (ContinuousEntity)new PolyEntity(layer, secondaryLayers ?? ContinuousEntity.EmptySecondaryLayerCollection, o))
                .ToList();
            if (!result.Any())
            {
                return result;
            }

            // The outlines move so the middle of their joint bounds sits at the origin; bounds
            // from x 0 to 100 and y -40 to 0 have their centre at (50, -20), so everything moves
            // by (-50, 20).
            var toCenter = new Transform2d();
            toCenter.Translate(-new RectangularBounds(result).Center);
            foreach (var outline in result)
            {
                outline.Transform(toCenter);
            }
            return result;
        }

        /// <summary>
        /// The outlines in inches, stretched by the scale factor and the absolute scale.
        /// </summary>
        public override IEnumerable<ContinuousEntity> Primitives
        {
            get
            {
                // The outlines are built once and reused until Transform sets the cache back to
                // null.
                if (_primitives == null)
                {
                    var tm = new Transform2d();
                    // Only scaling is applied here; Center and Rotation are not folded in. With
                    // scale (2, 1) and absolute scale (1, 1), a 72 point wide glyph becomes 2
                    // inches wide and 1 inch per 72 points high.
                    tm.Scale(_scaleFactor.X * _absoluteScale.X / PointsPerInch, _scaleFactor.Y * _absoluteScale.Y / PointsPerInch);
                    var primitives = GetPrimitives(Layer, SecondaryLayers, _text, _font).ToList();
                    foreach (var primitive in primitives)
                    {
                        primitive.Transform(tm);
                    }
                    _primitives = primitives.AsReadOnly();
                }
                return _primitives;
            }
        }

        #endregion

        /// <summary>
        /// A resizing transform stretches the text by changing its scale factor.
        /// </summary>
        public override bool Transform(ITransform2d tm)
        {
            // The base class handles the rest of the transform; the text only keeps its scale
            // factor in step with any resizing.
            base.Transform(tm);
            if (tm.IsResizeTransform())
            {
                // Resize(1.0) gives the length a unit becomes under the transform, and both axes
                // are multiplied by it: a factor of 2 turns (1, 0.5) into (2, 1).
                var factor = tm.Resize(1.0);
                _scaleFactor = new Point2d(_scaleFactor.X * factor, _scaleFactor.Y * factor);
            }
            // The caches are cleared so that Primitives, Width and the bounds are rebuilt with the
            // new scale.
            _primitives = null;
            _absolutePrimitives = null;
            _bounds = null;
            RaisePropertyChanged();
            return true;
        }

        protected override bool IsValidWithMinimum(double minimumLength)
        {
            // The minimum length plays no part: the text is valid when it has a visible character,
            // a font and valid scales.
            return !string.IsNullOrWhiteSpace(_text) && _font != null && IsScaleFactorValid();
        }

        #region Conversions

        public TextEntity ToTextEntity(Layer layer, Guid? persistentId = null)
            => new TextEntity(layer, SecondaryLayers, Center, Rotation, Text, Height, 0.0, Order, persistentId ?? PersistentId, PartTemplateId);

        public BarcodeEntity ToBarcodeEntity(Layer layer, Guid? persistentId = null)
            => new BarcodeEntity(layer, SecondaryLayers, Center, Rotation, Text, Height, false, Order, persistentId ?? PersistentId, PartTemplateId);

        /// <summary>
        /// One font text per character (blanks left out), each with its own new id, centred where
        /// that character's outlines stand in this text.
        /// </summary>
        public IEnumerable<Entity> ToCharacterEntities()
        {
            var result = new List<Entity>();
            // Null or empty text, or no font, gives no characters.
            if (string.IsNullOrEmpty(_text) || _font == null)
            {
                return result;
            }

            // The outlines of each character are the figures the path gains when that character
            // is added to the text before it (the layout keeps the earlier characters in place).
            var figureBounds = new List<RectangleF>();
            RectangleF textBounds;
            using (var path = new GraphicsPath())
            {
                // The whole text is laid out once to get the centre that each character's offset
                // is measured from.
                path.AddString(_text, _font.FontFamily, (int)_font.Style, _font.SizeInPoints, new PointF(0, 0), StringFormat.GenericTypographic);
                textBounds = path.GetBounds();
            }

            var figuresBefore = 0;
            // Each pass lays out the first i + 1 characters, so the path holds every earlier
            // character and the new one.
            for (var i = 0; i < _text.Length; i++)
            {
                using (var path = new GraphicsPath())
                {
                    path.AddString(_text.Substring(0, i + 1), _font.FontFamily, (int)_font.Style, _font.SizeInPoints, new PointF(0, 0), StringFormat.GenericTypographic);
                    var figures = new List<RectangleF>();
                    using (var iterator = new GraphicsPathIterator(path))
                    using (var figure = new GraphicsPath())
                    {
                        // NextSubpath copies one figure at a time into figure, and its bounds are
                        // kept in path order.
                        while (iterator.NextSubpath(figure, out _) > 0)
                        {
                            figures.Add(figure.GetBounds());
                        }
                    }

                    // Figures beyond those of the shorter prefix belong to character i: if the
                    // previous prefix had 1 figure and this one has 3, figures 2 and 3 are taken.
                    var own = figures.Skip(figuresBefore).ToList();
                    // The count is updated before blanks are skipped, so a blank does not move the
                    // split for the characters after it.
                    figuresBefore = figures.Count;
                    if (char.IsWhiteSpace(_text[i]) || own.Count == 0)
                    {
                        continue;
                    }

                    var left = own.Min(b => b.Left);
                    var right = own.Max(b => b.Right);
                    var top = own.Min(b => b.Top);
                    var bottom = own.Max(b => b.Bottom);
                    // In points from the middle of the whole text, y up as in GetPrimitives.
                    var offset = new Point2d((left + right) / 2.0 - (textBounds.Left + textBounds.Right) / 2.0,
                                             -((top + bottom) / 2.0 - (textBounds.Top + textBounds.Bottom) / 2.0));
                    // The offset is scaled to inches in the same way as Primitives; 36 points at
                    // scale 1 is 0.5 inch.
                    var scaled = new Point2d(offset.X * _scaleFactor.X * _absoluteScale.X / PointsPerInch,
                                             offset.Y * _scaleFactor.Y * _absoluteScale.Y / PointsPerInch);
                    // The offset is rotated with the text before it is added to Center, so at a
                    // rotation of a quarter turn an offset of (0.5, 0) becomes (0, 0.5).
                    result.Add(With(center: Center + scaled.Rotate(Rotation), text: _text[i].ToString(), persistentId: Guid.NewGuid()));
                }
            }
            return result;
        }

        #endregion

        #region Clone and With

        public override Entity Clone() => new FontEntity(this);

        protected override Entity MakeClonedEntity(Guid persistentId) => With(persistentId: persistentId);

        public override DiscreteEntity WithCenter(Point2d center) => With(center: center);

        public override DiscreteEntity WithRotation(double rotation) => With(rotation: rotation);

        public FontEntity WithText(string text) => With(text: text);

        /// <summary>
        /// Only the family changes; the size, style and unit of the font stay as they are.
        /// </summary>
        public FontEntity WithFontFamilyName(string fontFamilyName)
            => With(font: new Font(fontFamilyName, _font.Size, _font.Style, _font.Unit));

        public FontEntity WithFontStyle(FontStyle fontStyle)
            => With(font: new Font(_font.FontFamily, _font.Size, fontStyle, _font.Unit));

        /// <summary>
        /// Size is in the font's own unit, and a size that differs by less than float.Epsilon
        /// returns this same entity.
        /// </summary>
        public FontEntity WithFontSize(double fontSize)
            => Math.Abs(fontSize - _font.Size) < float.Epsilon ? this : With(font: new Font(_font.FontFamily, (float)fontSize, _font.Style, _font.Unit));

        /// <summary>
        /// The font size is scaled so Height becomes the given height; the scale factors stay.
        /// </summary>
        public FontEntity WithHeight(double height)
            => Height > 0 ? WithFontSize(_font.Size * height / Height) : this;

        /// <summary>
        /// The horizontal scale factor is scaled so Width becomes the given width; the height stays.
        /// </summary>
        public FontEntity WithWidth(double width)
            => Width > 0 ? With(scaleFactor: new Point2d(_scaleFactor.X * width / Width, _scaleFactor.Y)) : this;

        public override Entity With(Layer layer = null, ReadOnlyCollection<Layer> secondaryLayers = null, int? order = null,
                                    Guid? persistentId = null, string partTemplateId = null)
            => With(layer, secondaryLayers, order: order, persistentId: persistentId, partTemplateId: partTemplateId);

        /// <summary>
        /// The two nulls make this call resolve to the full With below.
        /// </summary>
        public override DiscreteEntity With(Point2d? center = null, double? rotation = null)
            => With(null, null, center, rotation);

        /// <summary>
        /// A null argument keeps the current value, but absolutePrimitives is passed as given, so
        /// it is null unless the caller supplies it.
        /// </summary>
        public FontEntity With(Layer layer = null, ReadOnlyCollection<Layer> secondaryLayers = null, Point2d? center = null,
                               double? rotation = null, string text = null, Font font = null, Point2d? scaleFactor = null,
                               bool? maintainAspectRatio = null, Point2d? absoluteScale = null,
                               IEnumerable<ContinuousEntity> absolutePrimitives = null, int? order = null,
                               Guid? persistentId = null, string partTemplateId = null)
            => new FontEntity(layer ?? Layer, secondaryLayers ?? SecondaryLayers, center ?? Center, rotation ?? Rotation,
                              text ?? Text, font ?? Font, scaleFactor ?? ScaleFactor, maintainAspectRatio ?? MaintainAspectRatio,
                              absoluteScale ?? AbsoluteScale, order ?? Order, persistentId ?? PersistentId,
                              partTemplateId ?? PartTemplateId, absolutePrimitives);

        #endregion
    }
}
