namespace Quaneren.Presentation.Core.PatternEditing.Search
{
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for ProcessTools.xaml
	/// </summary>
	public partial class ProcessTools : UserControl
	{
		/// <summary>
		/// The visual tree and bindings come from the markup, so the constructor only loads it.
		/// </summary>
		public ProcessTools()
		{
			this.InitializeComponent();
		}
	}
}
