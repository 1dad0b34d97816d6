/*
 * Forces a garbage collection whenever the attached button is clicked. The static Click handler is
 * added on attach and removed on detach.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace Quaneren.Presentation.Core.Behaviors
{
    public class GarbageCollectionOnButtonClick : Behavior<ButtonBase>
    {
        /// <summary>
        /// GC.Collect() runs on the UI thread and blocks until the collection finishes.
        /// </summary>
        private static void AssociatedObject_Click(object sender, RoutedEventArgs e)
        {
            GC.Collect();
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.Click += AssociatedObject_Click;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.Click -= AssociatedObject_Click;
            base.OnDetaching();
        }
    }
}
