/*
 * Action with no data; it names no descriptions, so only its type matters.
 */
namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class UnshelveRenderDescriptions : PrecedingAction
    {
        #region Constructors
        public UnshelveRenderDescriptions()
        {
        }
        #endregion
    }
}
