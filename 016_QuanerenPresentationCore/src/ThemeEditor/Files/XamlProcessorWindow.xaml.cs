/*
 * Code-behind for the modal progress window; it only loads its XAML-defined content.
 */
using System.Windows;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Presentation.Core.ThemeEditor.Files
{
	public partial class XamlProcessorWindow : UniformWindow
	{
		public XamlProcessorWindow()
		{
			InitializeComponent();
		}
	}
}
