/*
 * User control whose constructor only loads its XAML; all content lives in the markup.
 */
using System.Windows.Controls;

namespace Quaneren.PatternSmith.Preferences.Options.Plugins
{
    public partial class PrintedGraphicsView : UserControl
    {
        public PrintedGraphicsView()
        {
            InitializeComponent();
        }
    }
}
