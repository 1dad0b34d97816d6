namespace Quaneren.Presentation.Core.AutomaticCleanup.Configurations
{
	public partial class AddConfigurationWindow
	{
		/// <inheritdoc />
		public AddConfigurationWindow()
		{
			// Loads the XAML for the add-configuration window.
			InitializeComponent();
		}

		/// <summary>
		/// OK closes the dialog with a true result.
		/// </summary>
		private void OkButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			DialogResult = true;
		}
	}
}
