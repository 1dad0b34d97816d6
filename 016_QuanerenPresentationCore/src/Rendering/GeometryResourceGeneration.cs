/*
 * Two geometry resource generation choices, New and Recycle; New is the default.
 */
namespace Quaneren.Presentation.Core.Rendering
{
    public enum GeometryResourceGeneration
    {
        New,
        Recycle
    }
}
