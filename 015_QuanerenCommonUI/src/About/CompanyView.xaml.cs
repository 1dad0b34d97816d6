/*
 * Code-behind for the company view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Quaneren.Common.UI.About
{
	public partial class CompanyView
	{
		public CompanyView()
		{
			InitializeComponent();
		}
	}
}
