using System.Windows;
using System.Windows.Controls;

namespace Quaneren.PartLibrary.LibraryManagement.GroupDescriptions
{
	/// <summary>
	/// Interaction logic for PathGroupItem.xaml
	/// </summary>
	public partial class PathGroupItem : UserControl
	{
		/// <summary>
		/// Loads the markup, which holds only an empty grid.
		/// </summary>
		public PathGroupItem()
		{
			this.InitializeComponent();
		}
	}
}
