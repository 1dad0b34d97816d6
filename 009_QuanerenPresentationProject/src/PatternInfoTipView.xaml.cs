/*
 * Code-behind for a WPF user control whose constructor loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Project
{
	public partial class PatternInfoTipView : UserControl
	{
		public PatternInfoTipView() => InitializeComponent();
	}
}
