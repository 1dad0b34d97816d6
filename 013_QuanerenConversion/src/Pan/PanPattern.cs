/*
 * Holds one pattern for conversion: its pan entities, perimeter kind, location, colours, nesting
 * properties, warp vector and flip flag. Both perimeter methods group the wrapped entities into a
 * continuous perimeter cycle. They then call ReassignReversedEntities so each pan entity that
 * matches a perimeter entity in reverse is pointed at that perimeter instance.
 * GetPerimeterPanEntities also drops back-to-back duplicate pairs and returns the pan entities in
 * the order the grouping gives.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Geometry;
using Quaneren.Core.Graphs;
using Quaneren.Core.Nesting.Pattern;

namespace Quaneren.Conversion.Pan
{
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class PanPattern
    {
        public string _name;
        public List<PanEntity> _panEntities;
        public PerimeterType _perimeterType;
        public EntityCollection _entityCollection;
        public Point2d _location;

        public HSLColor _fillColor;
        public HSLColor _copyColor;
        public PanPatternProperties _properties;
        public Point2d _warpVector;

        public bool _flipped;

        /// <summary>
        /// Starts with no entities, a Box perimeter at the origin, null colours, the shared default
        /// properties, a zero warp vector and no flip.
        /// </summary>
        public PanPattern(string name)
        {
            _panEntities = new List<PanEntity>();
            _name = name;
            _perimeterType = PerimeterType.Box;
            _location = Point2d.Zero;
            _entityCollection = new EntityCollection();
            _fillColor = null;
            _copyColor = null;
            _properties = PanPatternProperties.DefaultProperties;
            _warpVector = Point2d.Zero;
            _flipped = false;
        }
        /// <summary>
        /// Uses every pan entity, named or not, and only rewires pan entities to the perimeter's
        /// instances; nothing is returned.
        /// </summary>
        public void MakePerimeterCounterClockwise()
        {
            var entities = new EntityCollection(_panEntities.Select(pe => pe._entity));
            var groupedEntities = entities.GetGroupedEntities(PerimeterOptions.OnlyContinuous,
                DirectionConstraint.None, CycleGroups.Perimeter);

            ReassignReversedEntities(groupedEntities.Perimeter);
        }

        public IList<PanEntity> GetPerimeterPanEntities()
        {
            // Pan entities with a blank or null name are left out of the perimeter grouping, so
            // they never appear in the result.
            var namedEntities = _panEntities.Where(p => !string.IsNullOrWhiteSpace(p._name)).Select(pe => pe._entity);
            var unorderedCollection = new EntityCollection(namedEntities);
            var entityGroup = unorderedCollection.GetGroupedEntities(
                PerimeterOptions.OnlyContinuous, DirectionConstraint.None,
                CycleGroups.Perimeter);
            var unorderedPerimeter = entityGroup.Perimeter.ToList();
            if (unorderedPerimeter.Count > 1)
            {
                int i = 0;
                while (i < unorderedPerimeter.Count && unorderedPerimeter.Count > 1) // Units less than resolution can result in duplicate entities.
                {
                    var prev = i == 0 ? unorderedPerimeter.Last() : unorderedPerimeter[i - 1];
                    var curr = unorderedPerimeter[i];
                    if (prev.Start.IsWithinCircle(curr.End, 0.011)) // Match up end of perimeter with start.
                    {
                        if (prev.End.IsWithinCircle(curr.Start, 0.011)) // Check for matching duplicates.
                        {
                            // A pair also needs equal arc length within 0.011, so only a segment
                            // followed by its own reverse counts as a duplicate.
                            if (System.Math.Abs(prev.GetArcLength() - curr.GetArcLength()) < 0.011)
                            {
                                // Both members go: with [a,b,b',c] and i=2, b' is removed, then b
                                // at index 1, leaving [a,c] and retrying at i=1; at i=0 the
                                // partner is the last item.
                                unorderedPerimeter.RemoveAt(i);
                                unorderedPerimeter.RemoveAt(i == 0 ? unorderedPerimeter.Count - 1 : i - 1);
                                i = System.Math.Max(i - 1, 0);
                                continue;
                            }
                        }
                    }
                    i++;
                }
            }

            // Must run before the lookup below, which matches by reference and so finds only pan
            // entities now holding the perimeter's instance or whose own instance came back from
            // grouping.
            ReassignReversedEntities(unorderedPerimeter);

            var orderedPerimeter = new List<PanEntity>(unorderedPerimeter.Count);
            foreach (var perimeterEntity in unorderedPerimeter)
            {
                // Perimeter entities with no pan entity holding that instance are skipped, so the
                // result can be shorter than the perimeter.
                var panEntity = _panEntities.FirstOrDefault(p => { return p._entity == perimeterEntity; });
                if (panEntity != null)
                {
                    orderedPerimeter.Add(panEntity);
                }
            }
            return orderedPerimeter;
        }

        /// <summary>
        /// A match needs the same runtime type and swapped endpoints within 1e-06; only the first
        /// such pan entity is rewired for each perimeter entity.
        /// </summary>
        private void ReassignReversedEntities(System.Collections.Generic.IEnumerable<ContinuousEntity> perimeterEntities)
        {// Reassign entities to the reversed entity, if any are different instances.
            foreach (ContinuousEntity perimeterEntity in perimeterEntities)
            {
                var panEntity = _panEntities.FirstOrDefault(p =>
                {
                    if (perimeterEntity.GetType() == p._entity.GetType())
                    {
                        if (p.Start.IsWithinCircle(perimeterEntity.End, 1e-06))
                        {
                            return p.End.IsWithinCircle(perimeterEntity.Start, 1e-06);
                        }
                    }
                    return false;
                });
                if (panEntity != null)
                {
                    panEntity._entity = perimeterEntity;
                }
            }

        }
    }
}
