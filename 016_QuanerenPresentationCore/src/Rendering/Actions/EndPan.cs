/*
 * Carries the state for ending a pan as an action: a view plus optional grid properties, render
 * size and bitmap description, none of them checked.
 */
using Quaneren.Presentation.Core.Rendering.Elements;
using SharpDX;

namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class EndPan : PrecedingAction
    {
        #region Constructors
        public EndPan(View view, GridProperties gridProperties = null, Size2? renderSize = null, BitmapDescription bitmapDescription = null)
        {
            View = view;
            GridProperties = gridProperties;
            // As in BeginPan, an omitted size becomes Size2.Empty.
            RenderSize = renderSize ?? Size2.Empty;
            BitmapDescription = bitmapDescription;
        }
        #endregion

        #region Properties
        public View View { get; }
        public GridProperties GridProperties { get; }
        public Size2 RenderSize { get; }
        public BitmapDescription BitmapDescription { get; }
        #endregion
    }
}
