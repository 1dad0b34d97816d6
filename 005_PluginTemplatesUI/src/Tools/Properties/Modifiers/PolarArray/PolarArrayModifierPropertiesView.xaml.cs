/*
 * Code-behind for the polar array modifier's properties view; construction only loads its XAML
 * layout.
 */
using System.Windows.Controls;

namespace Plugin.Templates.UI.Tools.Properties.Modifiers.PolarArray
{
	/// <summary>
	/// Interaction logic for PolarArrayModifierPropertiesView.xaml
	/// </summary>
	public partial class PolarArrayModifierPropertiesView : UserControl
	{
		public PolarArrayModifierPropertiesView()
		{
			InitializeComponent();
		}
	}
}
