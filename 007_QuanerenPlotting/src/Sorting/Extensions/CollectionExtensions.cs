/*
 * Extension helpers that prepare plot entities and tool lists for sorting. They combine perimeter
 * bounds, break lines and polylines into plain line entities, pick out horizontal or vertical
 * lines, format tool names, and narrow entity sets to those whose layer maps to a tool in the
 * chosen priority list. The line helpers expect line-only input after splitting and throw on
 * anything else. The filters return deferred LINQ queries that run again on each enumeration.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Plotting.Sorting;
using System;
using System.Collections.ObjectModel;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting.Sorting.Collections;
using Quaneren.Core.Plotting.Sorting.Extensions;

namespace Quaneren.Plotting.Sorting.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Folds all bounds into one using Combine. An empty sequence makes Aggregate throw
        /// InvalidOperationException, so at least one result is needed.
        /// </summary>
        public static RectangularBounds GetBounds(this IEnumerable<PlotPerimeterResult> perimeterList)
        {
            return perimeterList.Select(r => r.Bounds)
                                .Aggregate((b1, b2) => b1.Combine(b2));
        }

        /// <summary>
        /// Runs eagerly, so an entity that is neither a line nor a polyline throws before any
        /// result is returned. Lines whose endpoints lie within 0.001 of each other are dropped as
        /// degenerate.
        /// </summary>
        public static IEnumerable<LineEntity> MakeHorizontalVerticalSortableEntities(this IEnumerable<ContinuousEntity> cEntities)
        {
            var result = new List<LineEntity>();
            foreach (var entity in cEntities)
            {
                var lE = entity as LineEntity;

                if (lE != null)
                {
                    if (!lE.A.IsWithinCircle(lE.B, 0.001)) result.Add(lE);
                    
                    continue;
                }

                var pE = entity as PolyEntity;
                if (pE != null)
                {
                    // Each polyline segment becomes its own line entity. It keeps the polyline's
                    // layers and gets the default seam and no dynamic entities.
                    foreach (var l in pE.Geometry.Segments)
                        if (!l.A.IsWithinCircle(l.B, 0.001))
                            result.Add(new LineEntity(pE.Layer, pE.SecondaryLayers, l,
                                                                     ContinuousEntity.DefaultSeam, new ReadOnlyCollection<DynamicEntity>(new List<DynamicEntity>())));

                    continue;
                }

                throw new ArgumentException("Continuous Entities should all be lines or polylines.", "cEntities");
            }

            return result;
        }

        /// <summary>
        /// A lazy iterator: matching lines before the first non-line entity are yielded, and the
        /// ArgumentException is raised only when enumeration reaches that entity. Input must
        /// already be lines, for example from MakeHorizontalVerticalSortableEntities.
        /// </summary>
        public static IEnumerable<LineEntity> GetHorizontalEntities(this IEnumerable<ContinuousEntity> cEntities, double tolerance = 0.001)
        {
            foreach (var entity in cEntities)
            {
                var lE = entity as LineEntity;

                if (lE != null)
                {
                    if (lE.IsHorizontal(tolerance)) yield return lE;
                    continue;
                }
                throw new ArgumentException("Continuous Entities should all be lines.", "cEntities");
            }
        }

        /// <summary>
        /// Has the same deferred behaviour and line-only rule as GetHorizontalEntities, but tests
        /// for verticality within the tolerance.
        /// </summary>
        public static IEnumerable<LineEntity> GetVerticalEntities(this IEnumerable<ContinuousEntity> cEntities, double tolerance = 0.001)
        {
            foreach (var entity in cEntities)
            {
                var lE = entity as LineEntity;

                if (lE != null)
                {
                    if (lE.IsVertical(tolerance)) yield return lE;
                    continue;
                }
                throw new ArgumentException("Continuous Entities should all be lines.", "cEntities");
            }
        }
        
        /// <summary>
        /// Joins names into a readable list. For tools A, B and C, the loop adds "A, ", then "B
        /// &amp; " is appended, and finally "C", giving "A, B &amp; C". One tool gives its name
        /// alone, and none gives an empty string.
        /// </summary>
        public static string ToolListAsString(this IEnumerable<Core.Plotting.Tool> tools)
        {
            // Materializes the sequence once so that Count and indexing don't enumerate it again.
            var toolList = tools as IList<Core.Plotting.Tool> ?? tools.ToList();
            var toolListString = string.Empty;

            if (toolList.Count > 0)
            {
                if (toolList.Count >= 2)
                {
                    for (var iter = 0; iter <= toolList.Count - 3; iter++)
                    {
                        toolListString += toolList[iter].GetTrueTool.Name + ", ";
                    }
                    toolListString += toolList[toolList.Count - 2].GetTrueTool.Name + " & ";
                }

                toolListString += toolList[toolList.Count - 1].Name;
            }

            return toolListString;
        }

        public static IEnumerable<Core.Entities.Entity> GetEntitiesByTools(this IEnumerable<Core.Entities.Entity> entities,
                                                                           IEnumerable<Core.Plotting.Tool> mappedTools,
                                                                           Core.Plotting.ToolMap toolMap)
        {
            // Keys.Contains is checked first so the indexer is used only for mapped layers;
            // entities on unmapped layers are dropped.
            return from entity in entities
                   where toolMap.Keys.Contains(entity.Layer) &&
                         mappedTools.Contains(toolMap[entity.Layer].GetTrueTool)
                   select entity;
        }

        /// <summary>
        /// Chooses the tool or process list from the runtime type of priority, testing
        /// ToolPriorityList, then Timeline, then ProcessPriorityList. A null priority or any other
        /// list type throws ArgumentException.
        /// </summary>
        public static IEnumerable<Core.Entities.Entity> GetFilteredEntitySet(this IEnumerable<Core.Entities.Entity> entities,
                                                                             ProcessList priority,
                                                                             Core.Plotting.ToolMap toolMap)
        {
            var prioTools = priority as ToolPriorityList;
            if (prioTools != null)
                return entities.GetFilteredEntitySet(prioTools.Tools, toolMap);

            var prioTimeline = priority as Timeline;
            if (prioTimeline != null)
                return entities.GetFilteredEntitySet(prioTimeline.Tools, toolMap);

            var prioProcessList = priority as ProcessPriorityList;
            if (prioProcessList != null)
                return entities.GetFilteredEntitySet(from listItem in prioProcessList.ProcessTypes
                                                     select listItem.ProcessType, toolMap);

            throw new ArgumentException("Unrecognized process list type.");
        }

        public static IEnumerable<Core.Entities.Entity> GetFilteredEntitySet(this IEnumerable<Core.Entities.Entity> entities,
                                                                             RectangularBounds bounds,
                                                                             ProcessList priority, Core.Plotting.ToolMap toolMap)
        {
            // Narrows by bounds first, then by the priority list.
            return entities.GetFilteredEntitySet(bounds).GetFilteredEntitySet(priority, toolMap);
        }
    }
}
