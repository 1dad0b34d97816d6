// Stand-in for the Actipro DockSite, which no registry serves: hosts tool windows docked or
// auto-hidden at its four edges and documents in its centre (as tabs, or cascaded or tiled),
// raises the window events the applications handle, and makes windows for the items of its
// DocumentItemsSource and ToolItemsSource.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ActiproSoftware.Windows.Controls.Docking.Controls;

namespace ActiproSoftware.Windows.Controls.Docking
{
    /// <summary>
    /// Windows here are only docked, auto-hidden or shown as documents. The Actipro DockSite can
    /// also float them in windows of their own.
    /// </summary>
    [ContentProperty(nameof(Layout))]
    public class DockSite : ContentControl, IDockTarget
    {
        public static readonly DependencyProperty MdiKindProperty =
            DependencyProperty.Register(nameof(MdiKind), typeof(MdiKind), typeof(DockSite),
                                        new PropertyMetadata(MdiKind.Tabbed, (d, e) => ((DockSite)d).Refresh()));

        public static readonly DependencyProperty DocumentItemsSourceProperty =
            DependencyProperty.Register(nameof(DocumentItemsSource), typeof(IEnumerable), typeof(DockSite),
                                        new PropertyMetadata(null, (d, e) => ((DockSite)d)._documentItems.SetSource((IEnumerable)e.NewValue)));

        public static readonly DependencyProperty ToolItemsSourceProperty =
            DependencyProperty.Register(nameof(ToolItemsSource), typeof(IEnumerable), typeof(DockSite),
                                        new PropertyMetadata(null, (d, e) => ((DockSite)d)._toolItems.SetSource((IEnumerable)e.NewValue)));

        private readonly HashSet<DockingWindow> _registered = new HashSet<DockingWindow>();
        private readonly DockSiteView _view;
        private readonly ItemContainers _documentItems;
        private readonly ItemContainers _toolItems;
        private object _layout;
        private int _refreshSuspensions;
        private bool _refreshPending;

        public DockSite()
        {
            Focusable = false;
            IsTabStop = false;

            ToolWindows = new ObservableCollection<ToolWindow>();
            Documents = new ObservableCollection<DocumentWindow>();
            ToolWindows.CollectionChanged += (s, e) => SyncRegistrations();
            Documents.CollectionChanged += (s, e) => SyncRegistrations();

            _documentItems = new ItemContainers(this, Documents, () => new DocumentWindow());
            _toolItems = new ItemContainers(this, ToolWindows, () => new ToolWindow());

            _view = new DockSiteView(this);
            Content = _view.Root;
            Refresh();
        }

        /// <summary>
        /// The registered tool windows, in the order they show; removing one unregisters it.
        /// </summary>
        public ObservableCollection<ToolWindow> ToolWindows { get; }

        /// <summary>
        /// The registered documents (those declared in XAML are open); removing one unregisters it.
        /// </summary>
        public ObservableCollection<DocumentWindow> Documents { get; }

        /// <summary>
        /// The layout declared in XAML (SplitContainer, Workspace, ToolWindowContainer); its tool
        /// windows are registered open.
        /// </summary>
        public object Layout
        {
            get => _layout;
            set
            {
                _layout = value;
                using (SuspendRefresh())
                {
                    bool pastWorkspace = false;
                    ReadDeclaredLayout(value, Orientation.Horizontal, ref pastWorkspace);
                }
            }
        }

        public MdiKind MdiKind
        {
            get => (MdiKind)GetValue(MdiKindProperty);
            set => SetValue(MdiKindProperty, value);
        }

        /// <summary>
        /// Items that each get a DocumentWindow (its Content and DataContext being the item).
        /// </summary>
        public IEnumerable DocumentItemsSource
        {
            get => (IEnumerable)GetValue(DocumentItemsSourceProperty);
            set => SetValue(DocumentItemsSourceProperty, value);
        }

        /// <summary>
        /// Items that each get a ToolWindow (its Content and DataContext being the item).
        /// </summary>
        public IEnumerable ToolItemsSource
        {
            get => (IEnumerable)GetValue(ToolItemsSourceProperty);
            set => SetValue(ToolItemsSourceProperty, value);
        }

        public event EventHandler<DockingWindowEventArgs> WindowRegistered;

        public event EventHandler<DockingWindowEventArgs> WindowActivated;

        public event EventHandler<DockingWindowsEventArgs> WindowsClosing;

        public event EventHandler<DockingWindowsEventArgs> WindowsClosed;

        internal DockingWindow ActiveWindow { get; private set; }

        /// <summary>
        /// The document last activated: the one the documents area shows while a tool window is
        /// the active window.
        /// </summary>
        internal DocumentWindow PrimaryDocument { get; private set; }

        internal MdiArrangement Arrangement { get; private set; } = MdiArrangement.Cascade;

        public void CloseAllDocuments()
        {
            CloseWindows(Documents.Cast<DockingWindow>().ToList());
        }

        /// <summary>
        /// Cascades the documents while they show all at once (MdiKind Standard).
        /// </summary>
        public void CascadeDocuments()
        {
            Arrangement = MdiArrangement.Cascade;
            Refresh();
        }

