using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements
{
	/// <summary>
	/// Interaction logic for the <see cref="ConsolidatedDiscreteGeometryView" /> class.
	/// </summary>
	public partial class ConsolidatedDiscreteGeometryView
	{
		#region constructors ============================================================

		/// <summary>
		/// Initializes a new instance of the <see cref="ConsolidatedDiscreteGeometryView" /> class.
		/// </summary>
		public ConsolidatedDiscreteGeometryView()
		{
			// Loads the XAML layout, which holds only an empty private stack panel.
			InitializeComponent();
		}

		#endregion ======================================================================
	}
}
