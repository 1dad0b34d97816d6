/*
 * Action with no data; the type itself is the whole message.
 */
namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class ClearBitmapImages : PrecedingAction
    {
        #region Constructors
        public ClearBitmapImages()
        {
            
        }
        #endregion
    }
}
