using System;

using Quaneren.Core.Geometry;

namespace Quaneren.CadShotVision.Presentation {
    /// <summary>
    /// A design element with an Id.
    /// </summary>
    public abstract class IdElement : CadShotElement {
        /// <summary>
        /// Initializes a new <see cref="IdElement" />.
        /// </summary>
        /// <param name="location">
        /// The location.
        /// </param>
        /// <param name="id">
        /// Optional id. If not, the element is assigned a new id.
        /// </param>
        internal IdElement( Point2d location, Guid? id = null ) : base( location ) {
            // A caller-supplied id is kept as is, which lets a restored element keep its identity;
            // only a null id gets a fresh Guid, so two elements given the same id will share it.
            Id = id ?? Guid.NewGuid();
        }

        /// <summary>
        /// Gets the Id of the design element;
        /// </summary>
        public Guid Id { get; }
    }
}
