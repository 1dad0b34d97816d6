/*
 * Carries one boolean as an action telling whether the rendering valve should be held open; it is
 * fixed when built and printed in the debug text.
 */
namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class HoldOpenRenderingValve : PrecedingAction
    {
        #region Constructors
        public HoldOpenRenderingValve(bool holdOpen)
        {
            HoldOpen = holdOpen;
        }
        #endregion

        #region Properties
        public bool HoldOpen { get; }
        public override string DebugInformation => $"{nameof(HoldOpen)}: {HoldOpen}";
        #endregion
    }
}
