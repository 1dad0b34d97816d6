using System.Windows;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Presentation.Core.Debugging
{
/// <summary>
/// Interaction logic for TestWindowsWindow.xaml
/// </summary>
public partial class TestWindowsWindow : UniformWindow
{
	public TestWindowsWindow()
	{
		InitializeComponent();
	}
}
}
