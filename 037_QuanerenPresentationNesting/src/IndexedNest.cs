using Quaneren.Core.Nesting;

namespace Quaneren.Presentation.Nesting
{
    /// <summary>
    /// Represents a <see cref="Nest"/> and its index in a collection
    /// </summary>
    public class IndexedNest
    {
        /// <summary>
        /// Pairs a nest with its position in a collection; the index is stored as given and not
        /// checked.
        /// </summary>
        public IndexedNest(Nest nest, int index)
        {
            Nest = nest;
            Index = index;
        }

        public Nest Nest { get; }
        public int Index { get; }
    }
}
