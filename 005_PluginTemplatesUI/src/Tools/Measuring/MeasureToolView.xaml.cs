using System.Windows.Controls;

namespace Plugin.Templates.UI.Tools.Measuring
{
	/// <summary>
	/// Interaction logic for MeasureToolView.xaml
	/// </summary>
	public partial class MeasureToolView : UserControl
	{
		/// <summary>
		/// The view holds no logic; it binds to the Tool set as its DataContext.
		/// </summary>
		public MeasureToolView()
		{
			InitializeComponent();
		}
	}
}
