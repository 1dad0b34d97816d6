/*
 * User control whose layout and bindings come from RadiusAdjusterPropertiesView.xaml; the
 * constructor only loads that markup.
 */
using System.Windows.Controls;

namespace Plugin.Templates.UI.Tools.Properties.Adjusters.Radius
{
	/// <summary>
	/// Interaction logic for RadiusAdjusterPropertiesView.xaml
	/// </summary>
	public partial class RadiusAdjusterPropertiesView : UserControl
	{
		public RadiusAdjusterPropertiesView()
		{
			InitializeComponent();
		}
	}
}
