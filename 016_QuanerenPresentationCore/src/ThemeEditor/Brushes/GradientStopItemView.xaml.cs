namespace Quaneren.Presentation.Core.ThemeEditor.Brushes
{
	/// <summary>
	/// Interaction logic for GradientStopItemView.xaml
	/// </summary>
	public partial class GradientStopItemView 
	{
		/// <summary>
		/// Builds the controls declared in the matching XAML file.
		/// </summary>
		public GradientStopItemView()
		{
			this.InitializeComponent();
		}
	}
}
