/*
 * Action with no fields; only its type conveys anything.
 */
namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class ClearView : PrecedingAction
    {
        #region Constructors
        public ClearView()
        {
        }
        #endregion
    }
}
