using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Conversion.Cmd.Dialog
{
	public partial class CmdExportOptionsWindow : UniformWindow {
		/// <summary>
		/// Window that hosts the CMD export options; its layout comes from XAML.
		/// </summary>
		public CmdExportOptionsWindow()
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
