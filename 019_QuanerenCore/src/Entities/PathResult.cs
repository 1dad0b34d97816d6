/*
 * Holds the outcome of building a path: the path entities, the original entities, and two maps
 * from each source entity to its pieces in the path and in the seamless path.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

namespace Quaneren.Core.Entities
{
    [Serializable, Obfuscation(Exclude=true)]
    public class PathResult
    {
        /// <summary>
        /// Lazily yields every Path entity, then every Originals entity, with no deduplication. A
        /// null collection throws only when enumerated.
        /// </summary>
        public IEnumerable<Entity> AllEntities
        {
            get
            {
                foreach (var entity in Path)
                {
                    yield return entity;
                }
                foreach (var entity in Originals)
                {
                    yield return entity;
                }
            }
        }

        public ReadOnlyCollection<ContinuousEntity> Path { get; private set; }

        public ReadOnlyCollection<ContinuousEntity> Originals { get; private set; }

        public ReadOnlyDictionary<ContinuousEntity, IReadOnlyCollection<ContinuousEntity>> SourceToPathMap { get; private set; }

        public ReadOnlyDictionary<ContinuousEntity, IReadOnlyCollection<ContinuousEntity>> SourceToSeamlessPath { get; private set; }

        /// <summary>
        /// References are stored as given, with no copying or null checks.
        /// </summary>
        public PathResult(ReadOnlyCollection<ContinuousEntity> path, ReadOnlyCollection<ContinuousEntity> originals, ReadOnlyDictionary<ContinuousEntity, IReadOnlyCollection<ContinuousEntity>> sourceToPathMap, ReadOnlyDictionary<ContinuousEntity, IReadOnlyCollection<ContinuousEntity>> sourceToSeamlessPath)
        {
            Originals = originals;
            Path = path;
            SourceToPathMap = sourceToPathMap;
            SourceToSeamlessPath = sourceToSeamlessPath;
        }
    }
}
