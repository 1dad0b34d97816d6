/*
 * A state contract with a single CleanupTool method.
 */
namespace Quaneren.Presentation.Imaging.States
{
    public interface IToolState
    {
        void CleanupTool();
    }
}
