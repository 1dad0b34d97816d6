/*
 * Carries grid properties, a render size and a cancellation token as an action for rebuilding the
 * grid; nothing is validated, so null properties are stored as given.
 */
using SharpDX;
using System.Threading;

namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class RebuildGrid : PrecedingAction
    {
        #region Constructors
        public RebuildGrid(GridProperties properties, Size2 renderSize, CancellationToken cancellationToken)
        {
            Properties = properties;
            RenderSize = renderSize;
            CancellationToken = cancellationToken;
        }
        #endregion

        #region Properties
        public GridProperties Properties { get; }
        public Size2 RenderSize { get; }
        public CancellationToken CancellationToken { get; }
        #endregion
    }
}
