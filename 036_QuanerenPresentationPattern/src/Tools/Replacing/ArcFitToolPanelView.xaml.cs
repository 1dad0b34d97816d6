/*
 * Code-behind for the arc fit tool's panel; it only loads its XAML content.
 */
using Quaneren.Presentation.Pattern.Tools.Selectors;
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
	public partial class ArcFitToolPanelView : UserControl
	{
		public ArcFitToolPanelView()
		{
			InitializeComponent();
		}
	}
}
