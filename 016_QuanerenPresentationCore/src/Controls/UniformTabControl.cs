/*
 * A tab control whose item containers are always UniformTabItem. Items that already are one are
 * used as they stand. For any other item a new container is made and given the control's
 * AllowDropOnItems and HasLargeItemLayout values. When a container is prepared and UseBuiltInStyle
 * is false, it is marked IsFirstItem if its item sits at index 0 of ItemsSource or, when there is
 * no source, of Items.
 */
namespace Quaneren.Presentation.Core.Controls
{
    using System.Collections;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    public class UniformTabControl : TabControl
    {
        public static readonly DependencyProperty UseBuiltInStyleProperty = DependencyProperty.Register(
            nameof(UseBuiltInStyle),
            typeof(bool),
            typeof(UniformTabControl),
            new PropertyMetadata(false));

        public static readonly DependencyProperty TabStripMinSizeProperty = DependencyProperty.Register(
            nameof(TabStripMinSize),
            typeof(double),
            typeof(UniformTabControl),
            new PropertyMetadata(0d));

        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
            nameof(CornerRadius),
            typeof(CornerRadius),
            typeof(UniformTabControl),
            new PropertyMetadata(default(CornerRadius)));

        public static readonly DependencyProperty AllowDropOnItemsProperty =
            DependencyProperty.Register(nameof(AllowDropOnItems), typeof(bool), typeof(UniformTabControl), new PropertyMetadata(false));

        public static readonly DependencyProperty ItemsMarginProperty = DependencyProperty.Register(
            nameof(ItemsMargin),
            typeof(Thickness),
            typeof(UniformTabControl),
            new PropertyMetadata(default(Thickness)));

        public static readonly DependencyProperty HasLargeItemLayoutProperty = DependencyProperty.Register(
            nameof(HasLargeItemLayout), 
            typeof(bool), 
            typeof(UniformTabControl), 
            new PropertyMetadata(false));

        static UniformTabControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformTabControl), new FrameworkPropertyMetadata(typeof(UniformTabControl)));
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // A plain TabItem does not count as its own container here, so it gets wrapped in a
            // new UniformTabItem.
            return item is UniformTabItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // The two values are copied once, when the container is created. Changing
            // AllowDropOnItems or HasLargeItemLayout later does not reach containers that already
            // exist, and items that are their own container never receive them.
            return new UniformTabItem
            {
                AllowDrop = AllowDropOnItems, HasLargeItemLayout = HasLargeItemLayout
            };
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            // With the built-in style, IsFirstItem keeps whatever value the container already has.
            if (UseBuiltInStyle) return;
            var container = (UniformTabItem)element;

            if (ItemsSource != null)
            {
                // A source that is not an IList is copied into a new list on every call, so that
                // IndexOf can be used.
                var itemsSource = ItemsSource as IList ?? ItemsSource.Cast<object>().ToList();
                // IndexOf finds the first equal entry, so with ItemsSource ["A", "B", "A"] both
                // "A" containers are marked first, while an item not found gives -1 and false. The
                // value is set only here, so existing containers are not updated when items are
                // reordered or inserted ahead of them.
                container.IsFirstItem = (itemsSource.IndexOf(item)) == 0;
            }
            else
            {
                container.IsFirstItem = (Items.IndexOf(item)) == 0;
            }
        }

        public bool UseBuiltInStyle
        {
            get { return (bool)GetValue(UseBuiltInStyleProperty); }
            set { SetValue(UseBuiltInStyleProperty, value); }
        }

        public double TabStripMinSize
        {
            get { return (double)GetValue(TabStripMinSizeProperty); }
            set { SetValue(TabStripMinSizeProperty, value); }
        }

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public bool AllowDropOnItems
        {
            get { return (bool)GetValue(AllowDropOnItemsProperty); }
            set { SetValue(AllowDropOnItemsProperty, value); }
        }

        /// <summary>
        ///  The margin to provide the ITemsPresenter.
        /// </summary>
        public Thickness ItemsMargin
        {
            get { return (Thickness)GetValue(ItemsMarginProperty); }
            set { SetValue(ItemsMarginProperty, value); }
        }

        public bool HasLargeItemLayout
        {
            get { return (bool)GetValue(HasLargeItemLayoutProperty); }
            set { SetValue(HasLargeItemLayoutProperty, value); }
        }
    }
}
