/*
 * Code-behind for a UserControl whose constructor only calls InitializeComponent to load its XAML,
 * adding no logic.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Resources
{
	/// <summary>
	/// Interaction logic for ResourcePropertiesView.xaml
	/// </summary>
	public partial class ResourcePropertiesView : UserControl
	{
		#region  Constructors

		public ResourcePropertiesView()
		{
			InitializeComponent();
		}

		#endregion
	}
}
