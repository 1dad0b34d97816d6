/*
 * Base event-args type for preceding actions; subclasses may override the default debug text.
 */
using System;

namespace Quaneren.Presentation.Core.Rendering
{
    public abstract class PrecedingAction : EventArgs
    {
        public virtual string DebugInformation
        {
            get { return "No debug information available."; }
        }
    }
}
