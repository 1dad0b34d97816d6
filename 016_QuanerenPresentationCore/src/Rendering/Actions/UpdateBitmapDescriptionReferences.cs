/*
 * Data-free action; its constructor sets nothing, so only the type conveys the request.
 */
namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class UpdateBitmapDescriptionReferences : PrecedingAction
    {
        #region Constructors
        public UpdateBitmapDescriptionReferences()
        {
        }
        #endregion
    }
}
