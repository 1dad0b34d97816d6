/*
 * Keeps a text's string, location, height, rotation and character rotation, and builds its glyph
 * outlines on demand through Glyphs.Outline. The outlines are cached until a geometry setter calls
 * InvalidateGeometry. They are made in a local frame and placed by the Placement transform, which
 * GetTransformedEntities, MinMax and so HitTest all use. Transform does not touch the glyphs: it
 * rewrites location, rotation and height so the next build reflects the change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

using Quaneren.Mathematics;

namespace Quaneren.Core
{
    /// <summary>
    /// A line of text at a location, Height high, turned by Rotation. Its glyph outlines (Entities)
    /// are in the text's own frame: the drawer turns them by Rotation and moves them to Location.
    /// </summary>
    [Serializable]
    public class TextEntity : Entity
    {
        private string _text;
        private Point2d _location;
        private double _height;
        private double _rotation;
        private double _charRotation;
        [NonSerialized] private EntityCollection _entities;
        [NonSerialized] private Handle[] _handles;

        public TextEntity(string text, Point2d location, double height, double rotation, double characterRotation)
        {
            // Null text is stored as empty, so Outline receives an empty string and returns no
            // outlines.
            _text = text ?? "";
            _location = location;
            _height = height;
            _rotation = rotation;
            _charRotation = characterRotation;
        }

        public TextEntity(TextEntity ent)
            : base(ent)
        {
            _text = ent._text;
            _location = ent._location;
            _height = ent._height;
            _rotation = ent._rotation;
            _charRotation = ent._charRotation;
        }

        [Category("Data")]
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value ?? "";
                InvalidateGeometry();
            }
        }

        [Browsable(false)]
        public Point2d Location
        {
            get { return _location; }
            set
            {
                _location = value;
                InvalidateGeometry();
            }
        }

        [Category("Data")]
        public double Height
        {
            get { return _height; }
            set
            {
                _height = value;
                InvalidateGeometry();
            }
        }

        [Category("Data")]
        public double Rotation
        {
            get { return _rotation; }
            set
            {
                _rotation = value;
                InvalidateGeometry();
            }
        }

        [Category("Data")]
        public double CharacterRotation
        {
            get { return _charRotation; }
            set
            {
                _charRotation = value;
                InvalidateGeometry();
            }
        }

        /// <summary>The glyph outlines, in the text's own frame (origin at Location, unturned).</summary>
        [Browsable(false)]
        public EntityCollection Entities
        {
            get
            {
                // Built once per geometry change, because every geometry setter clears it through
                // InvalidateGeometry.
                if (_entities == null)
                    _entities = Glyphs.Outline(_text, FontFamily.GenericSansSerif, FontStyle.Regular, _height, _charRotation);
                return _entities;
            }
        }

        /// <summary>The glyph outlines turned by Rotation and moved to Location.</summary>
        public EntityCollection GetTransformedEntities()
        {
            ITransform2d placement = Placement;
            EntityCollection ents = new EntityCollection();
            foreach (Entity e in Entities)
            {
                // Each outline is cloned before it is transformed, so the cached local outlines
                // stay in the text's own frame.
                Entity placed = e.Clone();
                placed.Transform(placement);
                ents.Add(placed);
            }
            return ents;
        }

        private ITransform2d Placement
        {
            get
            {
                Transform2d tm = new Transform2d();
                // The rotation is set before the translation, so the text turns about its own
                // origin and is then moved to Location.
                tm.Rotate(_rotation);
                tm.Translate(_location);
                return tm;
            }
        }

        public override Point2d Center
        {
            get { return _location; }
        }

        public override MinMax MinMax
        {
            get
            {
                // All four corners of the local box are placed, because a turned box's extent
                // depends on every corner. Point2d.Zero, the local origin, maps to Location and
                // keeps it inside the box.
                MinMax local = Entities.MinMax;
                return new MinMax(Placement.Transform(new[] { local.Min, local.Max, new Point2d(local.Min.X, local.Max.Y), new Point2d(local.Max.X, local.Min.Y), Point2d.Zero }));
            }
        }

        public override Handle[] Handles
        {
            get
            {
                if (_handles == null)
                {
                    _handles = new Handle[] { new DelagateHandle(() => Location, pt => { Location = pt; return true; }) };
                    _handles[0].Style = HandleStyle.Start;
                }
                return _handles;
            }
        }

        public override Entity Clone()
        {
            return new TextEntity(this);
        }

        public override bool HitTest(Point2d pt, double radius)
        {
            MinMax mm = MinMax;
            // The test uses the axis-aligned placed box widened by radius. For turned text, this
            // box also covers points near its corners that lie outside the glyphs.
            return pt.X >= mm.Min.X - radius && pt.X <= mm.Max.X + radius && pt.Y >= mm.Min.Y - radius && pt.Y <= mm.Max.Y + radius;
        }

        public override bool Transform(ITransform2d tm)
        {
            // along and up are unit steps along and across the text's direction. After
            // transforming, the angle of along gives the new rotation and the length of up gives
            // the height scale. Example: a uniform scale by 2 maps up to length 2, so the height
            // doubles and the rotation stays.
            Point2d along = tm.Transform(_location + new Point2d(Math.Cos(_rotation), Math.Sin(_rotation)));
            Point2d up = tm.Transform(_location + new Point2d(-Math.Sin(_rotation), Math.Cos(_rotation)));
            Point2d loc = tm.Transform(_location);
            _location = loc;
            _rotation = (along - loc).Angle;
            _height *= (up - loc).Abs();
            return base.Transform(tm);
        }

        public override void InvalidateGeometry()
        {
            _entities = null;
            base.InvalidateGeometry();
        }
    }

    /// <summary>Glyph outlines of a string as closed polylines, baseline on y = 0, y up.</summary>
    internal static class Glyphs
    {
        /// <summary>
        /// Returns an empty collection for empty text or a height of zero or less. Otherwise, each
        /// figure of the flattened GDI+ string path becomes one closed PolyEntity.
        /// </summary>
        public static EntityCollection Outline(string text, FontFamily family, FontStyle style, double height, double charRotation)
        {
            EntityCollection ents = new EntityCollection();
            if (string.IsNullOrEmpty(text) || height <= 0)
                return ents;

            using (GraphicsPath path = new GraphicsPath())
            {
                // Drawn at 100 units to the em and scaled down, so small heights keep their shape.
                const float em = 100f;
                path.AddString(text, family, (int)style, em, new PointF(0, 0), StringFormat.GenericTypographic);
                // ascent is the font's cell ascent in path units. The cell top is at y = 0, so the
                // baseline lies ascent below it.
                float ascent = em * family.GetCellAscent(style) / family.GetEmHeight(style);
                // Flatten turns curves into line segments, so every path point becomes a polyline
                // vertex.
                path.Flatten();
                if (path.PointCount == 0)
                    return ents;

                // Example: height 5 gives a scale of 0.05, so a path point (20, ascent) lands at
                // (1, 0) on the baseline before any character rotation.
                double scale = height / em;
                PointF[] pts = path.PathPoints;
                byte[] types = path.PathTypes;
                Poly2d figure = null;
                for (int i = 0; i < pts.Length; i++)
                {
                    // Y is turned over and the baseline put on y = 0.
                    Point2d pt = new Point2d(pts[i].X * scale, (ascent - pts[i].Y) * scale);
                    if (charRotation != 0)
                        pt = pt.Rotate(charRotation);
                    // The masked bits give a point's kind. A Start point ends any figure in
                    // progress and opens a new one.
                    if ((types[i] & (byte)PathPointType.PathTypeMask) == (byte)PathPointType.Start)
                    {
                        Add(ents, figure);
                        figure = new Poly2d();
                    }
                    figure.Add(pt);
                    // The CloseSubpath flag marks a figure's last point, and the start point is
                    // repeated so the stored points close.
                    if ((types[i] & (byte)PathPointType.CloseSubpath) != 0)
                    {
                        figure.Add(figure.Start);
                        Add(ents, figure);
                        figure = null;
                    }
                }
                // Adds a final figure that had no CloseSubpath flag.
                Add(ents, figure);
            }
            return ents;
        }

        private static void Add(EntityCollection ents, Poly2d figure)
        {
            // Figures with fewer than two points are dropped, since they have no outline to draw.
            if (figure != null && figure.Count > 1)
                ents.Add(new PolyEntity(figure) { IsClosed = true });
        }
    }
}
