/*
 * Code-behind for a UserControl whose constructor only calls InitializeComponent to load its XAML,
 * adding no logic.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Keys
{
	/// <summary>
	/// Interaction logic for ResourceKeyManagerView.xaml
	/// </summary>
	public partial class ResourceKeyManagerView : UserControl
	{
		#region  Constructors

		public ResourceKeyManagerView()
		{
			InitializeComponent();
		}

		#endregion
	}
}
