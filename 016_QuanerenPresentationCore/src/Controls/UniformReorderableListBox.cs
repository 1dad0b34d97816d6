/*
 * A list box that lets the user drag its items to new positions. On the first drag enter it
 * records each container's rectangle in _bounds. During drag over it uses those rectangles to find
 * the source and target slots, then animates the items between them by one slot to preview the
 * gap. On drop it moves the data item in an IList ItemsSource and notifies an
 * IReorderableCollection. It then renumbers tab order and clears transforms and cached state,
 * which CancelDragDrop also does for drags that end without a drop here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.Controls
{
    public class UniformReorderableListBox : ListBox
    {
        static UniformReorderableListBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformReorderableListBox), new FrameworkPropertyMetadata(typeof(UniformReorderableListBox)));
        }

        /// <summary>
        /// Items that are already reorderable containers are used directly; any other item gets a
        /// container from GetContainerForItemOverride.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is UniformReorderableListBoxItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Each new container copies ItemPreviewTemplate, falling back to ItemTemplate, and the
            // current IsReorderingEnabled value. Later reordering changes reach existing
            // containers through IsReorderingEnabledChanged, but later template changes do not.
            var item = new UniformReorderableListBoxItem
            {
                PreviewTemplate = ItemPreviewTemplate ?? ItemTemplate,
                IsReorderingEnabled = IsReorderingEnabled
            };
            return item;
        }

        public static readonly DependencyProperty ScrollViewerPaddingProperty =
            DependencyProperty.Register("ScrollViewerPadding", typeof(Thickness), typeof(UniformReorderableListBox), new PropertyMetadata(new Thickness(1)));

        /// <summary>
        /// The direction picks the axis that GetTotalMargin, GenerateOriginalBounds and the
        /// translate animations all use.
        /// </summary>
        public static readonly DependencyProperty ReorderingDirectionProperty =
            DependencyProperty.Register("ReorderingDirection", typeof(ReorderingDirection), typeof(UniformReorderableListBox), new PropertyMetadata(ReorderingDirection.Vertical));

        public static readonly DependencyProperty DragDropGroupNameProperty =
            DependencyProperty.Register("DragDropGroupName", typeof(object), typeof(UniformReorderableListBox), new PropertyMetadata(null));

        public static readonly DependencyProperty ItemPreviewTemplateProperty =
            DependencyProperty.Register("ItemPreviewTemplate", typeof(DataTemplate), typeof(UniformReorderableListBox), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to true; the change callback copies the new value to containers that already
        /// exist.
        /// </summary>
        public static readonly DependencyProperty IsReorderingEnabledProperty =
            DependencyProperty.Register("IsReorderingEnabled", typeof(bool), typeof(UniformReorderableListBox), new PropertyMetadata(true, OnIsReorderingEnabledChanged));

        public Thickness ScrollViewerPadding
        {
            get => (Thickness)GetValue(ScrollViewerPaddingProperty);
            set => SetValue(ScrollViewerPaddingProperty, value);
        }

        public ReorderingDirection ReorderingDirection
        {
            get => (ReorderingDirection)GetValue(ReorderingDirectionProperty);
            set => SetValue(ReorderingDirectionProperty, value);
        }

        public object DragDropGroupName
        {
            get => GetValue(DragDropGroupNameProperty);
            set => SetValue(DragDropGroupNameProperty, value);
        }

        public DataTemplate ItemPreviewTemplate
        {
            get => (DataTemplate)GetValue(ItemPreviewTemplateProperty);
            set => SetValue(ItemPreviewTemplateProperty, value);
        }


        private static void OnIsReorderingEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((UniformReorderableListBox)d).IsReorderingEnabledChanged();
        }

        private void IsReorderingEnabledChanged()
        {
            // Containers not yet generated come back null and are skipped; they pick up the
            // current value when GetContainerForItemOverride creates them.
            var containers = Items.Cast<object>().Select(i => (UniformReorderableListBoxItem)ItemContainerGenerator.ContainerFromItem(i));
            foreach (var container in containers)
            {
                if (container != null)
                {
                    container.IsReorderingEnabled = IsReorderingEnabled;
                }
            }
        }

        public bool IsReorderingEnabled
        {
            get => (bool)GetValue(IsReorderingEnabledProperty);
            set => SetValue(IsReorderingEnabledProperty, value);
        }

        #region Drag/drop functionality
        /// <summary>
        /// One rectangle per item in item order, in this list box's coordinates, captured at the
        /// first drag enter. The list index equals the item index, which GetDataSet and OnDragOver
        /// rely on.
        /// </summary>
        private readonly List<Rect> _bounds = new List<Rect>();
        /// <summary>
        /// Last animation started per element, so repeated DragOver events that ask for the same
        /// target do not restart it.
        /// </summary>
        private readonly Dictionary<UIElement, DoubleAnimation> _animations = new Dictionary<UIElement, DoubleAnimation>();
        private static readonly Duration TranslateAnimationDuration = new Duration(TimeSpan.FromMilliseconds(100));


        /// <summary>
        /// Sum of the two margins along the reordering axis; for example, a vertical item with Top
        /// 2 and Bottom 3 gives 5.
        /// </summary>
        private double GetTotalMargin(Thickness margin, bool isVertical)
        {
            return isVertical ? margin.Top + margin.Bottom : margin.Left + margin.Right;
        }

        /// <summary>
        /// Each rectangle starts at the container's top-left corner mapped into this list box and
        /// is widened by the margin only along the axis. For example, a vertical 100x20 item at
        /// (0,40) with a margin of 5 gives Rect(0,40,100,25). The query is lazy and is materialized
        /// when OnDragEnter adds it to _bounds.
        /// </summary>
        private IEnumerable<Rect> GenerateOriginalBounds()
        {
            bool isVertical = ReorderingDirection == ReorderingDirection.Vertical;

            var containers = Items.Cast<object>().Select(i => (UniformReorderableListBoxItem)ItemContainerGenerator.ContainerFromItem(i));
            var tuples = containers.Select(i => new { Item = i, Position = i.TransformToAncestor(this).Transform(new Point(0, 0)), TotalMargin = GetTotalMargin(i.Margin, isVertical), IsVertical = isVertical });
            return tuples.Select(a => new Rect(a.Position.X, a.Position.Y, a.IsVertical ? a.Item.ActualWidth : a.Item.ActualWidth + a.TotalMargin, a.IsVertical ? a.Item.ActualHeight + a.TotalMargin : a.Item.ActualHeight));
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);

            // Later DragEnter events reuse the snapshot, so positions already shifted by preview
            // translations are not measured as new slots.
            if (_bounds.Count > 0)
            {
                return;
            }

            _bounds.AddRange(GenerateOriginalBounds());
        }

        /// <summary>
        /// Returns null unless the drag carries a container that belongs to this list, the pointer
        /// lies inside one of the snapshot rectangles, and that index has a generated container. A
        /// container from another list gets index -1 and is rejected.
        /// </summary>
        private UniformReorderableDataSet GetDataSet(DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(typeof(UniformReorderableListBoxItem)))
            {
                return null;
            }

            var sourceItem = (UniformReorderableListBoxItem)e.Data.GetData(typeof(UniformReorderableListBoxItem));
            if (sourceItem == null)
            {
                return null;
            }

            var sourceIndex = ItemContainerGenerator.IndexFromContainer(sourceItem);
            if (sourceIndex == -1)
            {
                return null;
            }

            // The destination is the first snapshot rectangle that contains the pointer; a pointer
            // in a margin gap or outside every rectangle yields null.
            var destinationIndex = _bounds.FindIndex(r => r.Contains(e.GetPosition(this)));
            if (destinationIndex == -1)
            {
                return null;
            }

            var destinationItem = (UniformReorderableListBoxItem)ItemContainerGenerator.ContainerFromIndex(destinationIndex);
            if (destinationItem == null)
            {
                return null;
            }

            return new UniformReorderableDataSet(sourceItem, sourceIndex, destinationItem, destinationIndex);
        }

        /// <summary>
        /// True only when the element's last recorded animation targets the same value; To is
        /// nullable, so an animation without a target never counts.
        /// </summary>
        private bool HasIdenticalAnimation(UIElement element, double to)
        {
            if (_animations.ContainsKey(element))
            {
                if (_animations[element].To.HasValue)
                {
                    // Comparing against double.Epsilon amounts to exact equality.
                    return Math.Abs(_animations[element].To.Value - to) <= double.Epsilon;
                }
            }
            return false;
        }

        private void BeginTranslateAnimation(UIElement element, double to, bool isVertical)
        {
            if (HasIdenticalAnimation(element, to))
            {
                return;
            }

            // An AccelerationRatio of 1.0 makes the translation speed up over the whole 100 ms.
            var animation = new DoubleAnimation
            {
                To = to,
                Duration = TranslateAnimationDuration,
                AccelerationRatio = 1.0
            };
            _animations[element] = animation;

            // Any other RenderTransform is replaced by a translation; CleanupDragDrop later sets
            // it back to null.
            if (!(element.RenderTransform is TranslateTransform))
            {
                element.RenderTransform = new TranslateTransform();
            }

			var property = isVertical ? TranslateTransform.YProperty : TranslateTransform.XProperty;
            // BeginAnimation replaces a running animation on the same property and starts from its
            // current value, so the preview retargets smoothly as the pointer moves.
            element.RenderTransform.BeginAnimation(property, animation);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);

            // The effect stays None, which shows a no-drop cursor, until a valid data set has been
            // found and the preview has been applied.
            e.Handled = true;
            e.Effects = DragDropEffects.None;

            var data = GetDataSet(e);
            if (data == null)
            {
                return;
            }

            // Items whose snapshot rectangle falls outside the visible area of the list box are
            // skipped and not animated.
            var bounds = new Rect(0, 0, ActualWidth, ActualHeight);
            var isVertical = ReorderingDirection == ReorderingDirection.Vertical;

            for (var i = 0; i < Items.Count; i++)
            {
                if (!bounds.IntersectsWith(_bounds[i]))
                {
                    continue;
                }

                var container = (UniformReorderableListBoxItem)ItemContainerGenerator.ContainerFromIndex(i);
                double to = 0.0;
                int zIndex = 0;
                // Unless DestinationItem.References(SourceItem) holds, every visible item keeps to
                // at 0 and zIndex at 0, so it animates back to rest.
                if (!data.DestinationItem.References(data.SourceItem))
                {
                    var margin = GetTotalMargin(container.Margin, isVertical);
                    var dimension = isVertical ? container.ActualHeight : container.ActualWidth;
                    // Items between the source and the target shift one slot toward the source.
                    // For example, dragging index 1 onto index 3 with 20-high items and a margin
                    // of 5 moves items 2 and 3 to -25. Dragging index 3 onto index 1 moves items 1
                    // and 2 to +25.
                    if (data.DestinationIndex > data.SourceIndex)
                    {
                        if (i > data.SourceIndex && i <= data.DestinationIndex)
                        {
                            to = -(dimension + margin);
                            // Shifted items are raised above the rest; every other visible item is
                            // reset to 0.
                            zIndex = Int32.MaxValue;
                        }
                    }
                    else if (i < data.SourceIndex && i >= data.DestinationIndex)
                    {
                        to = (dimension + margin);
                        zIndex = Int32.MaxValue;
                    }
                }
                BeginTranslateAnimation(container, to, isVertical);
                Panel.SetZIndex(container, zIndex);
            }

            e.Effects = e.AllowedEffects;
        }

        /// <summary>
        /// Removes the preview translations from generated containers and empties both caches, so
        /// the next drag enter takes a fresh snapshot.
        /// </summary>
        private void CleanupDragDrop()
        {
            var containers = Items.Cast<object>().Select(i => (UniformReorderableListBoxItem)ItemContainerGenerator.ContainerFromItem(i));
            foreach (var container in containers)
            {
                if (container != null)
                {
                    container.RenderTransform = null;
                }
            }
            _bounds.Clear();
            _animations.Clear();
        }

        /// <summary>
        /// Only an IList ItemsSource is reordered; if items were added directly, nothing moves, but
        /// cleanup still runs.
        /// </summary>
        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);

            var source = ItemsSource as IList;
            if (source != null)
            {
                var dataSet = GetDataSet(e);
                if (dataSet != null)
                {
                    var destinationIndex = dataSet.DestinationIndex;
                    // The container's Content is the data item. Remove followed by Insert at the
                    // target index gives, for [A,B,C,D], B onto D as [A,C,D,B] and C onto A as
                    // [C,A,B,D].
                    var reorderedItem = dataSet.SourceItem.Content;
                    source.Remove(reorderedItem);
                    source.Insert(destinationIndex, reorderedItem);
                    (ItemsSource as IReorderableCollection)?.NotifyOrderChange();
                }

                // Restore tab index to ensure correct element order
                for (int index = 0; index < source.Count; index++)
                {
                    // Tab order of generated containers is renumbered to match the source order,
                    // even when no move took place.
                    var item = source[index];
                    var container = (UniformReorderableListBoxItem)ItemContainerGenerator.ContainerFromItem(item);
                    if (container != null)
                    {
                        container.TabIndex = index;
                    }
                }
            }

            CleanupDragDrop();
        }

        /// <summary>
        /// Lets callers reset the preview and the cached bounds when a drag ends without OnDrop
        /// running on this list.
        /// </summary>
        public void CancelDragDrop()
        {
            CleanupDragDrop();
        }
        #endregion
    }

    /// <summary>
    /// An immutable pair of source and destination containers with their indexes. The constructor
    /// throws ArgumentException for a null item or a negative index; GetDataSet filters out those
    /// cases before it constructs one.
    /// </summary>
    internal class UniformReorderableDataSet
    {
        private readonly ListBoxItem _sourceItem;
        private readonly int _sourceIndex;
        private readonly ListBoxItem _destinationItem;
        private readonly int _destinationIndex;
        public UniformReorderableDataSet(ListBoxItem sourceItem, int sourceIndex,
            ListBoxItem destinationItem, int destinationIndex)
        {
            if (sourceItem == null || sourceIndex < 0 || destinationItem == null || destinationIndex < 0)
            {
                throw new ArgumentException("An argument was null or value is incorrect.");
            }

            _sourceItem = sourceItem;
            _sourceIndex = sourceIndex;

            _destinationItem = destinationItem;
            _destinationIndex = destinationIndex;
        }

        public ListBoxItem SourceItem => _sourceItem;

        public int SourceIndex => _sourceIndex;

        public ListBoxItem DestinationItem => _destinationItem;

        public int DestinationIndex => _destinationIndex;
    }
}
