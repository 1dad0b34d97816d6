/*
 * Converts a continuous entity into LineEntity segments. Curved entities are interpolated with
 * tolerance 0.05, others are flattened with GetPoly(0.001), and segments of length 1e-12 or less
 * are dropped.
 */
using System.Collections.Generic;
using Quaneren.Mathematics;

namespace Quaneren.Core
{
    public class EntityToLineConverter : EntityConverter 
    {
        protected override IEnumerable<Entity> ConvertCore(Entity ent)
        {
            // ConvertCore relies on CanConvert having accepted ent; anything that is not a
            // ContinuousEntity leaves ce null.
            ContinuousEntity ce = ent as ContinuousEntity;

            Poly2d poly;

            if (ce is CurvedEntity)
            {
                Curve2d curve = (ce as CurvedEntity).Curve;
                poly = new Poly2d(curve.GetInterpolatedCurve(.05, true));
            }
            else poly = new Poly2d(ce.GetPoly(.001));
                        
            foreach (Line2d line in poly.Segments)
            {
                if (line.Abs() > 1e-12)
                {
                    yield return new LineEntity(line);
                }
            }
        }

        #region IEntityConverter Members

        public override bool CanConvert(Entity ent)
        {
            // A PolyEntity needs Poly.Count above 2; line entities are refused, as they are
            // already in the target form.
            if (ent is PolyEntity) return (ent as PolyEntity).Poly.Count>2;
            else return ent is ContinuousEntity && !(ent is LineEntity);
        }

        #endregion
    }
}
