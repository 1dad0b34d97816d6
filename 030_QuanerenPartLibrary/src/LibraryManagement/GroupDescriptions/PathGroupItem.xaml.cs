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
		/// Loads the markup: the group path and the part count of a search group's header.
		/// </summary>
		public PathGroupItem()
		{
			this.InitializeComponent();
		}
	}
}
