/*
 * Holds text in a system font as glyph outline entities, which are built once at construction from
 * the text, family, style and height. FromPsxml is the public way in: it returns null unless the
 * named family exists under exactly that name (ignoring case) and supports the style. Bounds are
 * the glyph bounds taken through RenderTransform (x-stretch, then rotation), and hit testing uses
 * that box widened by the radius. Transform moves the outline entities but leaves rotation, height
 * and scale unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using Quaneren.Mathematics;

namespace Quaneren.Core
{
    /// <summary>
    /// Text in a system font: its glyph outlines (Entities) are kept in the font's own frame and
    /// placed by RenderTransform (stretched by XScaleFactor, then turned by Rotation).
    /// </summary>
    [Serializable]
    public class FontEntity : Entity
    {
        private string _text;
        private Font _font;
        private double _rotation;
        private double _height;
        private double _xScale;
        private EntityCollection _entities;
        [NonSerialized] private Handle[] _handles;

        private FontEntity(string text, Font font, double rotation, double height, double xScale)
        {
            _text = text;
            _font = font;
            _rotation = rotation;
            _height = height;
            _xScale = xScale;
            // The text, font, height and scale have no setters, so these outlines never need
            // rebuilding.
            _entities = Glyphs.Outline(text, font.FontFamily, font.Style, height, 0);
        }

        public FontEntity(FontEntity ent)
            : base(ent)
        {
            _text = ent._text;
            // The Font object is shared with the source; only the outline entities are cloned.
            _font = ent._font;
            _rotation = ent._rotation;
            _height = ent._height;
            _xScale = ent._xScale;
            _entities = new EntityCollection();
            foreach (Entity e in ent._entities)
                _entities.Add(e.Clone());
        }

        /// <summary>The entity for text read from PSXML; null when the font face is not on this system.</summary>
        public static FontEntity FromPsxml(string text, string face, FontStyle style, double rotation, double height, double xScale)
        {
            FontFamily family;
            try
            {
                family = new FontFamily(face);
            }
            catch (ArgumentException)
            {
                return null;
            }
            // Rejects a family whose name differs from the requested face, as well as one lacking
            // the requested style.
            if (!string.Equals(family.Name, face, StringComparison.OrdinalIgnoreCase) || !family.IsStyleAvailable(style))
                return null;
            // A Font needs a positive size, so the size is floored at 0.01 (height 0 gives 0.01);
            // the outlines still get the unfloored height.
            return new FontEntity(text, new Font(family, (float)Math.Max(height, 0.01), style), rotation, height, xScale);
        }

        [Category("Data")]
        public string Text
        {
            get { return _text; }
        }

        [Browsable(false)]
        public Font Font
        {
            get { return _font; }
        }

        [Category("Data")]
        public double Rotation
        {
            get { return _rotation; }
        }

        [Category("Data")]
        public double Height
        {
            get { return _height; }
        }

        [Category("Data")]
        public double XScaleFactor
        {
            get { return _xScale; }
        }

        [Browsable(false)]
        public EntityCollection Entities
        {
            get { return _entities; }
        }

        [Browsable(false)]
        public ITransform2d RenderTransform
        {
            get
            {
                Transform2d tm = new Transform2d();
                // Scaling comes before rotating, so the stretch acts along the text's own x-axis
                // before the text is turned.
                tm.Scale(_xScale, 1);
                tm.Rotate(_rotation);
                return tm;
            }
        }

        public override MinMax MinMax
        {
            // The glyph box is taken through RenderTransform and boxed again, so rotated text gets
            // an axis-aligned box.
            get { return new MinMax(RenderTransform.Transform(_entities.MinMax)); }
        }

        public override Handle[] Handles
        {
            get
            {
                // An empty array is made once and reused on later calls.
                if (_handles == null)
                    _handles = new Handle[0];
                return _handles;
            }
        }

        public override Entity Clone()
        {
            return new FontEntity(this);
        }

        public override bool HitTest(Point2d pt, double radius)
        {
            MinMax mm = MinMax;
            // Hits when the point lies in the bounds grown by radius on every side; for example,
            // with box x 0..10, y 0..2 and radius 0.5, the point (10.4, 1) hits.
            return pt.X >= mm.Min.X - radius && pt.X <= mm.Max.X + radius && pt.Y >= mm.Min.Y - radius && pt.Y <= mm.Max.Y + radius;
        }

        public override bool Transform(ITransform2d tm)
        {
            foreach (Entity e in _entities)
                e.Transform(tm);
            // The base then raises GeometryChanged; RenderTransform still applies on top of the
            // moved outlines.
            return base.Transform(tm);
        }
    }
}
