using System.Windows.Controls;

namespace Quaneren.Common.UI.CadShotMobile
{
	/// <summary>
	/// Interaction logic for InformationView.xaml.
	/// </summary>
	public partial class InformationView : UserControl
	{
		/// <summary>
		/// Only loads the XAML layout for the information page.
		/// </summary>
		public InformationView()
		{
			InitializeComponent();
		}
	}
}
