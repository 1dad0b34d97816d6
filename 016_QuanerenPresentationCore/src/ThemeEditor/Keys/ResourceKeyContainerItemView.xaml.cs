/*
 * Code-behind for a UserControl whose constructor only calls InitializeComponent to load its XAML,
 * adding no logic.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Keys
{
	/// <summary>
	/// Interaction logic for ResourceKeyContainerItemView.xaml
	/// </summary>
	public partial class ResourceKeyContainerItemView : UserControl
	{
		#region  Constructors

		public ResourceKeyContainerItemView()
		{
			InitializeComponent();
		}

		#endregion
	}
}
