/*
 * Code-behind for a WPF panel view: its constructor only loads the XAML-defined content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Conics.Circle
{
	public partial class ToolPanelView
	{
		public ToolPanelView()
		{
			InitializeComponent();
		}
	}
}
