using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Geometry;
using DrawingFont = System.Drawing.Font;
using PlotFont = Quaneren.Core.Entities.Text.Font;

namespace Quaneren.Core.Entities
{
    /// <summary>
    /// Single-line text drawn with the built-in plot font. Center is the middle of the text and
    /// Height the height of an upper-case letter; the font has upper-case glyphs only, so lower
    /// case is plotted in upper case.
    /// </summary>
    [Serializable]
    [Obfuscation(Exclude = true)]
    [DataContract(Name = "Text", Namespace = "http://quaneren.com/xml/entities")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class TextEntity : DiscreteEntity, IDiscreteTextEntity
    {
        [DataMember(Name = "Text")]
        private readonly string _text;

        [DataMember(Name = "Height")]
        private double _height;

        /// <summary>
        /// Extra space between characters, as a fraction of the height.
        /// </summary>
        [DataMember(Name = "Spacing")]
        private readonly double _spacing;

        [NonSerialized]
        private ReadOnlyCollection<ContinuousEntity> _primitives;

        public TextEntity(Layer layer, ReadOnlyCollection<Layer> secondaryLayers, Point2d center, double rotation,
                          string text, double height = 1.0, double spacing = 0.0, int order = -1, Guid? persistentId = null,
                          string partTemplateId = null)
            : base(layer, secondaryLayers, center, rotation, order, persistentId, partTemplateId)
        {
            _text = text ?? string.Empty;
            _height = height;
            _spacing = spacing;
        }

        public TextEntity(TextEntity entity)
            : this(entity.Layer, entity.SecondaryLayers, entity.Center, entity.Rotation, entity.Text, entity.Height,
                   entity.Spacing, entity.Order, entity.PersistentId, entity.PartTemplateId)
        {
        }

        public string Text => _text;

        public double Height => _height;

        public double Spacing => _spacing;

        public double GetTextHeight() => _height;

        public DrawingFont PrintedFont => null;

        public Point2d PrintedScaleFactor => new Point2d(1.0, 1.0);

        public PrintLayout PrintLayout => PrintLayout.Text;

        private string DebuggerDisplay => $"<Text \"{_text}\" Height:{_height} Center:{Center}>";

        #region Primitives

        /// <summary>
        /// The glyph strokes of the text in the plot font, scaled to the height and centred on the
        /// origin, on the given layer. Characters the font lacks take the width of a space.
        /// </summary>
        public static IEnumerable<ContinuousEntity> GetPrimitives(string text, double height, Layer layer, double spacing = 0.0)
        {
            var font = PlotFont.GetDefault();
            var glyphs = new List<ContinuousEntity>();
            var x = 0.0;
            foreach (var c in text ?? string.Empty)
            {
                var character = font.GetCharacter(char.ToUpperInvariant(c)) ?? font.GetCharacter(' ');
                var tm = new Transform2d();
                tm.Scale(height, height);
                tm.Translate(x, 0);
                foreach (var entity in character?.Entities.OfType<ContinuousEntity>() ?? Enumerable.Empty<ContinuousEntity>())
                {
                    var glyph = (ContinuousEntity)entity.With(layer: layer, secondaryLayers: ContinuousEntity.EmptySecondaryLayerCollection, persistentId: Guid.NewGuid());
                    glyph.Transform(tm);
                    glyphs.Add(glyph);
                }
                x += ((character?.Width ?? 0.0) + spacing) * height;
            }

            if (!glyphs.Any())
            {
                return glyphs;
            }

            // The glyphs stand on the base line; the whole text is moved so its middle is at the
            // origin.
            var toCenter = new Transform2d();
            toCenter.Translate(-(x - spacing * height) / 2, -height / 2);
            foreach (var glyph in glyphs)
            {
                glyph.Transform(toCenter);
            }
            return glyphs;
        }

        public override IEnumerable<ContinuousEntity> Primitives
            => _primitives ?? (_primitives = GetPrimitives(_text, _height, Layer, _spacing).ToList().AsReadOnly());

        /// <summary>
        /// The width GetPrimitives lays the text out in: the advances of the characters, with the
        /// spacing between them but not after the last one.
        /// </summary>
        private static double GetWidth(string text, double height, double spacing = 0.0)
        {
            var font = PlotFont.GetDefault();
            var x = 0.0;
            foreach (var c in text ?? string.Empty)
            {
                var character = font.GetCharacter(char.ToUpperInvariant(c)) ?? font.GetCharacter(' ');
                x += ((character?.Width ?? 0.0) + spacing) * height;
            }
            return string.IsNullOrEmpty(text) ? 0.0 : x - spacing * height;
        }

        /// <summary>
        /// The start of the base line: the corner left of and below the middle by half the width and
        /// half the height, turned with the text.
        /// </summary>
        public Point2d LowerLeftCorner => Center + new Point2d(-GetWidth(_text, _height, _spacing) / 2, -_height / 2).Rotate(Rotation);

        /// <summary>
        /// For text whose Center was given as the start of its base line (as some file formats store
        /// it): the same text with Center moved to its middle, so LowerLeftCorner lands on that point.
        /// </summary>
        public static TextEntity TranslateCenterPointFromBaselinePoint(TextEntity entity)
        {
            var toMiddle = new Point2d(GetWidth(entity.Text, entity.Height, entity.Spacing) / 2, entity.Height / 2).Rotate(entity.Rotation);
            return entity.With(center: entity.Center + toMiddle);
        }

        #endregion

        public override bool Transform(ITransform2d tm)
        {
            base.Transform(tm);
            if (tm.IsResizeTransform())
            {
                _height = tm.Resize(_height);
            }
            _primitives = null;
            _absolutePrimitives = null;
            _bounds = null;
            RaisePropertyChanged();
            return true;
        }

        protected override bool IsValidWithMinimum(double minimumLength) => !string.IsNullOrWhiteSpace(_text) && _height >= minimumLength;

        #region Conversions

        /// <summary>
        /// One text per character (blanks left out), each with its own new id, centred where that
        /// character stands in this text, so the characters keep their places.
        /// </summary>
        public IEnumerable<Entity> ToCharacterEntities()
        {
            var font = PlotFont.GetDefault();
            var result = new List<Entity>();
            var x = -GetWidth(_text, _height, _spacing) / 2;
            foreach (var c in _text ?? string.Empty)
            {
                var character = font.GetCharacter(char.ToUpperInvariant(c)) ?? font.GetCharacter(' ');
                var advance = (character?.Width ?? 0.0) * _height;
                if (!char.IsWhiteSpace(c))
                {
                    result.Add(With(center: Center + new Point2d(x + advance / 2, 0).Rotate(Rotation), textString: c.ToString(), persistentId: Guid.NewGuid()));
                }
                x += advance + _spacing * _height;
            }
            return result;
        }

        public BarcodeEntity ToBarcodeEntity(Layer layer, Guid? persistentId = null)
            => new BarcodeEntity(layer, SecondaryLayers, Center, Rotation, Text, Height, false, Order, persistentId ?? PersistentId, PartTemplateId);

        /// <summary>
        /// Height is taken as inches and turned into points for the system font, as BarcodeEntity
        /// does.
        /// </summary>
        public FontEntity ToFontEntity(Layer layer, Guid? persistentId = null)
            => new FontEntity(layer, SecondaryLayers, Center, Rotation, Text, new DrawingFont("Arial", (float)(Height * 72.0)),
                              new Point2d(1.0, 1.0), true, null, Order, persistentId ?? PersistentId, PartTemplateId);

        #endregion

        #region Clone and With

        public override Entity Clone() => new TextEntity(this);

        protected override Entity MakeClonedEntity(Guid persistentId) => With(persistentId: persistentId);

        public override DiscreteEntity WithCenter(Point2d center) => With(center: center);

        public override DiscreteEntity WithRotation(double rotation) => With(rotation: rotation);

        public TextEntity WithText(string text) => With(textString: text);

        public TextEntity WithHeight(double height) => With(height: height);

        public override Entity With(Layer layer = null, ReadOnlyCollection<Layer> secondaryLayers = null, int? order = null,
                                    Guid? persistentId = null, string partTemplateId = null)
            => With(layer, secondaryLayers, null, null, null, null, null, order, persistentId, partTemplateId);

        public override DiscreteEntity With(Point2d? center = null, double? rotation = null)
            => With(null, null, center, rotation);

        public TextEntity With(Layer layer = null, ReadOnlyCollection<Layer> secondaryLayers = null, Point2d? center = null,
                               double? rotation = null, string textString = null, double? height = null, double? spacing = null,
                               int? order = null, Guid? persistentId = null, string partTemplateId = null)
            => new TextEntity(layer ?? Layer, secondaryLayers ?? SecondaryLayers, center ?? Center, rotation ?? Rotation,
                              textString ?? Text, height ?? Height, spacing ?? Spacing, order ?? Order,
                              persistentId ?? PersistentId, partTemplateId ?? PartTemplateId);

        #endregion
    }
}
