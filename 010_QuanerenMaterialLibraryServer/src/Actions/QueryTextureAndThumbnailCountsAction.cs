/*
 * Marker action with no data, requesting the texture and thumbnail counts.
 */
namespace Quaneren.MaterialLibrary.Server.Actions
{
    public class QueryTextureAndThumbnailCountsAction : MaterialLibraryAction
    {
    }
}
