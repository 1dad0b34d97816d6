namespace Quaneren.Presentation.Core.ThemeEditor.Brushes
{
	/// <summary>
	/// Interaction logic for BrushTypeView.xaml
	/// </summary>
	public partial class BrushTypeView 
	{
		/// <summary>
		/// Builds the controls declared in the matching XAML file.
		/// </summary>
		public BrushTypeView()
		{
			this.InitializeComponent();
		}
	}
}
