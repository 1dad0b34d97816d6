/*
 * Carries both tools of a replacement and the reference each had. In
 * ToolCollectionFileSource.Replace, the old reference is taken before the swap and the new one
 * after it. All four arguments are required, and a null throws ArgumentNullException.
 */
using System;
using Quaneren.Core.Plotting;

namespace Quaneren.Presentation.Core.Data
{
    public class ToolReplacedEventArgs : EventArgs
    {
        private readonly Tool _oldTool;
        private readonly ToolReference _oldToolReference;
        private readonly Tool _newTool;
        private readonly ToolReference _newToolReference;

        public ToolReplacedEventArgs(Tool oldTool, ToolReference oldToolReference, Tool newTool, ToolReference newToolReference)
        {
            _oldTool = oldTool ?? throw new ArgumentNullException(nameof(oldTool));
            _oldToolReference = oldToolReference ?? throw new ArgumentNullException(nameof(oldToolReference));
            _newTool = newTool ?? throw new ArgumentNullException(nameof(newTool));
            _newToolReference = newToolReference ?? throw new ArgumentNullException(nameof(newToolReference));
        }

        public Tool OldTool => _oldTool;

        public ToolReference OldToolReference => _oldToolReference;

        public Tool NewTool => _newTool;

        public ToolReference NewToolReference => _newToolReference;
    }
}
