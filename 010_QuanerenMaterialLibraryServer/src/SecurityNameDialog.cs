/*
 * Shows a modal window bound to a small view model and returns the name entered, or null when the
 * window closes without a true dialog result.
 */
using System.Windows;
using Quaneren.Core;

namespace Quaneren.MaterialLibrary.Server {
	public class SecurityNameDialog : ObservableObject {
		public SecurityNameDialog(string title) {
			Title = title;
		}
		public string Title { get; }

		private string _name;
		public string Name {
			get => _name;
			set => Set(() => Name, ref _name, value);
		}

		public static string ShowDialog(string title) {
			var dialog = new SecurityNameDialog(title);
			var window = new SecurityNameWindow { DataContext = dialog };
			return window.ShowDialog() == true ? dialog.Name : null;
		}
	}
}
