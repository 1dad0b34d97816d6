/*
 * Keeps the app running when the main window is closed: closing only hides the window and removes
 * its taskbar entry, unless the data context reports that a shutdown is in progress.
 */
using System;
using System.Windows;
using Quaneren.Presentation.Core.Controls;
using System.ComponentModel;

namespace Quaneren.MaterialLibrary.Server {
	public partial class MainWindow : UniformWindow {
		public MainWindow() {
			InitializeComponent();
		}

		private void MainWindow_OnClosing(Object sender, CancelEventArgs e) {
			if(DataContext is IForceClosingApplication context && context.IsShuttingDown) {
				e.Cancel = false;
				return;
			}
			ShowInTaskbar = false;
			Hide();
			e.Cancel = true;
		}
	}
}
