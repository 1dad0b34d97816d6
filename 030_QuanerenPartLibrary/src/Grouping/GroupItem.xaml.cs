using Quaneren.PartLibrary.Composition;
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.PartLibrary.Grouping
{
    /// <summary>
    /// Interaction logic for GroupItem.xaml
    /// </summary>
    public partial class GroupItem : UserControl
    {
        /// <summary>
        /// Markup holds a group name text box and a new-group button with hover and editing visual
        /// states.
        /// </summary>
        public GroupItem()
        {
            this.InitializeComponent();
        }
    }
}
