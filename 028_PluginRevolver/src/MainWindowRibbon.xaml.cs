/*
 * Code-behind for the window's ribbon. Its constructor only builds the XAML-defined content and
 * adds no further logic.
 */
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using Quaneren.Presentation.Core.Controls;

namespace Plugin.Revolver
{
    /// <summary>
    /// Interaction logic for MainWindowRibbon.xaml
    /// </summary>
    public partial class MainWindowRibbon
    {
        public MainWindowRibbon()
        {
            InitializeComponent();
        }
    }
}
