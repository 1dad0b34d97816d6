using System.Windows.Controls;

namespace Quaneren.Presentation.Core.Editors.Info
{
	/// <summary>
	/// Interaction logic for InfoTipItemView.xaml
	/// </summary>
	public partial class InfoTipItemView : UserControl
	{
		/// <summary>
		/// Loads the view's markup; the bound data comes from the data context.
		/// </summary>
		public InfoTipItemView()
		{
			InitializeComponent();
		}
	}
}
