using System;
using System.Reflection;
using System.Windows;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.ThemeEditor.Resources
{
    /// <summary>
    /// A window the theme editor can snoop; the editor hooks its mouse and key events while it is
    /// the selected one.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class SnoopingWindowItem : ObservableObject
    {
        public SnoopingWindowItem(ISnoopingPreviewSettings context, Window window)
        {
            Context = context ?? throw new ArgumentNullException(nameof(context));
            Window = window ?? throw new ArgumentNullException(nameof(window));
        }

        public ISnoopingPreviewSettings Context { get; }

        public Window Window { get; }

        /// <summary>
        /// The window's title, or its type name when it has none.
        /// </summary>
        public string Title => string.IsNullOrWhiteSpace(Window.Title) ? Window.GetType().Name : Window.Title;
    }
}
