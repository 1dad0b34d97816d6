namespace Quaneren.Presentation.Core.ThemeEditor.Brushes
{
	/// <summary>
	/// Interaction logic for LinearGradientBrushPickerView.xaml
	/// </summary>
	public partial class LinearGradientBrushPickerView 
	{
		/// <summary>
		/// Builds the controls declared in the matching XAML file.
		/// </summary>
		public LinearGradientBrushPickerView()
		{
			this.InitializeComponent();
		}
	}
}
