/*
 * Marker action with no data that requests a library reset.
 */
namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class ResetLibraryAction : MaterialLibraryAction
    {
    }
}
