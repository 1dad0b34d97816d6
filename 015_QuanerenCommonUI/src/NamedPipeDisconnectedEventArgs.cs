/*
 * Event data telling handlers of a named-pipe disconnection whether the pipe was broken.
 */
using System;

namespace Quaneren.Common.UI
{
    public class NamedPipeDisconnectedEventArgs : EventArgs
    {
        public NamedPipeDisconnectedEventArgs(bool isPipeBroken)
        {
            IsPipeBroken = isPipeBroken;
        }

        public bool IsPipeBroken { get; }
    }
}
