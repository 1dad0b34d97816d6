/*
 * Code-behind for a user control that only loads its XAML.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.ProjectEditing.Patterns
{
	public partial class FillColorOptionsView : UserControl
	{
		public FillColorOptionsView()
		{
			InitializeComponent();
		}
	}
}
