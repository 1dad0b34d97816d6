/*
 * Clears a data grid's selection when the configured mouse button is released over the grid, but
 * not over a column header or over any selected row. Ctrl must not be held. The MouseUp handler is
 * added on attach and removed on detach, and the button defaults to Right.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.Behaviors
{
    public class DataGridDeselectAllOnMouseButton : Behavior<DataGrid>
    {
        public static readonly DependencyProperty MouseButtonProperty =
            DependencyProperty.Register(nameof(MouseButton), typeof(MouseButton), typeof(DataGridDeselectAllOnMouseButton),
                                        new PropertyMetadata(MouseButton.Right));

        public MouseButton MouseButton
        {
            get => (MouseButton)this.GetValue(MouseButtonProperty);
            set => this.SetValue(MouseButtonProperty, value);
        }

        private void AssociatedObject_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Holding either Ctrl key leaves the selection untouched. A release with any button
            // other than MouseButton is ignored.
            if (!this.AssociatedObject.IsMouseOver || e.ChangedButton != this.MouseButton ||
                Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                return;
            }

            // Walks the visual parents of the element that was hit, checking only its ancestors
            // and not the element itself. A release anywhere inside a column header returns
            // without touching the selection.
            var dependencyObject = (DependencyObject)e.OriginalSource;
            while (dependencyObject != null)
            {
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);

                if (dependencyObject is DataGridColumnHeader)
                {
                    return;
                }
            }

            // Selected items whose row container has not been generated, such as rows virtualized
            // out of view, give null and are dropped, so they keep their selection.
            var containers = this.AssociatedObject.SelectedItems.Cast<object>()
                                 .Select(i => this.AssociatedObject.ItemContainerGenerator.ContainerFromItem(i) as DataGridRow)
                                 .Where(c => c != null)
                                 .ToList();

            // Releasing over one of the selected rows leaves the whole selection in place.
            if (containers.Any(c => c.IsMouseOver))
            {
                return;
            }

            // Deselects through each row's IsSelected rather than clearing SelectedItems.
            foreach (var c in containers)
            {
                c.IsSelected = false;
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.MouseUp += this.AssociatedObject_MouseUp;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.MouseUp -= this.AssociatedObject_MouseUp;
            base.OnDetaching();
        }
    }
}
