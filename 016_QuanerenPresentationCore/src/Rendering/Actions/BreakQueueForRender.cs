using JetBrains.Annotations;

namespace Quaneren.Presentation.Core.Rendering.Actions
{
    /// <summary>
    /// A preceding action default named for a queue work stoppage. The
    /// reset event is captured as queue locking event and when
    /// hit the action queue for the render thread will abort
    /// and a render event will be triggered.
    /// </summary>
    [PublicAPI]
    public class BreakQueueForRender : PrecedingAction
    {
        /// <summary>
        /// Carries no data; its type alone marks the stop point in the queue.
        /// </summary>
        public BreakQueueForRender() { }
    }
}
