/*
 * User control that only loads its XAML.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.Toolbox.Properties
{
	public partial class CutToolPropertiesView : UserControl
	{
		public CutToolPropertiesView()
		{
			InitializeComponent();
		}
	}
}
