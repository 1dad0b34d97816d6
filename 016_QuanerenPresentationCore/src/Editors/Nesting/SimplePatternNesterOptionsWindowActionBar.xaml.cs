using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.Editors.Nesting
{
    /// <summary>
    /// Interaction logic for SimplePatternNesterOptionsWindowActionBar.xaml
    /// </summary>
    public partial class SimplePatternNesterOptionsWindowActionBar : UserControl
	{
		/// <summary>
		/// InitializeComponent loads the XAML layout, so it must run before the bar is shown.
		/// </summary>
		public SimplePatternNesterOptionsWindowActionBar()
		{
			InitializeComponent();
		}

		/// <summary>
		/// OK closes the options window with a true result, so the dialog hands back its context.
		/// </summary>
		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			var window = Window.GetWindow(this);
			if (window != null)
			{
				window.DialogResult = true;
			}
		}
    }
}
