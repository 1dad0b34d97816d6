using System.Collections.Generic;
using JetBrains.Annotations;

namespace Quaneren.Presentation.Imaging.Helpers
{
    /// <summary>
    /// A helper class that is used to support adding elements with instances of <see cref="Action"/> objects.
    /// </summary>
    [PublicAPI]
    public class AddElementsHelper
    {
        /// <summary>
        /// Constructs a new <see cref="AddElementsHelper"/>.
        /// </summary>
        /// <param name="elements">An enumeration of <see cref="Element"/> objects to add.</param>
        /// <param name="elementChanges">The changes associated with adding the elements.</param>
        /// <param name="raiseCollectionChangedEvent">Specifies whether a collection changed event is raised.</param>
        public AddElementsHelper(IEnumerable<Element> elements, object elementChanges, bool raiseCollectionChangedEvent)
        {
            // Stored as given; a lazy enumerable is evaluated again on each read.
            Elements = elements;
            ElementChanges = elementChanges;
            RaiseCollectionChangedEvent = raiseCollectionChangedEvent;
        }

        /// <summary>
        /// Gets the <see cref="Element"/> objects that were added.
        /// </summary>
        public IEnumerable<Element> Elements { get; }

        /// <summary>
        /// Gets the <see cref="Action.Changes"/> property for a <see cref="Action"/>.
        /// </summary>
        public object ElementChanges { get; }

        /// <summary>
        /// Gets whether a collection changed event is raised after adding <see cref="Elements"/>.
        /// </summary>
        public bool RaiseCollectionChangedEvent { get; }
    }
}
