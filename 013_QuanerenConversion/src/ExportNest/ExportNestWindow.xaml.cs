using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Conversion.ExportNest
{
	public partial class ExportNestWindow : UniformWindow
	{
		/// <summary>
		/// InitializeComponent loads the XAML; the DataContext is set by the caller.
		/// </summary>
		public ExportNestWindow()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The OK button closes the dialog with a true result; Cancel closes it through IsCancel.
		/// </summary>
		private void OkButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			DialogResult = true;
		}
	}
}
