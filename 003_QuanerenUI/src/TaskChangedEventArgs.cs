/*
 * Event data carrying why a task changed; the cause is fixed at construction and read-only
 * outside.
 */
namespace Quaneren.UI
{
    using System;

    public class TaskChangedEventArgs : EventArgs
    {
        TaskChangedCause _cause;

        public TaskChangedEventArgs(TaskChangedCause cause)
        {
            Cause = cause;
        }

        public TaskChangedCause Cause
        {
            get => _cause;
            private set => _cause = value;
        }
    }
}
