namespace Quaneren.Presentation.Core.PatternEditing.Search
{
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for AlignmentLayers.xaml
	/// </summary>
	public partial class AlignmentLayers : UserControl
	{
		/// <summary>
		/// The visual tree and bindings come from the markup, so the constructor only loads it.
		/// </summary>
		public AlignmentLayers()
		{
			this.InitializeComponent();
		}
	}
}
