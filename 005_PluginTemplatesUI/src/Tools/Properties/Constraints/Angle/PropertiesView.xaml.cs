using System.Windows.Controls;

namespace Plugin.Templates.UI.Tools.Properties.Constraints.Angle
{
	/// <summary>
	/// Interaction logic for PropertiesView.xaml
	/// </summary>
	public partial class PropertiesView : UserControl
	{
		public PropertiesView()
		{
			InitializeComponent();
		}
	}
}
