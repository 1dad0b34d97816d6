/*
 * Carries the chosen renderer option as an action, stored as given with no range check and shown
 * by its ToString in the debug text.
 */
namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class ChangeRenderer : PrecedingAction
    {
        #region Constructors
        public ChangeRenderer(RendererOption option)
        {
            Option = option;
        }
        #endregion

        #region Properties
        public RendererOption Option { get; }
        public override string DebugInformation => $"{nameof(Option)}: {Option}";
        #endregion
    }
}
