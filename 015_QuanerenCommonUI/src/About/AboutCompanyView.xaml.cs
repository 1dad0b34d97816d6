/*
 * Code-behind for the company about view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Quaneren.Common.UI.About
{
	public partial class AboutCompanyView
	{
		public AboutCompanyView()
		{
			InitializeComponent();
		}
	}
}
