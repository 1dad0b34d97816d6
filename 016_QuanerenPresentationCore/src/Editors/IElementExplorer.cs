using Quaneren.Core.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Presentation.Core.Editors
{
    /// <summary>
    /// Represents a visual element explorer for the Pattern Editor.
    /// </summary>
    public interface IElementExplorer
    {
        /// <summary>
        /// Called when closing the explorer.
        /// </summary>
        void Cleanup();

        /// <summary>
        /// Occurs after the virtual selection changed.
        /// </summary>
        event EventHandler VirtualSelectionChanged;

        /// <summary>
        /// Clears the collection of items in the explorer.
        /// </summary>
        void ClearCollection();
        /// <summary>
        /// Provided a list of entities, selects the corresponding element references in the collection.
        /// </summary>
        /// <param name="entities">A collection of entities to search through.</param>
        void SelectElements(IList<Entity> entities);
        /// <summary>
        /// Clears existing seletion state from all the selected elements and removes references to the items in selection services.
        /// </summary>
        void ClearSelectedElements();
        /// <summary>
        /// Toggles the Selection State for each element and updates the reference in the selection service.
        /// </summary>
        /// <param name="entities"></param>
        void ToggleSelection(IList<Entity> entities);
        /// <summary>
        /// Initiates the synchronization of the collection.
        /// </summary>
        void Synchronize();

    }
}
