/*
 * Exposes a CancellationToken that holders of this state can check to stop work.
 */
using System.Threading;

namespace Quaneren.Presentation.Core
{
    public interface ICancellableState
    {
        CancellationToken CancellationToken { get; }
    }
}
