/*
 * Splash window that closes itself when its fade-out visual state's completion handler runs, so
 * the fade finishes before the window disappears.
 */
using System;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Themes;
using System.Windows;
using System.Windows.Media.Animation;

namespace Quaneren.MaterialLibrary.Launcher
{
    public partial class MainWindow : UniformSplashWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void FadeOutVisualState_OnCompleted(object sender, EventArgs e)
        {
            Close();
        }
    }
}
