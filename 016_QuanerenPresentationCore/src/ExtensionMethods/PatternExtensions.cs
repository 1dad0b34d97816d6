/*
 * Gives read-only snapshots of pattern sequences and looks up a pattern's alignment entities.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Quaneren.Presentation.Core.ExtensionMethods
{
    public static class PatternExtensions
    {
        public static ReadOnlyCollection<Pattern> ToReadOnly(this IEnumerable<Pattern> patterns)
        {
            return patterns.ToList().AsReadOnly();
        }

        /// <summary>
        /// Lazily keeps only the continuous entities that have a secondary layer accepted by
        /// AlignmentLayer.IsAlignmentLayer. Unlike the copy version, no rotation is applied.
        /// </summary>
        public static IEnumerable<ContinuousEntity> GetAlignmentEntities(this Pattern pattern, AlignmentLayer alignmentLayer)
        {
            return pattern.Entities
                .OfType<ContinuousEntity>()
                .Where(e => e.SecondaryLayers.Any(l => AlignmentLayer.IsAlignmentLayer(l, alignmentLayer)));
        }
    }
}
