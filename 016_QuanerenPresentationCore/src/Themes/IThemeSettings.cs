/*
 * Holds the index of the selected theme, both readable and writable.
 */
namespace Quaneren.Presentation.Core.Themes
{
    public interface IThemeSettings
    {
        int SelectedThemeIndex { get; set; }
    }
}
