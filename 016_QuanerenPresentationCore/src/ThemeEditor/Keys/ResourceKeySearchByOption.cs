/*
 * Searches resource keys by name or by identifier; Name is the default.
 */
namespace Quaneren.Presentation.Core.ThemeEditor.Keys
{
    public enum ResourceKeySearchByOption
    {
        Name,
        Identifier
    }
}