        /// <summary>
        /// Stacks the documents one above the other while they show all at once.
        /// </summary>
        public void TileDocumentsHorizontally()
        {
            Arrangement = MdiArrangement.TileHorizontally;
            Refresh();
        }

        /// <summary>
        /// Lays the documents side by side while they show all at once.
        /// </summary>
        public void TileDocumentsVertically()
        {
            Arrangement = MdiArrangement.TileVertically;
            Refresh();
        }

        internal void Refresh()
        {
            if (_refreshSuspensions > 0)
            {
                _refreshPending = true;
                return;
            }

            _refreshPending = false;
            _view.Build();
        }

        internal IDisposable SuspendRefresh()
        {
            _refreshSuspensions++;
            return new Resumption(this);
        }

        private sealed class Resumption : IDisposable
        {
            private DockSite _site;

            public Resumption(DockSite site)
            {
                _site = site;
            }

            public void Dispose()
            {
                if (_site == null)
                {
                    return;
                }

                var site = _site;
                _site = null;
                if (--site._refreshSuspensions == 0 && site._refreshPending)
                {
                    site.Refresh();
                }
            }
        }

        private void ReadDeclaredLayout(object node, Orientation orientation, ref bool pastWorkspace)
        {
            switch (node)
            {
                case SplitContainer split:
                    foreach (var child in split.Children)
                    {
                        ReadDeclaredLayout(child, split.Orientation, ref pastWorkspace);
                    }

                    break;

                case Workspace _:
                    pastWorkspace = true;
                    break;

                case ToolWindowContainer container:
                    var side = orientation == Orientation.Horizontal
                                   ? (pastWorkspace ? Side.Right : Side.Left)
                                   : (pastWorkspace ? Side.Bottom : Side.Top);
                    bool first = true;
                    foreach (var window in container.Items)
                    {
                        window.CurrentState = DockingWindowState.Docked;
                        window.CurrentSide = side;
                        window.IsOpen = true;
                        window.IsSelected = first;
                        first = false;
                        ToolWindows.Add(window);
                    }

                    break;
            }
        }

        private void SyncRegistrations()
        {
            using (SuspendRefresh())
            {
                var present = ToolWindows.Cast<DockingWindow>().Concat(Documents).ToList();
                foreach (var window in _registered.Where(w => !present.Contains(w)).ToList())
                {
                    Unregister(window);
                }

                foreach (var window in present.Where(w => !_registered.Contains(w)).ToList())
                {
                    _registered.Add(window);
                    window.DockSite = this;
                    if (window is DocumentWindow && !window.IsContainerForItem)
                    {
                        // A document declared in XAML shows from the start.
                        window.IsOpen = true;
                    }

                    WindowRegistered?.Invoke(this, new DockingWindowEventArgs(window));
                }

                Refresh();
            }
        }

        private void Unregister(DockingWindow window)
        {
            _registered.Remove(window);
            _view.Release(window);
            window.IsOpen = false;
            window.IsActive = false;
            if (ActiveWindow == window)
            {
                ActiveWindow = null;
            }

            if (PrimaryDocument == window)
            {
                PrimaryDocument = null;
            }

            window.DockSite = null;
        }

        internal void ActivateWindow(DockingWindow window, bool focus)
        {
            if (window.DockSite != this)
            {
                return;
            }

            if (!window.IsOpen)
            {
                window.IsOpen = true;
                Refresh();
            }

            if (window is ToolWindow toolWindow && toolWindow.CurrentState == DockingWindowState.AutoHide)
            {
                _view.ShowFlyout(toolWindow);
            }
            else
            {
                _view.Select(window);
            }

            SetActiveWindow(window);

            if (focus && !(window.Content is UIElement content && content.Focus()))
            {
                window.Focus();
            }
        }

        /// <summary>
        /// Called when the user selects a window's tab or frame.
        /// </summary>
        internal void OnWindowSelected(DockingWindow window)
        {
            SetActiveWindow(window);
        }

        private void SetActiveWindow(DockingWindow window)
        {
            if (ActiveWindow == window)
            {
                return;
            }

            if (ActiveWindow != null)
            {
                ActiveWindow.IsActive = false;
            }

            ActiveWindow = window;
            if (window is DocumentWindow document)
            {
                PrimaryDocument = document;
            }

            if (window != null)
            {
                window.IsActive = true;
                WindowActivated?.Invoke(this, new DockingWindowEventArgs(window));
            }
        }

        internal void CloseWindows(IList<DockingWindow> windows)
        {
            windows = windows.Where(w => w.DockSite == this && (w.IsOpen || w is DocumentWindow)).ToList();
            if (windows.Count == 0)
            {
                return;
            }

            var closing = new DockingWindowsEventArgs(windows);
            WindowsClosing?.Invoke(this, closing);
            if (closing.Cancel)
            {
                return;
            }

            using (SuspendRefresh())
            {
                foreach (var window in windows)
                {
                    window.IsOpen = false;
                    window.IsSelected = false;
                    if (ActiveWindow == window)
                    {
                        window.IsActive = false;
                        ActiveWindow = null;
                    }

                    if (window is DocumentWindow document)
                    {
                        Documents.Remove(document);
                    }
                }
            }

            WindowsClosed?.Invoke(this, new DockingWindowsEventArgs(windows));

            // As in a tab control, the document now selected becomes the active window.
            if (ActiveWindow == null)
            {
                var next = Documents.FirstOrDefault(d => d.IsOpen && d.IsSelected);
                if (next != null)
                {
                    SetActiveWindow(next);
                }
            }
        }

