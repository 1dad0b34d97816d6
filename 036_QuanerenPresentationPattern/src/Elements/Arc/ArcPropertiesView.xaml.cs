using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Arc
{
	/// <summary>
	/// Interaction logic for ArcPropertiesView.
	/// </summary>
	public partial class ArcPropertiesView : UserControl
	{
		/// <summary>
		/// The view defines no content of its own.
		/// </summary>
		public ArcPropertiesView()
		{
			InitializeComponent();
		}
	}
}
