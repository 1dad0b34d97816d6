using System;

namespace Quaneren.Presentation.Core.Behaviors
{
    /// <summary>
    /// Interaface for (view)models that do not implement the INotifyPropertyChanged
    /// interface for message relays and want to trigger the ScrollIntoView behaviour.
    /// </summary>
    public interface IScrollIntoViewDataContext
    {
        /// <summary>
        /// Event to notify binding controls of a request to bring the related UI item into view.
        /// </summary>
        /// <remarks>
        /// While the ScrollIntoViewEventArgs object that is passed with the event
        /// includes an object item, it is not required/used or checked.
        /// </remarks>
        event EventHandler<ScrollIntoViewEventArgs> RequestBringIntoView;
    }
}
