/*
 * Event arguments carrying one NamedPipeEvent, either passed in or built from its parts, with no
 * data, no direction and the normal icon as defaults.
 */
using System;

namespace Quaneren.Core.IO
{
   public class NamedPipeEventArgs : EventArgs
   {
      public NamedPipeEventArgs(NamedPipeEvent pipeEvent)
      {
         Event = pipeEvent;
      }

      public NamedPipeEventArgs(string pipeName, string message, string data = null, NamedPipeEventDirection direction = NamedPipeEventDirection.None, NamedPipeEventIcon icon = NamedPipeEventIcon.Normal)
      {
         Event = new NamedPipeEvent(pipeName, message, data, direction, icon);
      }

      public NamedPipeEvent Event { get; }
   }
}
