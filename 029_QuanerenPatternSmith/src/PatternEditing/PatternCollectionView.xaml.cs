/*
 * Code-behind that only loads the XAML of the pattern collection view.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.PatternEditing
{
	public partial class PatternCollectionView : UserControl
	{
		public PatternCollectionView()
		{
			InitializeComponent();
		}
	}
}
