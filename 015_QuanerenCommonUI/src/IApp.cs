/*
 * Extends IUniformThemeApp with read-only access to the application's main WPF Window.
 */
using Quaneren.Presentation.Core.Themes;
using System.Windows;

namespace Quaneren.Common.UI
{
    public interface IApp : IUniformThemeApp
    {
        Window MainWindow { get; }
    }
}
