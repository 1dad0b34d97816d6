using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Shared
{
	/// <summary>
	/// A user control that may be used to view and edit seam properties of continuous entities.
	/// </summary>
	public partial class SeamPropertiesView : UserControl
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SeamPropertiesView"/> class.
		/// </summary>
		public SeamPropertiesView()
		{
			// The view is given no data context here; the SeamProperties it binds to must be
			// assigned from outside.
			InitializeComponent();
		}
	}
}
