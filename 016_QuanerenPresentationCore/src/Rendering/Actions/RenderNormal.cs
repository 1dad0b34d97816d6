namespace Quaneren.Presentation.Core.Rendering.Actions
{
    /// <summary>
    /// An action that rebuilds all render elements, removing temporary aggregates.
    /// </summary>
    public class RenderNormal : PrecedingAction
    {
    }
}
