using System;
using System.Collections.Generic;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;

namespace Quaneren.Core.Entities
{
    /// <summary>
    /// Converts a <see cref="ContinuousEntity"/> with a nonnull <see cref="Seam"/> into a two entity collection,
    /// where one contains the <see cref="ContinuousEntity"/> with a seam of <see cref="Seam.EmptySeam"/>,
    /// and the other contains the new open entity
    /// </summary>
    public class SeamsToEntityConverter : EntityConverter
    {
        /// <summary>
        /// Non-continuous entities yield nothing.
        /// </summary>
        protected override IEnumerable<Entity> ConvertCore(Entity ent)
        {
            if (!(ent is ContinuousEntity entity))
            {
                yield break;
            }
            ContinuousEntity copy = (ContinuousEntity)ent.Clone();
            // The clone receives the empty seam so the original entity keeps its seam for
            // GetSeamEntity below.
            copy = copy.With(seam: Seam.EmptySeam);

            Entity seamClone = entity.GetSeamEntity();
            yield return copy;  // clone copy seamless
            yield return seamClone;
        }

        public override bool CanConvert(Entity ent)
        {
            ContinuousEntity c;
            try
            {
                c = (ContinuousEntity)ent;
            }
            catch (InvalidCastException)
            {
                return false;
            }
            // A non-continuous entity fails the cast and is rejected; a null entity passes the
            // cast and throws on Seam.
            return c.Seam != null;
        }

        protected override bool OnlyConvertsGeometry => false;
    }
}
