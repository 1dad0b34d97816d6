/*
 * Code-behind for the variable tool's view; it only loads the XAML-defined content.
 */
using System.Windows.Automation;
using System.Windows.Controls;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Presentation.Core;

namespace Plugin.Templates.UI.Tools.Variables
{
    public partial class VariableToolView: UserControl
    {
        public VariableToolView()
        {
            InitializeComponent();
        }
    }
}
