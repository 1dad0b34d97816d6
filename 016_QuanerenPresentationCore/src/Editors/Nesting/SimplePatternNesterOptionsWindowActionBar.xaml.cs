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
    }
}
