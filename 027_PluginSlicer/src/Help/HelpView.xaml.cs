/*
 * Code-behind for a XAML view that only loads its markup.
 */
using System.Windows;
using Quaneren.Common.UI.About;

namespace Plugin.Slicer.Help
{
    public partial class HelpView
    {
        public HelpView()
        {
            InitializeComponent();
        }
    }
}
