// Stand-in for the Actipro DockingWindow, ToolWindow and DocumentWindow, which no registry serves:
// windows of a dock site, shown as tabs of the site's tool window areas or of its documents area.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Docking.Controls;

namespace ActiproSoftware.Windows.Controls.Docking
{
    public abstract class DockingWindow : TabItem
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(DockingWindow), new PropertyMetadata(null));

        public static readonly DependencyProperty SerializationIdProperty =
            DependencyProperty.Register(nameof(SerializationId), typeof(string), typeof(DockingWindow), new PropertyMetadata(null));

        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register(nameof(ImageSource), typeof(ImageSource), typeof(DockingWindow), new PropertyMetadata(null));

        public static readonly DependencyProperty CanCloseProperty =
            DependencyProperty.Register(nameof(CanClose), typeof(bool), typeof(DockingWindow), new PropertyMetadata(true));

        private static readonly DependencyPropertyKey IsOpenPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(IsOpen), typeof(bool), typeof(DockingWindow), new PropertyMetadata(false));

        public static readonly DependencyProperty IsOpenProperty = IsOpenPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey IsActivePropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(IsActive), typeof(bool), typeof(DockingWindow), new PropertyMetadata(false));

        public static readonly DependencyProperty IsActiveProperty = IsActivePropertyKey.DependencyProperty;

        protected DockingWindow()
        {
            Header = WindowHeader.Create(this);
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        /// <summary>
        /// The name the layout serializer saves the window under (its Name when not set).
        /// </summary>
        public string SerializationId
        {
            get => (string)GetValue(SerializationIdProperty);
            set => SetValue(SerializationIdProperty, value);
        }

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        /// <summary>
        /// Whether the window offers a close button.
        /// </summary>
        public bool CanClose
        {
            get => (bool)GetValue(CanCloseProperty);
            set => SetValue(CanCloseProperty, value);
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            internal set => SetValue(IsOpenPropertyKey, value);
        }

        /// <summary>
        /// Whether this is the dock site's active window.
        /// </summary>
        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            internal set => SetValue(IsActivePropertyKey, value);
        }

        /// <summary>
        /// Whether the dock site made this window for an item of its items sources.
        /// </summary>
        public bool IsContainerForItem { get; internal set; }

        /// <summary>
        /// The dock site the window is registered with.
        /// </summary>
        public DockSite DockSite { get; internal set; }

        public abstract DockingWindowState State { get; }

        internal string LayoutKey => string.IsNullOrEmpty(SerializationId) ? Name : SerializationId;

        public void Activate()
        {
            Activate(true);
        }

        /// <summary>
        /// Opens the window where it belongs, selects it and makes it the active window.
        /// </summary>
        public void Activate(bool focus)
        {
            DockSite?.ActivateWindow(this, focus);
        }

        /// <summary>
        /// Closes the window, unless a WindowsClosing handler cancels. A closed tool window stays
        /// registered; a closed document leaves the dock site.
        /// </summary>
        public void Close()
        {
            DockSite?.CloseWindows(new DockingWindow[] { this });
        }
    }

    public class ToolWindow : DockingWindow, IDockTarget
    {
        public static readonly DependencyProperty ContainerDockedSizeProperty =
            DependencyProperty.Register(nameof(ContainerDockedSize), typeof(Size), typeof(ToolWindow),
                                        new PropertyMetadata(new Size(250, 200), OnContainerSizeChanged));

        public static readonly DependencyProperty ContainerAutoHideSizeProperty =
            DependencyProperty.Register(nameof(ContainerAutoHideSize), typeof(Size), typeof(ToolWindow),
                                        new PropertyMetadata(new Size(250, 200), OnContainerSizeChanged));

        public static readonly DependencyProperty ContainerMinSizeProperty =
            DependencyProperty.Register(nameof(ContainerMinSize), typeof(Size), typeof(ToolWindow),
                                        new PropertyMetadata(new Size(50, 50), OnContainerSizeChanged));

        public ToolWindow()
        {
        }

        /// <summary>
        /// Registers a closed tool window with the dock site; name is its Name and SerializationId.
        /// </summary>
        public ToolWindow(DockSite dockSite, string name, string title, ImageSource imageSource, object content)
        {
            Name = name;
            SerializationId = name;
            Title = title;
            ImageSource = imageSource;
            Content = content;
            dockSite?.ToolWindows.Add(this);
        }

        internal DockingWindowState CurrentState { get; set; } = DockingWindowState.Docked;

        internal Side CurrentSide { get; set; } = Side.Right;

        public override DockingWindowState State => CurrentState;

        /// <summary>
        /// Size of the window's area while docked: the width counts at the left and right, the
        /// height at the top and bottom.
        /// </summary>
        public Size ContainerDockedSize
        {
            get => (Size)GetValue(ContainerDockedSizeProperty);
            set => SetValue(ContainerDockedSizeProperty, value);
        }

        /// <summary>
        /// Size of the window's fly-out while auto-hidden.
        /// </summary>
        public Size ContainerAutoHideSize
        {
            get => (Size)GetValue(ContainerAutoHideSizeProperty);
            set => SetValue(ContainerAutoHideSizeProperty, value);
        }

        public Size ContainerMinSize
        {
            get => (Size)GetValue(ContainerMinSizeProperty);
            set => SetValue(ContainerMinSizeProperty, value);
        }

        /// <summary>
        /// The stand-in dock site docks and auto-hides windows; it floats none.
        /// </summary>
        public bool IsFloating => false;

        /// <summary>
        /// The side the open window is docked or auto-hidden at; null when it is closed or among
        /// the documents.
        /// </summary>
        public Side? GetCurrentSide()
        {
            return IsOpen && CurrentState != DockingWindowState.Document ? CurrentSide : (Side?)null;
        }

        /// <summary>
        /// Docks the window (again) at its current side.
        /// </summary>
        public void Dock()
        {
            DockSite?.DockToolWindow(this, DockSite, CurrentSide);
        }

        /// <summary>
        /// Docks the window at an edge of a dock site, or beside a tool window (in its area, before
        /// it for Left and Top, after it for Right and Bottom).
        /// </summary>
        public void Dock(IDockTarget target, Side side)
        {
            var site = target as DockSite ?? (target as ToolWindow)?.DockSite ?? DockSite;
            site?.DockToolWindow(this, target, side);
        }

        public void AutoHide(Side side)
        {
            DockSite?.AutoHideToolWindow(this, side);
        }

        private static void OnContainerSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ToolWindow)d).DockSite?.Refresh();
        }
    }

    public class DocumentWindow : DockingWindow
    {
        public override DockingWindowState State => DockingWindowState.Document;
    }
}
