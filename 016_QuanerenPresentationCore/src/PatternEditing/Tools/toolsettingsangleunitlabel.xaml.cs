/*
 * Code-behind for a label user control; the constructor only loads its XAML markup.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools
{
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for ToolSettingsAngleUnitLabel.xaml
	/// </summary>
	public partial class ToolSettingsAngleUnitLabel : UserControl
	{
		public ToolSettingsAngleUnitLabel()
		{
			this.InitializeComponent();
		}
	}
}
