using System.Windows.Controls;

namespace Quaneren.Common.UI.CadShotMobile
{
	/// <summary>
	/// Interaction logic for CadShotMobilePropertiesView.xaml.
	/// </summary>
	public partial class CadShotMobilePropertiesView : UserControl
	{
		/// <summary>
		/// Only loads the XAML; the panel's behaviour lives in its bound properties object.
		/// </summary>
		public CadShotMobilePropertiesView()
		{
			InitializeComponent();
		}
	}
}
