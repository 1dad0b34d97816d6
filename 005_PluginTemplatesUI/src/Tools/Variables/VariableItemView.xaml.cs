using System.Windows.Controls;

namespace Plugin.Templates.UI.Tools.Variables
{
	/// <summary>
	/// Interaction logic for VariableItemView.xaml
	/// </summary>
	public partial class VariableItemView : UserControl
	{
		/// <summary>
		/// This view only loads its XAML and holds no logic.
		/// </summary>
		public VariableItemView()
		{
			InitializeComponent();
		}
	}
}
