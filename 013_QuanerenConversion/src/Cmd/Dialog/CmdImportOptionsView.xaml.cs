/*
 * Code-behind for the import options view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Quaneren.Conversion.Cmd.Dialog
{
	public partial class CmdImportOptionsView : UserControl {
		
		public CmdImportOptionsView()
		{
			this.InitializeComponent();
		}
	}
}
