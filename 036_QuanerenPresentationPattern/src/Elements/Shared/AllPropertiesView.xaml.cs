using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Shared
{
	/// <summary>
	/// Interaction logic for AllPropertiesView.xaml
	/// </summary>
	public partial class AllPropertiesView : UserControl
	{
		public AllPropertiesView()
		{
			// This control sets no data context of its own.
			InitializeComponent();
		}
	}
}
