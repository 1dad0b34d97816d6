// Stand-in for WW.Cad (no registry serves it): the LWPOLYLINE entity.
using System.Collections.Generic;
using WW.Cad.IO;
using WW.Math;

namespace WW.Cad.Model.Entities
{
    /// <summary>
    /// A lightweight 2D polyline in its object coordinate system (LWPOLYLINE).
    /// </summary>
    public class DxfLwPolyline : DxfEntity
    {
        internal DxfLwPolyline()
        {
            Vertices = new VertexCollection();
        }

        public VertexCollection Vertices { get; }

        /// <summary>
        /// True when a segment joins the last vertex to the first (flag 1).
        /// </summary>
        public bool Closed { get; internal set; }

        internal override bool HasObjectCoordinates
        {
            get { return true; }
        }

        internal override bool ApplyGroup(DxfGroup group)
        {
            int last = Vertices.Count - 1;
            switch (group.Code)
            {
                case 10:
                    // Each X starts a vertex.
                    Vertices.Add(new Vertex(new Point2D(group.Double, 0), 0));
                    return true;
                case 20:
                    if (last >= 0)
                    {
                        Vertices[last] = new Vertex(new Point2D(Vertices[last].X, group.Double), Vertices[last].Bulge);
                    }

                    return true;
                case 42:
                    if (last >= 0)
                    {
                        Vertices[last] = new Vertex(Vertices[last].Position, group.Double);
                    }

                    return true;
                case 70:
                    Closed = (group.Int & 1) != 0;
                    return true;
                default:
                    return base.ApplyGroup(group);
            }
        }

        /// <summary>
        /// A vertex and the bulge of the segment that starts at it.
        /// </summary>
        public struct Vertex
        {
            public Vertex(Point2D position, double bulge)
            {
                Position = position;
                Bulge = bulge;
            }

            public Point2D Position { get; }

            public double Bulge { get; }

            public double X
            {
                get { return Position.X; }
            }

            public double Y
            {
                get { return Position.Y; }
            }
        }

        public class VertexCollection : List<Vertex>
        {
            internal VertexCollection()
            {
            }

            public VertexCollection(IEnumerable<Vertex> vertices)
                : base(vertices)
            {
            }
        }
    }
}
