/*
 * Carries a view in an action marking the end of bitmap rendering; the view is stored unchecked
 * and may be null.
 */
namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class EndBitmapRendering : PrecedingAction
    {
        #region Constructors
        public EndBitmapRendering(View view)
        {
            View = view;
        }
        #endregion

        #region Properties
        public View View { get; }
        #endregion
    }
}
