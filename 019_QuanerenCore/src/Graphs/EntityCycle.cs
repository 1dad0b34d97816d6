/*
 * Marks an entity path as closed and estimates the area it encloses, with an exact area for a lone
 * circle and a bounding-square variant for comparing against other cycles.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Quaneren.Core.Geometry;
using Quaneren.Core.Entities;

namespace Quaneren.Core.Graphs
{
    public class EntityCycle : EntityPath
    {
        protected EntityCycle() { }
        public EntityCycle(Stack<DirectedEntity> cycle):base(cycle){ }
        public override bool IsClosed
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// A cycle made of exactly one circle entity gets πr²; any other cycle gets the area of its
        /// polyline's bounds, or 0 when Poly is null.
        /// </summary>
        public double GetArea()
        {
            double area = 0;
            CircleEntity ce = ContinuousEntities.First() as CircleEntity;
            if (ce != null && ContinuousEntities.Take(2).Count() == 1)
            {
                area = Math.PI * ce.Radius * ce.Radius;
            }
            else
            {
                Poly2d p = Poly;
                if (p != null)
                {
                    area = p.GetBounds().Area;
                }
            }
            return area;
        }
        /// <summary>
        /// A lone circle is measured by its bounding square, side 2r, so r = 1 gives 4 rather than
        /// π; other cycles are measured by their bounds.
        /// </summary>
        public double GetAreaComparison()
        {
            double area = 0;
            CircleEntity ce = ContinuousEntities.First() as CircleEntity;
            if (ce != null && ContinuousEntities.Take(2).Count() == 1)
            {
                area = 2 * ce.Radius * (2 * ce.Radius);
            }
            else
            {
                Poly2d p = Poly;
                if (p != null)
                {
                    area = p.GetBounds().Area;
                }
            }
            return area;
        }
    }
}
