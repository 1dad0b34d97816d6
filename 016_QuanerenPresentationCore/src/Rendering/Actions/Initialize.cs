/*
 * Action without data; its type alone signals initialization.
 */
namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class Initialize : PrecedingAction
    {
        #region Constructors
        public Initialize()
        {
        }
        #endregion
    }
}
