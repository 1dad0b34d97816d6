/*
 * Code-behind for the convert-to-Bezier panel; it only loads its XAML content.
 */
using Quaneren.Presentation.Pattern.Tools.Selectors;
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
	public partial class ConvertToBezierToolPanelView : UserControl
	{
		public ConvertToBezierToolPanelView()
		{
			InitializeComponent();
		}
	}
}
