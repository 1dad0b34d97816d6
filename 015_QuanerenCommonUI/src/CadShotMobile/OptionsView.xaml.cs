using System.Windows.Controls;

namespace Quaneren.Common.UI.CadShotMobile
{
	/// <summary>
	/// Interaction logic for OptionsView.xaml.
	/// </summary>
	public partial class OptionsView : UserControl
	{
		/// <summary>
		/// Only loads the XAML layout for the options page.
		/// </summary>
		public OptionsView()
		{
			InitializeComponent();
		}
	}
}
