using System;
using System.Windows;

namespace Quaneren.MaterialLibrary.Installer
{
    /// <summary>
    /// The wizard: shows the active page of its MainWindowContext, with the page's Back, Next and
    /// Finish commands and the context's Cancel, and closes when the context requests it.
    /// </summary>
    public partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
            DataContextChanged += MainWindow_DataContextChanged;
        }

        private void MainWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is MainWindowContext oldContext)
            {
                oldContext.CloseRequested -= Context_CloseRequested;
            }

            if (e.NewValue is MainWindowContext newContext)
            {
                newContext.CloseRequested += Context_CloseRequested;
            }
        }

        private void Context_CloseRequested(object sender, EventArgs e)
        {
            Close();
        }
    }
}
