using System;

namespace Quaneren.Presentation.Core.Behaviors
{
    /// <summary>
    /// Represents a source of for explicit binding behavior events.
    /// </summary>
    public interface IExplicitBindingSource
    {
        /// <summary>
        /// Occurs when a binding source update is requested.
        /// </summary>
        event EventHandler<EventArgs<object>> BindingSourceUpdate;
    }
}
