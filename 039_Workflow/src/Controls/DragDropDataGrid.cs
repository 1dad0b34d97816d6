/*
 * A DataGrid that ignores mouse moves while the left button is held and raises a bindable command
 * when a plain left click lands on the grid but not on a selected row. The command lives in a
 * dependency property, so it can be bound from XAML. Preview mouse down runs the base handling
 * first, then a chain of early exits, and only then calls CanExecute and Execute with a null
 * parameter.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Workflow.Controls
{
    /// <summary>
    /// This DataGrid class prevents the << IsMouseCaptured >> bug found in the WPF DataGrid. 
    /// Mouse Down drag prevented (seen when list is horizontally scrolling)
    /// </summary>
    public sealed class DragDropDataGrid : DataGrid
    {
        public static readonly DependencyProperty EmptySpaceClickedCommandProperty = DependencyProperty.Register(
            "EmptySpaceClickedCommand", typeof(ICommand), typeof(DragDropDataGrid), new PropertyMetadata(null));

        public ICommand EmptySpaceClickedCommand
        {
            get { return (ICommand)GetValue(EmptySpaceClickedCommandProperty); }
            set { SetValue(EmptySpaceClickedCommandProperty, value); }
        }

        /// <summary>
        /// Returning before the base call means the DataGrid never sees moves made with the left
        /// button pressed, so its built-in drag handling over rows does not run.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                return;
            }

            base.OnMouseMove(e);
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // The base handler runs before any check, so normal clicking and selection behave as
            // usual whether or not the command fires.
            base.OnPreviewMouseDown(e);
            if (EmptySpaceClickedCommand == null)
            {
                return;
            }


            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            // A click with either Ctrl key held is left entirely to the grid and never counts as
            // an empty-space click.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                return;
            }

            if (!IsMouseOver)
            {
                return;
            }

            // Ensure no selected row is under the mouse
            bool hasRow = Items.Cast<object>()
                               .Select(i => ItemContainerGenerator.ContainerFromItem(i)).OfType<DataGridRow>().Any(i => i.IsMouseOver && i.IsSelected);
            // ContainerFromItem returns null for rows that have no container, and OfType drops
            // those. Only a selected row under the mouse blocks the command, so a click on an
            // unselected row still runs it.
            if (hasRow)
            {
                return;
            }

            if (EmptySpaceClickedCommand.CanExecute(null))
            {
                EmptySpaceClickedCommand.Execute(null);
            }
        }
    }
}
