using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Files
{
	public partial class XamlNamespaceAliasWindow : UniformWindow
	{
		/// <summary>
		/// The view model closes the window through its CloseRequested event (see the XAML).
		/// </summary>
		public XamlNamespaceAliasWindow()
		{
			InitializeComponent();
		}
	}
}
