/*
 * Three processing states, Granted, Denied and None, with None as the zero default.
 */
namespace Quaneren.Presentation.Core.Rendering
{
    public enum ResourceProcessingState
    {
        None,
        Granted,
        Denied
    }
}
