/*
 * Data-free action; nothing is set when it is built, so only its type matters.
 */
namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class OpenRenderingValve : PrecedingAction
    {
        #region Construcotrs
        public OpenRenderingValve()
        {
            
        }
        #endregion
    }
}
