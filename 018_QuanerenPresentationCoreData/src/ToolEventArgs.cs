/*
 * Carries the tool an event concerns and its reference. The tool must not be null, but the
 * reference may be null.
 */
using System;
using Quaneren.Core.Plotting;

namespace Quaneren.Presentation.Core.Data
{
    public class ToolEventArgs : EventArgs
    {
        private readonly Tool _tool;
        private readonly ToolReference _toolReference;

        public ToolEventArgs(Tool tool, ToolReference toolReference)
        {
            _tool = tool ?? throw new ArgumentNullException(nameof(tool));
            _toolReference = toolReference;
        }

        public Tool Tool => _tool;

        public ToolReference ToolReference => _toolReference;
    }
}
