using System;
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Plotting.UI
{
	/// <summary>
	/// Interaction logic for Connecting.xaml
	/// </summary>
	public partial class Connecting : Window
	{
		public Connecting()
		{
			InitializeComponent();

			// Done on Loaded because the native handle needed to grey the close button does not
			// exist in the constructor.
			Loaded += (s, e) =>
			{
				WindowExtensions.EnableWindowsCloseButton(this, false);
			};
		}

		/// <summary>
		/// Send cancel request to the calling code.
		/// </summary>
		public event EventHandler? Cancel;

		/// <summary>
		/// The dialog does not close itself; the listener decides when to close it.
		/// </summary>
		private void Cancel_Click(object sender, RoutedEventArgs e)
		{
			Cancel?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Set the level of the progress bar.
		/// </summary>
		/// <param name="progress">Toplevel progress value.</param>
		public void UpdateProgress(double progress)
		{
			Progress.Value = progress;
		}

		/// <summary>
		/// Set the actionable text to be displayed in this window.
		/// </summary>
		/// <param name="message">Text message to report what is happening.</param>
		public void UpdateStatus(string message)
		{
			Status.Text = message;
		}
	}
}
