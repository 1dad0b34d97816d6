using System.Windows;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Presentation.Core.Debugging
{
/// <summary>
/// Interaction logic for DebugConsoleWindow.xaml
/// </summary>
public partial class DebugConsoleWindow : UniformWindow
{
	public DebugConsoleWindow()
	{
		InitializeComponent();
	}
}
}
