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
	}
}
