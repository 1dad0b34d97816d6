/*
 * Code-behind whose constructor only loads the XAML markup through InitializeComponent.
 */
namespace Quaneren.PatternSmith.Toolbox
{
	using System.Windows.Controls;
	using Quaneren.Presentation.Core.Behaviors;
	using Quaneren.PatternSmith.Toolbox.Properties;

	/// <summary>
	/// Interaction logic for ProcessToolView.xaml
	/// </summary>
	public partial class ProcessToolView
	{
		public ProcessToolView()
		{
			InitializeComponent();
		}
	}
}
