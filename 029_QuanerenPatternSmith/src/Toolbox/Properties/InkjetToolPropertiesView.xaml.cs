/*
 * User control that only loads its XAML.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.Toolbox.Properties
{
	public partial class InkjetToolPropertiesView : UserControl
	{
		public InkjetToolPropertiesView()
		{
			InitializeComponent();
		}
	}
}
