/*
 * Carries one boolean as an action saying whether the rendering valve is shut off; it is fixed
 * when built and shown in the debug text.
 */
namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class ShutoffRenderingValve : PrecedingAction
    {
        #region Constructors
        public ShutoffRenderingValve(bool shutoff)
        {
            Shutoff = shutoff;
        }
        #endregion

        #region Properties
        public bool Shutoff { get; }
        public override string DebugInformation => $"{nameof(Shutoff)}: {Shutoff}";
        #endregion
    }
}
