using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Arc
{
	/// <summary>
	/// Interaction logic for ArcGeometryView.xaml.
	/// </summary>
	public partial class ArcGeometryView : UserControl
	{
		/// <summary>
		/// Holds a single shared panel that geometry editors are placed into.
		/// </summary>
		public ArcGeometryView()
		{
			InitializeComponent();
		}
	}
}
