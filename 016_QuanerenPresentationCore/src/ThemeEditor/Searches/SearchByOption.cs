/*
 * Four search criteria: key, friendly name, colour or category.
 */
namespace Quaneren.Presentation.Core.ThemeEditor.Searches
{
    public enum SearchByOption
    {
        Key,
        FriendlyName,
        Color,
        Category
    }
}
