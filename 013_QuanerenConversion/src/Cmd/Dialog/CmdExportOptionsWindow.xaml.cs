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
	}
}
