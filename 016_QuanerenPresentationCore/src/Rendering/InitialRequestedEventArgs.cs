using System;
using System.Threading;

namespace Quaneren.Presentation.Core.Rendering
{
    /// <summary>
    /// Raised on the render thread by <see cref="Canvas.InitialRequested"/> with the parameter the
    /// render thread was started with.
    /// </summary>
    public class InitialRequestedEventArgs : EventArgs
    {
        public InitialRequestedEventArgs(object parameter, CancellationToken cancellationToken)
        {
            Parameter = parameter;
            CancellationToken = cancellationToken;
        }

        public object Parameter { get; }

        public CancellationToken CancellationToken { get; }
    }
}
