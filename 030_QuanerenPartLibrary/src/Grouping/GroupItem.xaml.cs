/*
 * Code-behind for a group row whose name text box ends the rename of its PartGroup. Pressing Enter
 * or moving keyboard focus away sets the DataContext group's IsEditable to false. Nothing happens
 * if the DataContext is not a PartGroup or is not being edited.
 */
using Quaneren.PartLibrary.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Quaneren.Core.Entities.Parts;

namespace Quaneren.PartLibrary.Grouping
{
    /// <summary>
    /// Interaction logic for GroupItem.xaml
    /// </summary>
    public partial class GroupItem : UserControl
    {
        public GroupItem()
        {
            this.InitializeComponent();

            // The handlers are attached after InitializeComponent because GroupNameTextBox exists
            // only once the markup is loaded.
            GroupNameTextBox.KeyDown += GroupNameTextBox_KeyDown;
            GroupNameTextBox.LostKeyboardFocus += GroupNameTextBox_LostKeyboardFocus;
        }

        /// <summary>
        /// Enter or leaving the box ends the rename.
        /// </summary>
        private void GroupNameTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && DataContext is PartGroup group && group.IsEditable)
            {
                group.IsEditable = false;
                // Marking Enter as handled stops the key from reaching parent controls.
                e.Handled = true;
            }
        }

        private void GroupNameTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // If both Enter and focus loss occur, the IsEditable check lets only the first one
            // change the group.
            if (DataContext is PartGroup group && group.IsEditable)
            {
                group.IsEditable = false;
            }
        }
    }
}
