/*
 * Carries the desired render size for a target as an action; the size is stored unchecked, so zero
 * or negative values pass through.
 */
using SharpDX;

namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class BindTarget : PrecedingAction
    {
        #region Constructors
        public BindTarget(Size2 desiredRenderSize)
        {
            Size = desiredRenderSize;
        }
        #endregion

        #region Properties
        public Size2 Size { get; }
        public override string DebugInformation => $"{nameof(Size)}: {Size}";
        #endregion
    }
}
