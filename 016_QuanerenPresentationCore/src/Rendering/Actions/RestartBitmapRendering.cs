/*
 * Empty action type; it declares no constructor or members of its own.
 */
namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class RestartBitmapRendering : PrecedingAction
    {

    }
}
