/*
 * Records which nests a group of patterns has been placed on, with the placement bounds on each
 * nest keyed by the nest's Guid. When bounds are added again for the same nest, Combine merges
 * them with the existing entry instead of replacing it, so each nest keeps a single entry.
 */
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting;
using System;
using System.Collections.Generic;

namespace Quaneren.Nesting.Forge
{
    internal class NestingGroup
    {
        public NestingGroup(Guid id, IReadOnlyList<Pattern> patterns) {
            GroupId     = id;
            Patterns    = patterns;
        }

        public Guid                     GroupId     { get; }
        public IReadOnlyList<Pattern>   Patterns    { get; }
        public Dictionary<Guid, RectangularBounds> NestedBounds { get; set; } = new Dictionary<Guid, RectangularBounds>();
        /// <summary>
        /// More than one key means the group's placements span several nests.
        /// </summary>
        public bool IsNestedOnMultipleNests {
            get {
                return NestedBounds.Count > 1;
            }
        }

        /// <summary>
        /// Searches from the end of the passed list, so the result follows the order of nests
        /// given, not the order in which entries were added.
        /// </summary>
        public Guid GetLastNestWithGroup(List<Nest> nests) {
            return nests.FindLast(n => NestedBounds.ContainsKey(n.PersistentId)).PersistentId;
        }

        public void AddNestToGroup(Guid nestId, RectangularBounds bounds) {
            if (!NestedBounds.ContainsKey(nestId))
                NestedBounds.Add(nestId, bounds);
            else
                NestedBounds[nestId] = NestedBounds[nestId].Combine(bounds);
        }

        public bool IsGroupNestedOnNest(Guid nestId) {
            return NestedBounds.ContainsKey(nestId);
        }
    }
}
