/*
 * Code-behind for a WPF user control whose construction loads its XAML-declared content.
 */
using System.Windows;
using System.Windows.Controls;
using Quaneren.Core;


namespace Workflow.Preferences
{
    /// <summary>
    /// Interaction logic for Preferences.xaml
    /// </summary>
    public partial class Preferences : UserControl
    {
        public Preferences()
        {
            // Must run before any other constructor code, since named XAML elements are null until
            // it loads them.
            InitializeComponent();
        }
    }
}
