/*
 * Code-behind for the product about view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Quaneren.Common.UI.About
{
	public partial class AboutProductView
	{
		public AboutProductView()
		{
			InitializeComponent();
		}
	}
}
