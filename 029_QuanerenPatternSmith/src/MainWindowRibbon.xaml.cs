/*
 * Main window ribbon; its constructor only loads the controls defined in its XAML markup.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using System.Windows.Controls;

namespace Quaneren.PatternSmith
{
    public partial class MainWindowRibbon
    {
        #region Constructors here
        public MainWindowRibbon()
        {
            InitializeComponent();
        }
        #endregion
    }
}
