/*
 * Carries a new clear color as an action; the Color4 is stored as given and printed through its
 * own ToString in the debug text.
 */
using SharpDX;

namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class ChangeClearColor : PrecedingAction
    {
        #region Constructors
        public ChangeClearColor(Color4 color)
        {
            Color = color;
        }
        #endregion

        #region Properties
        public Color4 Color { get; }
        public override string DebugInformation => $"{nameof(Color)}: {Color}";
        #endregion
    }
}
