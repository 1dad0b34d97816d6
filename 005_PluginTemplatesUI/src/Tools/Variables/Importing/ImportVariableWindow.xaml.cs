using System.Diagnostics.CodeAnalysis;
using Quaneren.Presentation.Core.Controls;
using Plugin.Templates.UI.Tools.Variables.Importing;

namespace Plugin.Templates.UI.Tools.Variables.Importing;

/// <summary>
/// Interaction logic for ImportVariableWindow.xaml
/// </summary>
public partial class ImportVariableWindow : UniformWindow
{
    //===============================
    //,MARK: CTORS
    //===============================

    public ImportVariableWindow()
    {
        // Loads the XAML, which creates the private variable panel inside a vertical scroll
        // viewer.
        InitializeComponent();
    }
}
