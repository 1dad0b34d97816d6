/*
 * Read-only projector label options: whether a label is shown, and its character count.
 */
namespace Quaneren.Core.CallabexDiscovery
{
    public interface IProjectorSettings
    {
        bool ShowProjectionLabel { get; }

        int ProjectionDisplayCharacters { get; }
    }
}
