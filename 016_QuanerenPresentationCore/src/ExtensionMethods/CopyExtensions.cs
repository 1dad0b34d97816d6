/*
 * Helpers for nesting copies: a read-only snapshot of a sequence of copies, and a lazy lookup of a
 * copy's alignment entities.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Nesting.Pattern;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Quaneren.Presentation.Core.ExtensionMethods
{
    public static class CopyExtensions
    {
        /// <summary>
        /// ToList takes a snapshot, so later changes to the source sequence do not appear in the
        /// returned collection.
        /// </summary>
        public static ReadOnlyCollection<Copy> ToReadOnly(this IEnumerable<Copy> copies)
        {
            return copies.ToList().AsReadOnly();
        }

        /// <summary>
        /// Reads the entities of the copy's Source and keeps the continuous entities that have a
        /// secondary layer matching the alignment layer. When rotate is set, each kept entity is
        /// passed through the copy's RotateEntity.
        /// </summary>
        public static IEnumerable<ContinuousEntity> GetAlignmentEntities(this Copy copy, AlignmentLayer alignmentLayer, bool rotate = false)
        {
            return copy.Source.Entities
                .OfType<ContinuousEntity>()
                .Where(e => e.SecondaryLayers.Any(l => AlignmentLayer.IsAlignmentLayer(l, alignmentLayer)))
                .Select(e => rotate ? copy.RotateEntity(e) : e);
        }
    }
}
