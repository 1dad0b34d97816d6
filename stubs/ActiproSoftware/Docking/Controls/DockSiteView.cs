// Stand-in helper for the Actipro dock site, which no registry serves: builds what the dock site
// shows from the state of its windows: strips of buttons for auto-hidden tool windows at the
// outer edges, the areas of the docked tool windows, and the documents in the centre; an
// auto-hidden window opens in a fly-out over the documents.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace ActiproSoftware.Windows.Controls.Docking.Controls
{
    internal sealed class DockSiteView
    {
        private static readonly Side[] Sides = { Side.Left, Side.Right, Side.Top, Side.Bottom };

        private static readonly ControlTemplate FrameTemplate = Templates.Parse(
            @"<ControlTemplate TargetType='{x:Type d:DockingWindow}'>
                <Border BorderThickness='1' Margin='1'
                        BorderBrush='{DynamicResource {x:Static SystemColors.ActiveBorderBrushKey}}'
                        Background='{DynamicResource {x:Static SystemColors.WindowBrushKey}}'>
                  <DockPanel>
                    <Border DockPanel.Dock='Top' Padding='4,2' Background='{DynamicResource {x:Static SystemColors.InactiveCaptionBrushKey}}'>
                      <ContentPresenter ContentSource='Header' />
                    </Border>
                    <ContentPresenter ContentSource='Content' />
                  </DockPanel>
                </Border>
              </ControlTemplate>");

        private readonly DockSite _site;
        private readonly DockPanel _panel = new DockPanel { LastChildFill = true };
        private readonly Popup _flyout = new Popup { StaysOpen = false, Placement = PlacementMode.Relative };
        private readonly List<ItemsControl> _hosts = new List<ItemsControl>();
        private FrameworkElement _center;
        private ItemsControl _standardDocuments;
        private bool _building;
        private int _quiet;

        public DockSiteView(DockSite site)
        {
            _site = site;
            _flyout.Closed += (s, e) => ReleaseFlyout();
            Root.Children.Add(_panel);
            Root.Children.Add(_flyout);
        }

        public Grid Root { get; } = new Grid();

        /// <summary>
        /// Runs a change of the windows that needs no rebuild.
        /// </summary>
        public void WithoutRebuild(Action change)
        {
            _quiet++;
            try
            {
                change();
            }
            finally
            {
                _quiet--;
            }
        }

        public void Build()
        {
            if (_quiet > 0)
            {
                return;
            }

            var flyoutWindow = (_flyout.Child as ToolWindowArea)?.Tabs.Items.OfType<ToolWindow>().FirstOrDefault();

            _building = true;
            try
            {
                HideFlyout();
                foreach (var host in _hosts)
                {
                    host.Items.Clear();
                }

                _hosts.Clear();
                _panel.Children.Clear();
                _standardDocuments = null;

                var open = _site.ToolWindows.Where(w => w.IsOpen).ToList();
                foreach (var side in Sides)
                {
                    var hidden = open.Where(w => w.CurrentState == DockingWindowState.AutoHide && w.CurrentSide == side).ToList();
                    if (hidden.Count > 0)
                    {
                        _panel.Children.Add(CreateStrip(side, hidden));
                    }
                }

                foreach (var side in Sides)
                {
                    var docked = open.Where(w => w.CurrentState == DockingWindowState.Docked && w.CurrentSide == side).ToList();
                    if (docked.Count > 0)
                    {
                        _panel.Children.Add(new ToolWindowArea(_site, this, side, docked, false));
                    }
                }

                var documents = _site.Documents.Where(d => d.IsOpen).Cast<DockingWindow>()
                                     .Concat(open.Where(w => w.CurrentState == DockingWindowState.Document))
                                     .ToList();
                _center = _site.MdiKind == MdiKind.Tabbed ? CreateTabbedDocuments(documents) : CreateStandardDocuments(documents);
                _panel.Children.Add(_center);
            }
            finally
            {
                _building = false;
            }

            if (flyoutWindow != null && flyoutWindow.IsOpen && flyoutWindow.DockSite == _site &&
                flyoutWindow.CurrentState == DockingWindowState.AutoHide)
            {
                ShowFlyout(flyoutWindow);
            }
        }

        public void RegisterHost(ItemsControl host)
        {
            _hosts.Add(host);
            if (host is Selector selector)
            {
                selector.SelectionChanged += Host_SelectionChanged;
            }
        }

        private void Host_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_building || e.OriginalSource != sender)
            {
                return;
            }

            if (((Selector)sender).SelectedItem is DockingWindow window)
            {
                _site.OnWindowSelected(window);
            }
        }

        private DockingWindow Choose(IList<DockingWindow> windows)
        {
            return windows.FirstOrDefault(w => w == _site.ActiveWindow) ?? windows.FirstOrDefault(w => w == _site.PrimaryDocument) ??
                   windows.FirstOrDefault(w => w.IsSelected) ?? windows.LastOrDefault();
        }

        private FrameworkElement CreateTabbedDocuments(IList<DockingWindow> documents)
        {
            if (documents.Count == 0)
            {
                return new Border();
            }

            var tabs = new TabControl { Padding = new Thickness(0) };
            RegisterHost(tabs);
            foreach (var document in documents)
            {
                document.ClearValue(Control.TemplateProperty);
                document.ClearValue(Panel.ZIndexProperty);
                tabs.Items.Add(document);
            }

            tabs.SelectedItem = Choose(documents);
            return tabs;
        }

        private FrameworkElement CreateStandardDocuments(IList<DockingWindow> documents)
        {
            var panel = new FrameworkElementFactory(typeof(MdiPanel));
            panel.SetValue(MdiPanel.ArrangementProperty, _site.Arrangement);

            var items = new ItemsControl { ItemsPanel = new ItemsPanelTemplate(panel), Focusable = false };
            RegisterHost(items);
            foreach (var document in documents)
            {
                document.Template = FrameTemplate;
                items.Items.Add(document);
            }

            items.PreviewMouseLeftButtonDown += StandardDocuments_PreviewMouseLeftButtonDown;
            _standardDocuments = items;
            SelectStandard(Choose(documents));
            return items;
        }

        private void SelectStandard(DockingWindow selected)
        {
            foreach (var document in _standardDocuments.Items.OfType<DockingWindow>())
            {
                document.IsSelected = document == selected;
                Panel.SetZIndex(document, document == selected ? 1 : 0);
            }
        }

        private void StandardDocuments_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            for (var element = e.OriginalSource as DependencyObject; element != null; element = VisualTreeHelper.GetParent(element))
            {
                if (element is DockingWindow window)
                {
                    SelectStandard(window);
                    _site.OnWindowSelected(window);
                    return;
                }

                if (!(element is Visual))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Selects an open window in the place it shows.
        /// </summary>
        public void Select(DockingWindow window)
        {
            if (_standardDocuments != null && _standardDocuments.Items.Contains(window))
            {
                SelectStandard(window);
            }
            else
            {
                window.IsSelected = true;
            }
        }

        private FrameworkElement CreateStrip(Side side, IEnumerable<ToolWindow> windows)
        {
            bool vertical = side == Side.Left || side == Side.Right;
            var strip = new System.Windows.Controls.StackPanel { Orientation = vertical ? Orientation.Vertical : Orientation.Horizontal };
            strip.SetResourceReference(Panel.BackgroundProperty, SystemColors.ControlBrushKey);
            DockPanel.SetDock(strip, ToolWindowArea.ToDock(side));

            foreach (var window in windows)
            {
                var button = new Button { Margin = new Thickness(1), Padding = new Thickness(6, 2, 6, 2), Focusable = false };
                button.SetBinding(ContentControl.ContentProperty, new Binding(nameof(DockingWindow.Title)) { Source = window });
                if (vertical)
                {
                    button.LayoutTransform = new RotateTransform(90);
                }

                button.Click += (s, e) => window.Activate();
                strip.Children.Add(button);
            }

            return strip;
        }

        /// <summary>
        /// Shows an auto-hidden window over the documents, along its side, at its auto-hide size;
        /// it closes when the user clicks elsewhere.
        /// </summary>
        public void ShowFlyout(ToolWindow window)
        {
            HideFlyout();
            if (_center == null)
            {
                return;
            }

            var area = new ToolWindowArea(_site, this, window.CurrentSide, new[] { window }, true);
            var size = window.ContainerAutoHideSize;
            _flyout.HorizontalOffset = 0;
            _flyout.VerticalOffset = 0;
            switch (window.CurrentSide)
            {
                case Side.Left:
                case Side.Right:
                    area.Height = _center.ActualHeight;
                    if (window.CurrentSide == Side.Right)
                    {
                        _flyout.HorizontalOffset = Math.Max(0, _center.ActualWidth - area.Width);
                    }

                    break;

                default:
                    area.Width = _center.ActualWidth;
                    if (window.CurrentSide == Side.Bottom)
                    {
                        _flyout.VerticalOffset = Math.Max(0, _center.ActualHeight - area.Height);
                    }

                    break;
            }

            _flyout.PlacementTarget = _center;
            _flyout.Child = area;
            _flyout.IsOpen = true;
        }

        public void HideFlyout()
        {
            if (_flyout.IsOpen)
            {
                _flyout.IsOpen = false;
            }

            ReleaseFlyout();
        }

        private void ReleaseFlyout()
        {
            if (_flyout.Child is ToolWindowArea area)
            {
                area.Release();
                _hosts.Remove(area.Tabs);
            }

            _flyout.Child = null;
        }

        /// <summary>
        /// Takes a window out of the place it shows (it is being unregistered).
        /// </summary>
        public void Release(DockingWindow window)
        {
            if ((_flyout.Child as ToolWindowArea)?.Tabs.Items.Contains(window) == true)
            {
                HideFlyout();
            }

            // The tab control then selects another tab; that is no user's choice, so it activates
            // nothing.
            bool building = _building;
            _building = true;
            try
            {
                foreach (var host in _hosts.Where(h => h.Items.Contains(window)))
                {
                    host.Items.Remove(window);
                }
            }
            finally
            {
                _building = building;
            }
        }
    }
}
