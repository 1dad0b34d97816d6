using System;

namespace Quaneren.Presentation.Core.Editors
{
    /// <summary>
    /// Represents a closable editing tool.
    /// </summary>
    /// <remarks>
    /// Any tools that implement this interface will require a <see cref="ToolConductor"/> to close tools.
    /// </remarks>
    public interface IClosableTool
    {
        /// <summary>
        /// Occurs when close is requested.
        /// </summary>
        event EventHandler<CloseToolEventArgs> CloseRequested;
    }
}
