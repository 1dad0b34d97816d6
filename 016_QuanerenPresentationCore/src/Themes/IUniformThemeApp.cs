/*
 * Application contract giving a WPF ResourceDictionary, the theme assembly name and the theme
 * settings.
 */
using System.Windows;

namespace Quaneren.Presentation.Core.Themes
{
    public interface IUniformThemeApp
    {
        ResourceDictionary Resources { get; }
        string ThemeAssemblyName { get; }
        IThemeSettings Settings { get; }
    }
}
