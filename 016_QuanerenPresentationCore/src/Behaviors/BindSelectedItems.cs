/*
 * Pushes a MultiSelector's current selection into a SelectedItems property, which binds two-way by
 * default, each time the selection changes; the handler is added in OnAttached and removed in
 * OnDetaching.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace Quaneren.Presentation.Core.Behaviors
{
    public class BindSelectedItems : Behavior<MultiSelector>
    {
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register("SelectedItems", typeof(IList), typeof(BindSelectedItems), new FrameworkPropertyMetadata(new object[] { })
            {
                BindsTwoWayByDefault = true
            });
        private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Assigns the control's own SelectedItems list, so the bound source gets that live
            // collection itself rather than a separate list.
            SelectedItems = AssociatedObject.SelectedItems;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
            base.OnDetaching();
        }

        public IList SelectedItems
        {
            get => (IList)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }
    }
}
