/*
 * Carries one flag telling whether brushes should be cloned, stored as given when the action is
 * built.
 */
namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class RequestBrushes : PrecedingAction
    {
        #region Constructors
        public RequestBrushes(bool isCloningBrushes)
        {
            IsCloningBrushes = isCloningBrushes;
        }
        #endregion

        #region Properties
        public bool IsCloningBrushes { get; }
        #endregion
    }
}
