/*
 * A tab item that can show an effect while something is dragged over it. On drag enter it tests
 * the conditions in DragEnterConditions against the drag arguments and sets the read-only
 * IsDragEnterActive only if none fails. Drag leave and drop clear it again. It also carries
 * IsFirstItem and HasLargeItemLayout, which UniformTabControl fills in when it creates or prepares
 * the container.
 */
namespace Quaneren.Presentation.Core.Controls
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Quaneren.Presentation.Core.Triggers;

    public class UniformTabItem : TabItem
    {
        /// <summary>
        /// Written in this class only through this key, in the drag handlers below; it starts
        /// false, the default of bool.
        /// </summary>
        public static readonly DependencyPropertyKey IsDragEnterActivePropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(IsDragEnterActive),
            typeof(bool),
            typeof(UniformTabItem),
            new FrameworkPropertyMetadata());

        public static readonly DependencyProperty DragEnterConditionsProperty = DependencyProperty.Register(
            nameof(DragEnterConditions),
            typeof(Collection<TriggerCondition>),
            typeof(UniformTabItem),
            new PropertyMetadata(null));

        public static readonly DependencyProperty IsFirstItemProperty = DependencyProperty.Register(
            nameof(IsFirstItem),
            typeof(bool),
            typeof(UniformTabItem),
            new PropertyMetadata(false));

        public static readonly DependencyProperty HasLargeItemLayoutProperty = DependencyProperty.Register(
            nameof(HasLargeItemLayout),
            typeof(bool),
            typeof(UniformTabItem),
            new PropertyMetadata(false));
        
        static UniformTabItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformTabItem), new FrameworkPropertyMetadata(typeof(UniformTabItem)));
        }

        public UniformTabItem()
        {
            // Each instance gets its own collection; a collection given as the metadata default
            // would be one object shared by every tab item.
            DragEnterConditions = new Collection<TriggerCondition>();
        }

        public bool IsDragEnterActive
        {
            get { return (bool)GetValue(IsDragEnterActivePropertyKey.DependencyProperty); }
        }
        
        public Collection<TriggerCondition> DragEnterConditions
        {
            get { return (Collection<TriggerCondition>)GetValue(DragEnterConditionsProperty); }
            set { SetValue(DragEnterConditionsProperty, value); }
        }

        public bool IsFirstItem
        {
            get { return (bool)GetValue(IsFirstItemProperty); }
            set { SetValue(IsFirstItemProperty, value); }
        }

        public bool HasLargeItemLayout
        {
            get { return (bool)GetValue(HasLargeItemLayoutProperty); }
            set { SetValue(HasLargeItemLayoutProperty, value); }
        }

        /// <summary>
        /// An empty collection passes, because Any over no elements is false, so with no conditions
        /// any drag enter turns the effect on. Conditions are tested in collection order, and
        /// testing stops at the first that returns false. A null collection leaves the flag as it
        /// was.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);

            // If there are no drag enter conditions, stop.
            if (DragEnterConditions == null) return;

            // If all conditions do not evaluate to true, stop.
            if (DragEnterConditions.Any(c => !c.TestCondition(e))) return;

            // Otherwise, trigger the drag enter effect.
            SetValue(IsDragEnterActivePropertyKey, true);
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            base.OnDragLeave(e);
            // Both leave and drop clear the flag, so the effect ends however the drag stops over
            // this item.
            SetValue(IsDragEnterActivePropertyKey, false);
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            SetValue(IsDragEnterActivePropertyKey, false);
        }
    }
}
