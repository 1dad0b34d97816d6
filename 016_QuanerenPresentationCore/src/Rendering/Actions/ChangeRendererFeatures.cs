/*
 * Carries renderer feature switches as an action; the only switch held is fill outlining, which is
 * fixed when built and printed in the debug text.
 */
namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class ChangeRendererFeatures : PrecedingAction
    {
        #region Constructors
        public ChangeRendererFeatures(bool enableFillOutlining)
        {
            EnableFillOutlining = enableFillOutlining;
        }
        #endregion

        #region Properties
        public bool EnableFillOutlining { get; }
        public override string DebugInformation => $"{nameof(EnableFillOutlining)}: {EnableFillOutlining}";
        #endregion
    }
}