        internal void DockToolWindow(ToolWindow window, IDockTarget target, Side side)
        {
            using (SuspendRefresh())
            {
                if (window.DockSite != this)
                {
                    ToolWindows.Add(window);
                }

                if (target is ToolWindow beside && beside != window && beside.DockSite == this)
                {
                    window.CurrentState = beside.CurrentState;
                    window.CurrentSide = beside.CurrentSide;

                    ToolWindows.Move(ToolWindows.IndexOf(window), ToolWindows.Count - 1);
                    int index = ToolWindows.IndexOf(beside);
                    bool before = side == Side.Left || side == Side.Top;
                    ToolWindows.Move(ToolWindows.Count - 1, before ? index : index + 1);
                }
                else
                {
                    window.CurrentState = DockingWindowState.Docked;
                    window.CurrentSide = side;
                }

                window.IsOpen = true;
                window.IsSelected = true;
                Refresh();
            }
        }

        internal void AutoHideToolWindow(ToolWindow window, Side side)
        {
            window.CurrentState = DockingWindowState.AutoHide;
            window.CurrentSide = side;
            window.IsOpen = true;
            Refresh();
        }

        /// <summary>
        /// Applies a loaded layout: the windows take the given order (before the others) and
        /// states.
        /// </summary>
        internal void ApplyLayout(IList<LayoutEntry> entries)
        {
            using (SuspendRefresh())
            {
                for (int i = 0; i < entries.Count; i++)
                {
                    var entry = entries[i];
                    var window = entry.Window;
                    ToolWindows.Move(ToolWindows.IndexOf(window), i);

                    window.CurrentState = entry.State;
                    window.CurrentSide = entry.Side;
                    window.IsOpen = entry.IsOpen;
                    window.IsSelected = entry.IsOpen && entry.IsSelected;
                    window.ContainerDockedSize = entry.DockedSize;
                    window.ContainerAutoHideSize = entry.AutoHideSize;

                    if (!window.IsOpen && ActiveWindow == window)
                    {
                        window.IsActive = false;
                        ActiveWindow = null;
                    }
                }

                Refresh();
            }
        }

        /// <summary>
        /// The windows the dock site makes for the items of one items source.
        /// </summary>
        private sealed class ItemContainers
        {
            private readonly DockSite _site;
            private readonly IList _windows;
            private readonly Func<DockingWindow> _create;
            private IEnumerable _source;

            public ItemContainers(DockSite site, IList windows, Func<DockingWindow> create)
            {
                _site = site;
                _windows = windows;
                _create = create;
            }

            public void SetSource(IEnumerable source)
            {
                if (_source is INotifyCollectionChanged oldSource)
                {
                    oldSource.CollectionChanged -= Source_CollectionChanged;
                }

                _source = source;
                Reset();

                if (_source is INotifyCollectionChanged newSource)
                {
                    newSource.CollectionChanged += Source_CollectionChanged;
                }
            }

            private IEnumerable<DockingWindow> Containers =>
                _windows.Cast<DockingWindow>().Where(w => w.IsContainerForItem).ToList();

            private void Reset()
            {
                using (_site.SuspendRefresh())
                {
                    foreach (var window in Containers)
                    {
                        _windows.Remove(window);
                    }

                    if (_source != null)
                    {
                        foreach (var item in _source)
                        {
                            Add(item);
                        }
                    }
                }
            }

            private void Add(object item)
            {
                var window = _create();
                window.IsContainerForItem = true;
                window.DataContext = item;
                window.Content = item;
                _windows.Add(window);
            }

            private void Remove(object item)
            {
                foreach (var window in Containers.Where(w => Equals(w.Content, item)))
                {
                    _windows.Remove(window);
                }
            }

            private void Source_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                    case NotifyCollectionChangedAction.Remove:
                    case NotifyCollectionChangedAction.Replace:
                        using (_site.SuspendRefresh())
                        {
                            foreach (var item in e.OldItems?.Cast<object>() ?? Enumerable.Empty<object>())
                            {
                                Remove(item);
                            }

                            foreach (var item in e.NewItems?.Cast<object>() ?? Enumerable.Empty<object>())
                            {
                                Add(item);
                            }
                        }

                        break;

                    case NotifyCollectionChangedAction.Reset:
                        Reset();
                        break;
                }
            }
        }
    }

    /// <summary>
    /// The saved state of one tool window, as the layout serializer read it.
    /// </summary>
    internal sealed class LayoutEntry
    {
        public ToolWindow Window;
        public DockingWindowState State;
        public Side Side;
        public bool IsOpen;
        public bool IsSelected;
        public Size DockedSize;
        public Size AutoHideSize;
    }
}
