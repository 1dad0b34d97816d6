/*
 * Marker action with no data that requests a library restore.
 */
using Quaneren.Core.Nesting.MaterialLibrary;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class RestoreLibraryAction : MaterialLibraryAction
    {
    }
}
