/*
 * Code-behind for the spline conversion panel; it only loads its XAML content.
 */
using Quaneren.Presentation.Pattern.Tools.Selectors;
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
	public partial class ConvertToSplineToolPanelView : UserControl
	{
		public ConvertToSplineToolPanelView()
		{
			InitializeComponent();
		}
	}
}
