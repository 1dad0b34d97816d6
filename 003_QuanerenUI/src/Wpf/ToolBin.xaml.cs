/*
 * WPF control pairing a bar panel with a search box; trimmed input is passed to the assigned UI
 * set's search helper, and the clear button empties the box, which routes back through the same
 * text handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Quaneren.UI;

namespace Quaneren.UI.Wpf
{
    /// <summary>
    /// Interaction logic for ToolBin.xaml
    /// </summary>
    public partial class ToolBin : UserControl
    {
        /// <summary>
        /// Stays null until UISet is set; until then search input is ignored.
        /// </summary>
        WpfUISet ko;

        public ToolBin()
        {
            InitializeComponent();
        }

        public WpfUISet UISet
        {
            get { return ko; }
            set { ko = value; }
        }

        public System.Windows.Controls.Panel StackBars
        {
            get { return this.stackBars; }
        }

        private void tbSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (UISet == null) return;
            // Whitespace-only text counts as empty, so it clears the search.
            if (String.IsNullOrEmpty(this.tbSearch.Text.Trim()))
                UISet.SearchHelper.ClearSearch();
            else
                UISet.SearchHelper.SetVisibleToSearch(this.tbSearch.Text.Trim());
        }

        private void btnClearSearch_Click(object sender, RoutedEventArgs e)
        {
            // Changing Text raises TextChanged, so the search helper clears the search.
            this.tbSearch.Text = "";
        }


    }
}
