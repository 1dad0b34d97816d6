using Quaneren.Core.Plotting;
using System;

namespace Quaneren.Presentation.Core.Data
{
    /// <summary>
    /// Editable store of cutting and plotting tools. Each change raises an event, and Save stores
    /// the collection.
    /// </summary>
    public interface IToolCollectionSource
    {
        ToolCollection GetToolCollection();
        /// <summary>
        /// Returns only the tools that match the predicate.
        /// </summary>
        ToolCollection GetToolCollection(Func<Tool, bool> predicate);

        void Add(Tool tool);
        event EventHandler<ToolEventArgs> ToolAdded;

        /// <summary>
        /// Returns false when the tool was not found or was not removed.
        /// </summary>
        bool Remove(Tool tool);
        event EventHandler<ToolEventArgs> ToolRemoved;

        /// <summary>
        /// Returns false when the old tool was not found or was not replaced.
        /// </summary>
        bool Replace(Tool oldTool, Tool newTool);
        event EventHandler<ToolReplacedEventArgs> ToolReplaced;

        void Save();

        /// <summary>
        /// Clears the tool collection and populates it with a default set of tools.
        /// </summary>
        void Reset();

        /// <summary>
        /// Released any resource tied to current tool collection and creates a new one.
        /// </summary>
        void Reload();
    }
}
