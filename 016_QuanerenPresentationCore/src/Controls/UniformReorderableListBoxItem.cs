/*
 * Lets an item of a reorderable list box be dragged to a new place. A left-button press records
 * the start point when reordering is enabled. A move far enough from that point starts a move drag
 * whose data is this container. While a PreviewTemplate is set, a copy of the item's content is
 * handed to the drag/drop service for the list's group before the drag, updated on each feedback
 * event and cleared once the drag returns.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Quaneren.Presentation.Core.DragDropFramework;

namespace Quaneren.Presentation.Core.Controls
{
    /// <summary>
    /// Container of UniformReorderableListBox. While reordering is enabled, dragging the item
    /// starts a move drag that carries the container itself, which the list box reads back to
    /// reorder its items. The PreviewTemplate, if any, draws the dragged copy in the list's
    /// drag/drop group.
    /// </summary>
    public class UniformReorderableListBoxItem : ListBoxItem
    {
        /// <summary>
        /// Null by default, which turns the drag preview off.
        /// </summary>
        public static readonly DependencyProperty PreviewTemplateProperty =
            DependencyProperty.Register("PreviewTemplate", typeof(DataTemplate), typeof(UniformReorderableListBoxItem), new PropertyMetadata(null));

        /// <summary>
        /// True by default, so items can be dragged unless a style or binding turns it off.
        /// </summary>
        public static readonly DependencyProperty IsReorderingEnabledProperty =
            DependencyProperty.Register("IsReorderingEnabled", typeof(bool), typeof(UniformReorderableListBoxItem), new PropertyMetadata(true));

        /// <summary>
        /// The press point in item coordinates; null when no drag is pending.
        /// </summary>
        private Point? _dragStart;

        public DataTemplate PreviewTemplate
        {
            get => (DataTemplate)GetValue(PreviewTemplateProperty);
            set => SetValue(PreviewTemplateProperty, value);
        }

        public bool IsReorderingEnabled
        {
            get => (bool)GetValue(IsReorderingEnabledProperty);
            set => SetValue(IsReorderingEnabledProperty, value);
        }

        /// <summary>
        /// Null when this container does not belong to a UniformReorderableListBox.
        /// </summary>
        private object GroupName => (ItemsControl.ItemsControlFromItemContainer(this) as UniformReorderableListBox)?.DragDropGroupName;

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            // Recording null while reordering is off stops any later move from starting a drag.
            _dragStart = IsReorderingEnabled ? e.GetPosition(this) : (Point?)null;
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            // A release before the drag distance is reached cancels the pending drag.
            _dragStart = null;
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);

            // The button check also covers a release that this item never saw, such as one outside
            // the window.
            if (!_dragStart.HasValue || !IsReorderingEnabled || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            var start = _dragStart.Value;
            var position = e.GetPosition(this);
            // The drag starts once either axis reaches its system distance. With both at 4, a move
            // from (10,10) to (13,12) is ignored, and one to (15,12) starts the drag because X
            // moved 5.
            if (Math.Abs(position.X - start.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(position.Y - start.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            // Cleared first, so moves that arrive while the drag is running cannot start a second
            // one.
            _dragStart = null;
            var groupName = GroupName;
            if (PreviewTemplate != null)
            {
                // The preview is the item's content in the preview template, at the container's
                // current size.
                var preview = new ContentPresenter
                {
                    Content = Content,
                    ContentTemplate = PreviewTemplate,
                    Width = ActualWidth,
                    Height = ActualHeight
                };
                // Arranged by hand because the presenter is never added to a visual tree and would
                // otherwise have no layout.
                preview.Arrange(new Rect(new Size(ActualWidth, ActualHeight)));
                // The press point is given so the preview can keep the same offset from the
                // pointer.
                DragDropService.Default.ChangePreview(preview, start, groupName);
            }

            // Blocks until the drop or cancel; the list box reorders in its own drop handler.
            DragDropWrapper.SafeDoDragDrop(this, new DataObject(typeof(UniformReorderableListBoxItem), this), DragDropEffects.Move);

            // Cleared only if a preview was set, under the group name taken before the drag.
            if (PreviewTemplate != null)
            {
                DragDropService.Default.ClearPreview(groupName);
            }
        }

        /// <summary>
        /// Raised repeatedly on the drag source while the drag runs, which keeps the preview moving
        /// with the pointer.
        /// </summary>
        protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
        {
            base.OnGiveFeedback(e);
            if (PreviewTemplate != null)
            {
                DragDropService.Default.UpdatePreview(GroupName);
            }
        }
    }
}
