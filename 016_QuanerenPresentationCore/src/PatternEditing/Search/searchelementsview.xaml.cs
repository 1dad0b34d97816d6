namespace Quaneren.Presentation.Core.PatternEditing.Search
{
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for SearchElementsView.xaml
	/// </summary>
	public partial class SearchElementsView : UserControl
	{
		/// <summary>
		/// The visual tree and bindings come from the markup, so the constructor only loads it.
		/// </summary>
		public SearchElementsView()
		{
			this.InitializeComponent();
		}
	}
}
