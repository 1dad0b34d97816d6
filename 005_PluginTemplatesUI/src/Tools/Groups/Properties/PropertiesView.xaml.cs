using System.Windows.Controls;

namespace Plugin.Templates.UI.Tools.Groups.Properties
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
