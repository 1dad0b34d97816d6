using System;
using System.Drawing;

namespace Quaneren.Core
{
    /// <summary>
    /// A material to nest on: its width, plot speeds and colour, and the tables (lays) cut from
    /// it. The spacings are the same for every material.
    /// </summary>
    public class Material
    {
        private string _name = "";
        private double _width = 60;
        private double _cutSpeed = 35;
        private double _plotSpeed = 40;
        private double _textSpeed = 30;
        private double _cutPressure;
        private Color _color = Color.White;
        private TableCollection _tables = new TableCollection();

        /// <summary>The closest two points of an outline may be; outlines are thinned to it.</summary>
        public static double MinimumSpacing
        {
            get { return 0.01; }
        }

        /// <summary>The gap kept between copies and the edges of the material.</summary>
        public static double MaterialEdgeSpacing { get; set; }

        /// <summary>The gap kept between two copies.</summary>
        public static double InterCopySpacing { get; set; }

        /// <summary>True when the selected copies are nested as one block rather than one by one.</summary>
        public static bool NestAsGroup { get; set; }

        public Material()
        {
            _tables.Add(new Table(this));
            _tables.CurrentIndex = 0;
        }

        public Material(Material material)
        {
            _name = material._name;
            _width = material._width;
            _cutSpeed = material._cutSpeed;
            _plotSpeed = material._plotSpeed;
            _textSpeed = material._textSpeed;
            _cutPressure = material._cutPressure;
            _color = material._color;
            foreach (Table table in material._tables)
                _tables.Add(table.Clone(this));
            _tables.CurrentIndex = material._tables.CurrentIndex;
        }

        public Material Clone()
        {
            return new Material(this);
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public double Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public double CutSpeed
        {
            get { return _cutSpeed; }
            set { _cutSpeed = value; }
        }

        public double PlotSpeed
        {
            get { return _plotSpeed; }
            set { _plotSpeed = value; }
        }

        public double TextSpeed
        {
            get { return _textSpeed; }
            set { _textSpeed = value; }
        }

        public double CutPressure
        {
            get { return _cutPressure; }
            set { _cutPressure = value; }
        }

        public Color Color
        {
            get { return _color; }
            set { _color = value; }
        }

        public TableCollection Tables
        {
            get { return _tables; }
        }

        public override string ToString()
        {
            return _name;
        }
    }
}
