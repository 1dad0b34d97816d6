/*
 * Action with no fields, meaningful only through its type.
 */
namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class RebuildBrushes : PrecedingAction
    {
        #region Constructors
        public RebuildBrushes()
        {
        }
        #endregion
    }
}
