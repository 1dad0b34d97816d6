using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Quaneren.MaterialLibrary.Editor.Grouping
{
    /// <summary>
    /// Represents the view of a <see cref="MaterialGroupItem"/> in the <see cref="MaterialGroupingView"/> or in another instance of <see cref="MaterialGroupItemView"/>.
    /// </summary>
    public partial class MaterialGroupItemView : UserControl
    {
        #region Constructors

        /// <summary>
        /// Initializes an instance of the <see cref="MaterialGroupItemView"/> class.
        /// </summary>
        public MaterialGroupItemView()
        {
            // The data context is expected to be a MaterialGroupItem, since the markup binds to
            // Name and AddGroupCommand.
            InitializeComponent();

            DataContextChanged += MaterialGroupItemView_DataContextChanged;
            MouseEnter += (s, e) => VisualStateManager.GoToElementState(Border, "EnterVisualState", true);
            MouseLeave += (s, e) => VisualStateManager.GoToElementState(Border, "LeaveVisualState", true);
            GroupNameTextBox.KeyDown += GroupNameTextBox_KeyDown;
            GroupNameTextBox.LostKeyboardFocus += GroupNameTextBox_LostKeyboardFocus;
        }

        #endregion Constructors

        #region Renaming

        private void MaterialGroupItemView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is MaterialGroupItem oldItem)
            {
                oldItem.PropertyChanged -= Item_PropertyChanged;
            }

            if (e.NewValue is MaterialGroupItem newItem)
            {
                newItem.PropertyChanged += Item_PropertyChanged;
                UpdateEditingState(newItem);
            }
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MaterialGroupItem.IsRenaming))
            {
                UpdateEditingState((MaterialGroupItem)sender);
            }
        }

        /// <summary>
        /// The name can be typed while the group is being renamed.
        /// </summary>
        private void UpdateEditingState(MaterialGroupItem item)
        {
            VisualStateManager.GoToElementState(Border, item.IsRenaming ? "EditableVisualState" : "ReadOnlyVisualState", false);

            if (item.IsRenaming)
            {
                GroupNameTextBox.Focus();
                GroupNameTextBox.SelectAll();
            }
        }

        /// <summary>
        /// Enter or leaving the box ends the rename; the group then reports the typed name.
        /// </summary>
        private void GroupNameTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && DataContext is MaterialGroupItem item && item.IsRenaming)
            {
                item.IsRenaming = false;
                e.Handled = true;
            }
        }

        private void GroupNameTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (DataContext is MaterialGroupItem item && item.IsRenaming)
            {
                item.IsRenaming = false;
            }
        }

        #endregion Renaming
    }
}
