/*
 * Marker action with no data that requests a library save.
 */
using Quaneren.Core.Nesting.MaterialLibrary;

namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class SaveLibraryAction : MaterialLibraryAction
    {
    }
}
