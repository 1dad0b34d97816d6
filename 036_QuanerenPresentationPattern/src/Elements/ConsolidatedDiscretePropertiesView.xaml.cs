using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements
{
	/// <summary>
	/// Interaction logic for the <see cref="ConsolidatedDiscretePropertiesView" /> class.
	/// </summary>
	public partial class ConsolidatedDiscretePropertiesView
	{
		#region constructors ============================================================

		/// <summary>
		/// Initializes a new instance of the <see cref="ConsolidatedDiscretePropertiesView" /> class.
		/// </summary>
		public ConsolidatedDiscretePropertiesView()
		{
			// Loads the XAML layout; the markup declares no content.
			InitializeComponent();
		}

		#endregion ======================================================================
	}
}
