using System.Windows.Controls;

namespace Plugin.Templates.UI.Tools.Properties.Modifiers.Array
{
	/// <summary>
	/// Interaction logic for ArrayModifierPropertiesView.xaml
	/// </summary>
	public partial class ArrayModifierPropertiesView : UserControl
	{
		public ArrayModifierPropertiesView()
		{
			InitializeComponent();
		}
	}
}
