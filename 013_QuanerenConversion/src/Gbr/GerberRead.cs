/*
 * Plain data holders for parsed Gerber content. A ParsePattern collects ParsePoly outlines with
 * their notches, single ParsePoint points each with a layer, and ParseText labels, plus a name,
 * minimum and maximum points and a location point. The classes have no behavior beyond
 * constructors that create empty collections and set starting values.
 */
using System.Collections.Generic;
using Quaneren.Core.Geometry;

namespace Quaneren.Conversion.Gbr
{
    public class ParsePoint
    {
        public Point2d PPoint;
        public Quaneren.Core.Layer PLayer;

        public ParsePoint()
        {
            // Every point gets its own new Layer object, unlike ParsePoly, whose Layer starts as
            // null.
            PLayer = new Quaneren.Core.Layer();
        }
    }

    public class ParseText
    {
        public Point2d Origin;
        public string Text;
        public Point2d Angle;

        public ParseText(Point2d origin, string text)
        {
            this.Origin = origin;
            this.Text = text;
            // Angle starts as a copy of the origin point, not as zero.
            this.Angle = origin;
        }
    }

    public class ParsePoly
    {
        public Quaneren.Core.Layer Layer;
        public List<NotchData> Notches;
        public List<Point2d> Points;

        public ParsePoly()
        {
            Points = new List<Point2d>();
            // Layer stays null until assigned, so code reading it has to handle null.
            Layer = null;
            Notches = new List<NotchData>();
        }

        /// <summary>
        /// Counts only the outline points; notches are not included.
        /// </summary>
        public int Count
        {
            get
            {
                return Points.Count;
            }
        }
    }

    public class ParsePattern
    {
        public List<ParsePoly> Polys;
        public string PatternName;
        public Point2d MinPoint;
        public Point2d MaxPoint;
        public Point2d LocationPoint;
        public List<ParsePoint> Points;
        public List<ParseText> Texts;

        public ParsePattern()
        {
            Polys = new List<ParsePoly>();
            Points = new List<ParsePoint>();
            Texts = new List<ParseText>();
            // The name starts empty and all three points start at zero rather than null.
            PatternName = "";
            MinPoint = Point2d.Zero;
            MaxPoint = Point2d.Zero;
            LocationPoint = Point2d.Zero;
        }
    }
}
