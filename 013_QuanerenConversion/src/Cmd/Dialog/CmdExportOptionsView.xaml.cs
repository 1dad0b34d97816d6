/*
 * Code-behind for the export options view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Quaneren.Conversion.Cmd.Dialog
{
    public partial class CmdExportOptionsView : UserControl {
		
		public CmdExportOptionsView()
		{
			this.InitializeComponent();
		}
    }
}
