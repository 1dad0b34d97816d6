namespace Quaneren.Presentation.Core.Rendering.Actions
{
    /// <summary>
    /// This doesn't actually do anything other than change the properties of the RenderTarget. It
    /// doesn't rebuild the renderer, update the images, render the RenderDescription's, or anything else.
    /// </summary>
    public class ChangeCurrentView : PrecedingAction
    {
        #region Constructors
        public ChangeCurrentView(View view)
        {
            View = view;
        }
        #endregion

        #region Properties
        public View View { get; }
        #endregion
    }
}
