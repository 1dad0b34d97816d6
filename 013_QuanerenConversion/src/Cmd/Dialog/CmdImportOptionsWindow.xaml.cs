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
	}
}
