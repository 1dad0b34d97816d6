using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Threading;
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

    /// <summary>
    /// A choice made while no conflict remains after the current one (or for all of them) is the
    /// last. The click runs before the button's command, so the window closes with true once the
    /// command has recorded that choice.
    /// </summary>
    private void Resolution_OnClick(object sender, RoutedEventArgs e)
    {
        if (DataContext is ImportVariablesDialog context && context.NoRemainingConflicts)
        {
            Dispatcher.BeginInvoke(new Action(() => DialogResult = true), DispatcherPriority.Input);
        }
    }
}
