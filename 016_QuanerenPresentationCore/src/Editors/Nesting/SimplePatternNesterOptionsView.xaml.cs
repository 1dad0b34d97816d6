/*
 * Code-behind for a user control whose constructor only loads its XAML through
 * InitializeComponent; it holds no other logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.Editors.Nesting
{
    /// <summary>
    /// Interaction logic for SimplePatternNesterOptionsView.xaml
    /// </summary>
    public partial class SimplePatternNesterOptionsView : UserControl
	{
		public SimplePatternNesterOptionsView()
		{
			InitializeComponent();
		}
    }
}
