using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Conversion.Cmd.Dialog
{
	public partial class CmdImportOptionsWindow : UniformWindow {
		/// <summary>
		/// Window that hosts the CMD import options; its layout comes from XAML.
		/// </summary>
		public CmdImportOptionsWindow()
		{
			this.InitializeComponent();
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
