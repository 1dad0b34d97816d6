/*
 * Code-behind for the filter and point-spacing views. Each constructor only loads its XAML through
 * InitializeComponent, and all behaviour comes from the markup and its bindings.
 */
namespace Quaneren.Presentation.Core.AutomaticCleanup.Filters
{
	public partial class FiltersView
	{
		public FiltersView()
		{
			InitializeComponent();
		}
	}

	public partial class InlineFilterView
	{
		/// <inheritdoc />
		public InlineFilterView()
		{
			InitializeComponent();
		}
	}

	public partial class PointSpacingArcView
	{
		/// <inheritdoc />
		public PointSpacingArcView()
		{
			InitializeComponent();
		}
	}

	public partial class PointSpacingKeepView
	{
		/// <inheritdoc />
		public PointSpacingKeepView()
		{
			InitializeComponent();
		}
	}

	public partial class PointSpacingPointsView
	{
		/// <inheritdoc />
		public PointSpacingPointsView()
		{
			InitializeComponent();
		}
	}

	public partial class PointSpacingRemoveView
	{
		/// <inheritdoc />
		public PointSpacingRemoveView()
		{
			InitializeComponent();
		}
	}
}
