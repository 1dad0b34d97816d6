using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Entities;

namespace Quaneren.Core.Nesting.Pattern
{
    /// <summary>
    /// Result of a perimeter extraction: the entities of the outer perimeter path, in path order,
    /// and every other entity of the pattern (inner paths, primitives and discrete entities).
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://quaneren.com/xml/nesting")]
    [Obfuscation(Exclude = true)]
    public class PerimeterResult
    {
        [DataMember(Name = "Perimeter")]
        private readonly ReadOnlyCollection<ContinuousEntity> _perimeter;

        [DataMember(Name = "Internals")]
        private readonly ReadOnlyCollection<Entity> _internals;

        public PerimeterResult(ReadOnlyCollection<ContinuousEntity> perimeter, ReadOnlyCollection<Entity> internals)
        {
            _perimeter = perimeter;
            _internals = internals;
        }

        public ReadOnlyCollection<ContinuousEntity> Perimeter => _perimeter;

        public ReadOnlyCollection<Entity> Internals => _internals;

        /// <summary>
        /// The perimeter entities first, then the internals.
        /// </summary>
        public IEnumerable<Entity> AllEntities
        {
            get
            {
                foreach (var entity in _perimeter)
                {
                    yield return entity;
                }
                foreach (var entity in _internals)
                {
                    yield return entity;
                }
            }
        }
    }
}
