// Stand-in for the Actipro Ribbon control, which no registry serves: a tab control whose tabs are
// the ribbon tabs (Tabs, then the tabs of the contextual tab groups) shown in a TabStrip, with the
// groups of the selected tab below.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;

namespace ActiproSoftware.Windows.Controls.Ribbon
{
    public enum QuickAccessToolBarLocation
    {
        Hidden,
        AboveRibbon,
    }

    /// <summary>Which shortcuts the key tips offer besides letters: none, or the digits 0 to 9.</summary>
    public enum KeyTipModeShortcuts
    {
        None,
        ZeroToNine,
    }

    [ContentProperty(nameof(Tabs))]
    public class Ribbon : TabControl
    {
        public static readonly DependencyProperty IsApplicationMenuOpenProperty =
            DependencyProperty.Register(nameof(IsApplicationMenuOpen), typeof(bool), typeof(Ribbon),
                                        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty QuickAccessToolBarLocationProperty =
            DependencyProperty.Register(nameof(QuickAccessToolBarLocation), typeof(QuickAccessToolBarLocation), typeof(Ribbon),
                                        new PropertyMetadata(QuickAccessToolBarLocation.AboveRibbon));

        public static readonly RoutedEvent SelectedTabChangedEvent =
            EventManager.RegisterRoutedEvent(nameof(SelectedTabChanged), RoutingStrategy.Bubble,
                                             typeof(TabPropertyChangedRoutedEventHandler), typeof(Ribbon));

        static Ribbon()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Ribbon), new FrameworkPropertyMetadata(typeof(Ribbon)));
            TemplateProperty.OverrideMetadata(typeof(Ribbon), new FrameworkPropertyMetadata(Templates.Parse(
                @"<ControlTemplate TargetType='{x:Type r:Ribbon}'>
                    <DockPanel Background='{TemplateBinding Background}'>
                      <p:TabStrip DockPanel.Dock='Top' IsItemsHost='True' Margin='2,2,2,0' />
                      <Border BorderThickness='0,1,0,1'
                              BorderBrush='{DynamicResource {x:Static SystemColors.ActiveBorderBrushKey}}'
                              Background='{DynamicResource {x:Static SystemColors.ControlLightLightBrushKey}}'>
                        <ContentPresenter x:Name='PART_SelectedContentHost' ContentSource='SelectedContent' Margin='2' />
                      </Border>
                    </DockPanel>
                  </ControlTemplate>")));
        }

        public Ribbon()
        {
            Tabs = new ObservableCollection<Tab>();
            ContextualTabGroups = new ObservableCollection<ContextualTabGroup>();
            Tabs.CollectionChanged += (s, e) => UpdateItems();
            ContextualTabGroups.CollectionChanged += ContextualTabGroups_CollectionChanged;
        }

        /// <summary>
        /// The ribbon's own tabs, shown first.
        /// </summary>
        public ObservableCollection<Tab> Tabs { get; }

        /// <summary>
        /// Groups of tabs shown after the ribbon's own tabs.
        /// </summary>
        public ObservableCollection<ContextualTabGroup> ContextualTabGroups { get; }

        /// <summary>
        /// Raised when another tab (or none) becomes the selected one.
        /// </summary>
        public event TabPropertyChangedRoutedEventHandler SelectedTabChanged
        {
            add => AddHandler(SelectedTabChangedEvent, value);
            remove => RemoveHandler(SelectedTabChangedEvent, value);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            var oldTab = e.RemovedItems.OfType<Tab>().FirstOrDefault();
            var newTab = SelectedTab;
            if (oldTab != newTab)
            {
                RaiseEvent(new TabPropertyChangedRoutedEventArgs(SelectedTabChangedEvent, oldTab, newTab));
            }
        }

        public Tab SelectedTab
        {
            get => SelectedItem as Tab;
            set => SelectedItem = value;
        }

        /// <summary>
        /// In this stub the value is only stored and raised through bindings; nothing opens or
        /// closes. The library's ribbon opens its application menu when the value is true.
        /// </summary>
        public bool IsApplicationMenuOpen
        {
            get => (bool)GetValue(IsApplicationMenuOpenProperty);
            set => SetValue(IsApplicationMenuOpenProperty, value);
        }

        /// <summary>
        /// In this stub the template shows no quick access toolbar, so the value has no visible
        /// effect. The library's ribbon places the toolbar according to this value.
        /// </summary>
        public QuickAccessToolBarLocation QuickAccessToolBarLocation
        {
            get => (QuickAccessToolBarLocation)GetValue(QuickAccessToolBarLocationProperty);
            set => SetValue(QuickAccessToolBarLocationProperty, value);
        }

        private void ContextualTabGroups_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (ContextualTabGroup group in e.OldItems)
                {
                    group.Items.CollectionChanged -= ContextualTabs_CollectionChanged;
                }
            }

            if (e.NewItems != null)
            {
                foreach (ContextualTabGroup group in e.NewItems)
                {
                    group.Items.CollectionChanged += ContextualTabs_CollectionChanged;
                }
            }

            UpdateItems();
        }

        private void ContextualTabs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateItems();
        }

        /// <summary>
        /// Shows the tabs in order, keeping the selected tab selected while it is still there.
        /// </summary>
        private void UpdateItems()
        {
            var selected = SelectedTab;
            var tabs = Tabs.Concat(ContextualTabGroups.SelectMany(g => g.Items)).ToList();

            Items.Clear();
            foreach (var tab in tabs)
            {
                Items.Add(tab);
            }

            SelectedItem = selected != null && tabs.Contains(selected) ? selected : tabs.FirstOrDefault();
        }
    }
}
