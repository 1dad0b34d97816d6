namespace Quaneren.Presentation.Core.Rendering.Actions
{
    /// <summary>
    /// An action that changes what is visible in the control.
    /// </summary>
    public class ChangePanningView : PrecedingAction
    {
    }
}
