using System.Collections.Generic;
using System.Collections.ObjectModel;
using Quaneren.Core.Entities;

namespace Quaneren.Core.Graphs
{
    /// <summary>
    /// Holds results of an entity graph and output of rejected entities
    /// </summary>
    public class GraphResult
    {
        /// <summary>
        /// Each result is one ordered sequence of directed entities, and the rejects are the
        /// entities left out of the results.
        /// </summary>
        private readonly ReadOnlyCollection<IEnumerable <DirectedEntity>> _results;
        private readonly ReadOnlyCollection<ContinuousEntity> _rejects;

        /// <summary>
        /// Gets the results read only collection
        /// </summary>
        public ReadOnlyCollection<IEnumerable <DirectedEntity>> Results { get { return _results; } }

        /// <summary>
        /// Gets the rejects read only collection
        /// </summary>
        public ReadOnlyCollection<ContinuousEntity> Rejects { get { return _rejects; } }

        /// <summary>
        /// Initializes a GraphResult
        /// </summary>
        public GraphResult(ReadOnlyCollection<IEnumerable<DirectedEntity>> results, ReadOnlyCollection<ContinuousEntity> rejects)
        {
            // The collections are kept as given; being read-only, they cannot be changed through
            // this object.
            _results = results;
            _rejects = rejects;
        }
    }
}
