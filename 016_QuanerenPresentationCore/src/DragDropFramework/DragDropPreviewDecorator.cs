/*
 * Shows a dragged preview element inside a host Decorator and moves it with the mouse, driven by
 * the PreviewChange, PreviewUpdate and PreviewClear events of the shared DragDropService.Default.
 * A change event moves the preview into the decorator and records the grab point. Update events
 * reposition it through a TranslateTransform, and a clear event removes it. Events from a
 * non-matching group are ignored, and the subscriptions last only between the decorator's Loaded
 * and Unloaded events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.DragDropFramework
{
    public class DragDropPreviewDecorator : Behavior<Decorator>
    {
        public static readonly DependencyProperty GroupNameProperty =
            DependencyProperty.Register(nameof(GroupName), typeof(object), typeof(DragDropPreviewDecorator),
                new PropertyMetadata(null));
        public static readonly DependencyProperty DragAxisProperty =
            DependencyProperty.Register(nameof(DragAxis), typeof(DragAxis), typeof(DragDropPreviewDecorator),
                new PropertyMetadata(DragAxis.AllowX | DragAxis.AllowY));
        public static readonly DependencyProperty UseAbsoluteMousePositionProperty =
            DependencyProperty.Register(nameof(UseAbsoluteMousePosition), typeof(bool), typeof(DragDropPreviewDecorator),
                new PropertyMetadata(false));

        /// <summary>
        /// Grab point taken from the change event; the relative mode subtracts it so the same spot
        /// of the preview stays under the cursor.
        /// </summary>
        private Point _offset;
        private TranslateTransform _transform;

        public object GroupName
        {
            get => GetValue(GroupNameProperty);
            set => SetValue(GroupNameProperty, value);
        }
        public DragAxis DragAxis
        {
            get => (DragAxis)GetValue(DragAxisProperty);
            set => SetValue(DragAxisProperty, value);
        }
        public bool UseAbsoluteMousePosition
        {
            get => (bool)GetValue(UseAbsoluteMousePositionProperty);
            set => SetValue(UseAbsoluteMousePositionProperty, value);
        }

        /// <summary>
        /// A null GroupName accepts every group; otherwise the event's group must compare Equal to
        /// this one.
        /// </summary>
        private bool HasMatchingGroupName(object groupName) => this.GroupName == null
            || this.GroupName.Equals(groupName);
        private void Service_PreviewChange(object sender, DragDropPreviewEventArgs e)
        {
            if (!HasMatchingGroupName(e.GroupName)) return;

            this._offset = e.Point;
            this._transform = new TranslateTransform();
            // A WPF element can have only one logical parent, so the preview is detached from its
            // previous Decorator host before it becomes this decorator's child.
            if (e.Child.Parent is Decorator originalParent) originalParent.Child = null;
            this.AssociatedObject.Child = e.Child;
            this.AssociatedObject.Child.RenderTransform = this._transform;
        }

        private void Service_PreviewClear(object sender, DragDropServiceEventArgs e)
        {
            if (!HasMatchingGroupName(e.GroupName)) return;
            if (this.AssociatedObject.Child == null) return;
            this.AssociatedObject.Child.RenderTransform = null;
            this.AssociatedObject.Child = null;
        }

        private void Service_PreviewUpdate(object sender, DragDropServiceEventArgs e)
        {
            if (!HasMatchingGroupName(e.GroupName)) return;
            if (this.AssociatedObject.Child == null) return;
            var child = (FrameworkElement)this.AssociatedObject.Child;
            var position = MouseUtilities.GetPosition(this.AssociatedObject);

            // Both formulas treat the child as centred in the decorator. In absolute mode the
            // preview's centre follows the cursor: a 400-wide decorator and mouse X 200 give X =
            // 0. In relative mode the grab point follows: a 100-wide child, grab offset 10 and
            // mouse X 200 give 200 - 200 + 50 - 10 = 40, moving the child's left edge from 150 to
            // 190, 10 left of the cursor.
            if (this.UseAbsoluteMousePosition)
            {
                // A disallowed axis keeps its last translation, so the preview slides along the
                // allowed axis only.
                if (this.DragAxis.HasFlag(DragAxis.AllowX))
                    this._transform.X = position.X - this.AssociatedObject.ActualWidth / 2;
                if (this.DragAxis.HasFlag(DragAxis.AllowY))
                    this._transform.Y = position.Y - this.AssociatedObject.ActualHeight / 2;
            }
            else
            {
                if (this.DragAxis.HasFlag(DragAxis.AllowX))
                    this._transform.X = position.X - this.AssociatedObject.ActualWidth / 2
                        + child.ActualWidth / 2 - this._offset.X;
                if (this.DragAxis.HasFlag(DragAxis.AllowY))
                    this._transform.Y = position.Y - this.AssociatedObject.ActualHeight / 2
                        + child.ActualHeight / 2 - this._offset.Y;
            }
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Without hit testing the overlay does not take mouse input meant for elements beneath
            // it; clipping keeps the preview inside the host, and the maximum ZIndex draws it
            // above its Panel siblings.
            this.AssociatedObject.IsHitTestVisible = false;
            this.AssociatedObject.ClipToBounds = true;
            Panel.SetZIndex(this.AssociatedObject, int.MaxValue);

            DragDropService.Default.PreviewChange += this.Service_PreviewChange;
            DragDropService.Default.PreviewClear += this.Service_PreviewClear;
            DragDropService.Default.PreviewUpdate += this.Service_PreviewUpdate;
        }

        private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removing the handlers from the shared service stops an unloaded host from reacting
            // to drags.
            DragDropService.Default.PreviewChange -= this.Service_PreviewChange;
            DragDropService.Default.PreviewClear -= this.Service_PreviewClear;
            DragDropService.Default.PreviewUpdate -= this.Service_PreviewUpdate;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.Loaded += this.AssociatedObject_Loaded;
            this.AssociatedObject.Unloaded += this.AssociatedObject_Unloaded;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.Loaded -= this.AssociatedObject_Loaded;
            this.AssociatedObject.Unloaded -= this.AssociatedObject_Unloaded;

            base.OnDetaching();
        }
    }
}
