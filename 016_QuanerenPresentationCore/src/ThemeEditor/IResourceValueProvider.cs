/*
 * Supplies a resource value, typed only as object, through GetNewResource.
 */
namespace Quaneren.Presentation.Core.ThemeEditor
{
    public interface IResourceValueProvider
    {
        object GetNewResource();
    }
}
