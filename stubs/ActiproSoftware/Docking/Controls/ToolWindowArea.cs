// Stand-in helper for the Actipro dock site, which no registry serves: the area of the tool
// windows docked (or one auto-hidden) at one side: a title bar with auto-hide and close buttons,
// the windows as tabs, and (docked) a splitter that resizes the area.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using DockingSR = ActiproSoftware.Products.Docking.SR;
using DockingSRName = ActiproSoftware.Products.Docking.SRName;

namespace ActiproSoftware.Windows.Controls.Docking.Controls
{
    internal sealed class ToolWindowArea : DockPanel
    {
        private readonly DockSite _site;
        private readonly DockSiteView _view;
        private readonly Side _side;
        private readonly bool _autoHide;
        private readonly List<ToolWindow> _windows;

        public ToolWindowArea(DockSite site, DockSiteView view, Side side, IEnumerable<ToolWindow> windows, bool autoHide)
        {
            _site = site;
            _view = view;
            _side = side;
            _autoHide = autoHide;
            _windows = windows.ToList();

            SetResourceReference(BackgroundProperty, SystemColors.ControlBrushKey);
            DockPanel.SetDock(this, ToDock(side));

            if (!autoHide)
            {
                Children.Add(CreateSplitter());
            }

            Tabs = new TabControl { TabStripPlacement = Dock.Bottom, Padding = new Thickness(0) };
            view.RegisterHost(Tabs);
            foreach (var window in _windows)
            {
                window.ClearValue(Control.TemplateProperty);
                Tabs.Items.Add(window);
            }

            Tabs.SelectedItem = _windows.FirstOrDefault(w => w == site.ActiveWindow) ??
                                _windows.FirstOrDefault(w => w.IsSelected) ??
                                _windows.First();

            Children.Add(CreateTitleBar());
            Children.Add(Tabs);

            if (IsHorizontal)
            {
                Width = _windows.Max(w => Math.Max(SizeOf(w).Width, w.ContainerMinSize.Width));
            }
            else
            {
                Height = _windows.Max(w => Math.Max(SizeOf(w).Height, w.ContainerMinSize.Height));
            }
        }

        public TabControl Tabs { get; }

        private bool IsHorizontal => _side == Side.Left || _side == Side.Right;

        private ToolWindow Selected => Tabs.SelectedItem as ToolWindow;

        private Size SizeOf(ToolWindow window) => _autoHide ? window.ContainerAutoHideSize : window.ContainerDockedSize;

        public static Dock ToDock(Side side)
        {
            switch (side)
            {
                case Side.Left: return Dock.Left;
                case Side.Top: return Dock.Top;
                case Side.Right: return Dock.Right;
                default: return Dock.Bottom;
            }
        }

        private FrameworkElement CreateTitleBar()
        {
            var bar = new DockPanel { LastChildFill = true, Margin = new Thickness(2) };
            DockPanel.SetDock(bar, Dock.Top);

            var close = CreateButton("\u00D7", DockingSR.GetString(DockingSRName.UIToolWindowContainerCloseButtonToolTip));
            close.SetBinding(VisibilityProperty, new Binding("SelectedItem." + nameof(DockingWindow.CanClose))
            {
                Source = Tabs,
                Converter = new BooleanToVisibilityConverter(),
            });
            close.Click += (s, e) => Selected?.Close();
            DockPanel.SetDock(close, Dock.Right);
            bar.Children.Add(close);

            var autoHide = CreateButton(_autoHide ? "\u25A3" : "\u25A1", DockingSR.GetString(DockingSRName.UIToolWindowContainerToggleAutoHideButtonToolTip));
            autoHide.Click += AutoHide_Click;
            DockPanel.SetDock(autoHide, Dock.Right);
            bar.Children.Add(autoHide);

            var title = new TextBlock { VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis };
            title.SetBinding(TextBlock.TextProperty, new Binding("SelectedItem." + nameof(DockingWindow.Title)) { Source = Tabs });
            bar.Children.Add(title);

            return bar;
        }

        private static Button CreateButton(string content, string toolTip)
        {
            return new Button
            {
                Content = content,
                ToolTip = toolTip,
                Focusable = false,
                Padding = new Thickness(4, 0, 4, 0),
                Margin = new Thickness(2, 0, 0, 0),
            };
        }

        /// <summary>
        /// Docked: the selected window auto-hides at this side. Auto-hidden: it docks again.
        /// </summary>
        private void AutoHide_Click(object sender, RoutedEventArgs e)
        {
            var window = Selected;
            if (window == null)
            {
                return;
            }

            if (_autoHide)
            {
                _view.HideFlyout();
                window.Dock(_site, _side);
            }
            else
            {
                window.AutoHide(_side);
            }
        }

        private Thumb CreateSplitter()
        {
            var splitter = new Thumb { Opacity = 0 };
            if (IsHorizontal)
            {
                splitter.Width = 5;
                splitter.Cursor = Cursors.SizeWE;
            }
            else
            {
                splitter.Height = 5;
                splitter.Cursor = Cursors.SizeNS;
            }

            // The splitter sits at the edge facing the documents.
            DockPanel.SetDock(splitter, ToDock(Opposite(_side)));
            splitter.DragDelta += Splitter_DragDelta;
            splitter.DragCompleted += Splitter_DragCompleted;
            return splitter;
        }

        private static Side Opposite(Side side)
        {
            switch (side)
            {
                case Side.Left: return Side.Right;
                case Side.Right: return Side.Left;
                case Side.Top: return Side.Bottom;
                default: return Side.Top;
            }
        }

        private void Splitter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            switch (_side)
            {
                case Side.Left:
                    Width = Math.Max(_windows.Max(w => w.ContainerMinSize.Width), Width + e.HorizontalChange);
                    break;
                case Side.Right:
                    Width = Math.Max(_windows.Max(w => w.ContainerMinSize.Width), Width - e.HorizontalChange);
                    break;
                case Side.Top:
                    Height = Math.Max(_windows.Max(w => w.ContainerMinSize.Height), Height + e.VerticalChange);
                    break;
                default:
                    Height = Math.Max(_windows.Max(w => w.ContainerMinSize.Height), Height - e.VerticalChange);
                    break;
            }
        }

        /// <summary>
        /// The new size becomes the docked size of every window of the area (saved with the
        /// layout); the area already has it, so nothing is rebuilt.
        /// </summary>
        private void Splitter_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            _view.WithoutRebuild(() =>
            {
                foreach (var window in _windows)
                {
                    var size = window.ContainerDockedSize;
                    window.ContainerDockedSize = IsHorizontal ? new Size(Width, size.Height) : new Size(size.Width, Height);
                }
            });
        }

        public void Release()
        {
            Tabs.Items.Clear();
        }
    }
}
