using System.Windows.Controls;

namespace Plugin.Templates.UI.Tools.Properties.Adjusters.Tool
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
