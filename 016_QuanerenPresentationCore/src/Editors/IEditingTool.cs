using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Inputs;
using System;
using System.Collections.Generic;

namespace Quaneren.Presentation.Core.Editors
{
    /// <summary>
    /// Represents an pattern editing tool panel.
    /// </summary>
    public interface IEditingTool : IClosableTool, IContextWithBindImage
    {
        /// <summary>
        /// Gets the name of the tool.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets a description of the tool.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets the profile manager to be used for input profiles within the tool.
        /// </summary>
        ProfileManager ProfileManager { get; }

        /// <summary>
        /// Gets any entities to be hidden from rendering for the duration of the tool's lifetime.
        /// </summary>
        IEnumerable<Guid> HiddenEntities { get; }

        /// <summary>
        /// Gets an object collection helpful to support tool operation.
        /// </summary>
        IEnumerable<object> HelpTextItems { get; }

        /// <summary>
        /// Gets whether or not entities can be selected using left click in this tool.
        /// </summary>
        bool IsAllowingEntitySelection { get; }

        /// <summary>
        /// Gets or sets the maximum number of entities that can be selected.
        /// Use 1 for single entity selection.
        /// </summary>
        int MaximumSelectionCount { get; set; }

        /// <summary>
        /// Gets or sets the filter function that can only select the matching result.
        /// Returns false if an entity being clicked does not match the function's criteria.
        /// </summary>
        Func<Entity, bool> SelectionFilterFunction { get; set; }

        /// <summary>
        /// Gets or sets a filter function that accepts only matching results from a marquee selection.
        /// The incoming enumerable contains all the entities inside the selection rectangle.
        /// </summary>
        Func<IEnumerable<Entity>, IEnumerable<Entity>> SelectionFilterFunctionForMarquee { get; set; }

        /// <summary>
        /// Called when the tool is closed so that cleanup related tasks can be performed.
        /// </summary>
        void Cleanup();

        /// <summary>
        /// Requests focus on the tool associate UI if applicable.
        /// Use to set default focus when the tool is opened.
        /// </summary>
        void Focus();

        /// <summary>
        /// Requests focus with an argument.
        /// </summary>
        /// <param name="state">The user data needing after focusing.</param>
        void Focus(object state);
    }
}
