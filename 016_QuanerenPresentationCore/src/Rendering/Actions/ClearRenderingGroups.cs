/*
 * Data-free action whose type alone carries its meaning.
 */
namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class ClearRenderingGroups : PrecedingAction
    {
        public ClearRenderingGroups()
        {
        }
    }
}
