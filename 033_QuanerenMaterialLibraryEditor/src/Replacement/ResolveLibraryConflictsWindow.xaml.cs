/*
 * Code-behind whose continue button confirms the modal dialog.
 */
using System.Windows;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.MaterialLibrary.Editor.Replacement
{
public partial class ResolveLibraryConflictsWindow : UniformWindow
{
public ResolveLibraryConflictsWindow()
{ 
InitializeComponent();
}

private void ContinueButton_OnClick(object sender, RoutedEventArgs e)
{
// Setting DialogResult on a modal WPF window closes it and becomes the ShowDialog return value.
DialogResult = true;
}
}
}
