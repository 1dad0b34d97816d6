/*
 * Splash window that closes itself once its fade-out visual state completes.
 */
using System;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.PatternSmith.Launcher
{
    public partial class MainWindow: UniformSplashWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        void FadeOutVisualState_OnCompleted(object sender, EventArgs e)
        {
            Close();
        }
    }
}
