using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Conversion.ExportNest
{
	public partial class ExportNestWindow : UniformWindow
	{
		/// <summary>
		/// InitializeComponent loads the XAML; the DataContext is set by the caller.
		/// </summary>
		public ExportNestWindow()
		{
			InitializeComponent();
		}
	}
}
