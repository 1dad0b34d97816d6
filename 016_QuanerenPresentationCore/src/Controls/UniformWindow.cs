/*
 * A themed window that binds Help and the caption commands, registers with WindowScaleManager for
 * its lifetime, and opens the theme editor on Shift+F12. After its template is applied it requires
 * a PART_TitleBorder and turns it into a drag handle with grab cursors. When content first renders
 * it passes HelpUrl to WebHelpManager and focuses a named startup element. On close it unregisters
 * and removes that URL again. IsClosingCanceled vetoes closing through OnClosing.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Quaneren.Presentation.Core.Help;
using Quaneren.Presentation.Core.ThemeEditor;

namespace Quaneren.Presentation.Core.Controls
{
    /// <summary>
    /// The template must supply a Border with this name, or OnApplyTemplate throws.
    /// </summary>
    [TemplatePart(Name = "PART_TitleBorder", Type = typeof(Border))]
    public class UniformWindow : Window
    {
        static UniformWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformWindow), new FrameworkPropertyMetadata(typeof(UniformWindow)));
        }

        public UniformWindow()
        {
            // Help is handled by WebHelpManager, which picks the address to open.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Help, OnApplicationHelp));
            // The caption buttons of the default template send these.
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, (s, e) => SystemCommands.CloseWindow(this)));
            CommandBindings.Add(new CommandBinding(SystemCommands.MinimizeWindowCommand, (s, e) => SystemCommands.MinimizeWindow(this)));
            CommandBindings.Add(new CommandBinding(SystemCommands.MaximizeWindowCommand, (s, e) => SystemCommands.MaximizeWindow(this)));
            CommandBindings.Add(new CommandBinding(SystemCommands.RestoreWindowCommand, (s, e) => SystemCommands.RestoreWindow(this)));
            // Registered here and unregistered in OnClosed, so the manager tracks the window from
            // construction until close.
            WindowScaleManager.RegisterWindow(this);
            // Shift+F12 opens the theme editor.
            PreviewKeyDown += UniformWindow_PreviewKeyDown;
        }

        private static void OnApplicationHelp(object sender, ExecutedRoutedEventArgs e)
        {
            WebHelpManager.OpenCurrentFeatureHelpAddress();
        }

        /// <summary>
        /// Throws NotImplementedException when the part is missing or of another type, so a
        /// template without it fails when applied rather than later.
        /// </summary>
        private T GetTemplatePart<T>(string partName) where T : class
        {
            var part = GetTemplateChild(partName) as T;
            if (part == null)
            {
                throw new NotImplementedException("Required template part not implemented.");
            }
            return part;
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);

            // WPF raises ContentRendered once, after the first render, so the help URL is set a
            // single time per window.
            WebHelpManager.SetCurrentFeatureUrl(HelpUrl);

            // A null, empty or whitespace name means no startup focus.
            if (string.IsNullOrWhiteSpace(WindowStartupFocusElementName))
            {
                return;
            }

            // The name is looked up from the window's content; if the content is not a
            // FrameworkElement or has no such element, nothing gets focus.
            if (Content is FrameworkElement window)
            {
                if (window.FindName(WindowStartupFocusElementName) is FrameworkElement element)
                {
                    element.Focus();
                }
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // This overwrites any Cancel value that Closing handlers set during base.OnClosing, so
            // IsClosingCanceled alone decides.
            e.Cancel = IsClosingCanceled;
        }

        protected override void OnClosed(EventArgs e)
        {
            // Unregistering happens before base.OnClosed raises Closed; the help URL is removed
            // after it.
            WindowScaleManager.UnregisterWindow(this);

            base.OnClosed(e);

            WebHelpManager.RemoveCurrentFeatureUrl(HelpUrl);
        }

        /// <summary>
        /// DragMove runs until the mouse button is released, so the grabbing cursor shows for the
        /// whole move and then reverts. The left-button check matters because DragMove throws when
        /// that button is not pressed.
        /// </summary>
        private void _partTitleBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            _partTitleBorder.Cursor = GrabbingCursor;
            DragMove();
            _partTitleBorder.Cursor = GrabCursor;
        }

        public static readonly DependencyProperty TitleMarginProperty =
            DependencyProperty.Register("TitleMargin", typeof(Thickness), typeof(UniformWindow), new PropertyMetadata(new Thickness()));

        /// <summary>
        /// The change callback adds the new content to this window's logical tree.
        /// </summary>
        public static readonly DependencyProperty ActionBarContentProperty =
            DependencyProperty.Register("ActionBarContent", typeof(object), typeof(UniformWindow), new PropertyMetadata(null, OnActionBarContentChanged));

        public static readonly DependencyProperty ActionBarVisibilityProperty =
            DependencyProperty.Register("ActionBarVisibility", typeof(Visibility), typeof(UniformWindow), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty ShowIconProperty =
            DependencyProperty.Register("ShowIcon", typeof(bool), typeof(UniformWindow), new PropertyMetadata(true));

        public static readonly DependencyProperty ShowCloseButtonProperty =
            DependencyProperty.Register("ShowCloseButton", typeof(bool), typeof(UniformWindow), new PropertyMetadata(true));

        /// <summary>
        /// Both cursors default to null, which leaves the border with the default cursor.
        /// </summary>
        public static readonly DependencyProperty GrabCursorProperty =
            DependencyProperty.Register("GrabCursor", typeof(Cursor), typeof(UniformWindow), new PropertyMetadata(null));

        public static readonly DependencyProperty GrabbingCursorProperty =
            DependencyProperty.Register("GrabbingCursor", typeof(Cursor), typeof(UniformWindow), new PropertyMetadata(null));

        public static readonly DependencyProperty ActionBarTabStopProperty =
            DependencyProperty.Register("ActionBarTabStop", typeof(bool), typeof(UniformWindow), new PropertyMetadata(true));

        public static readonly DependencyProperty CloseButtonTabStopProperty =
            DependencyProperty.Register("CloseButtonTabStop", typeof(bool), typeof(UniformWindow), new PropertyMetadata(true));

        public static readonly DependencyProperty IsClosingCanceledProperty =
            DependencyProperty.Register("IsClosingCanceled", typeof(bool), typeof(UniformWindow), new PropertyMetadata(false));

        /// <summary>
        /// Minimize and maximize buttons are hidden by default, while the close button is shown.
        /// </summary>
        public static readonly DependencyProperty ShowMinimizeButtonProperty =
            DependencyProperty.Register("ShowMinimizeButton", typeof(bool), typeof(UniformWindow), new PropertyMetadata(false));

        public static readonly DependencyProperty ShowMaximizeButtonProperty =
            DependencyProperty.Register("ShowMaximizeButton", typeof(bool), typeof(UniformWindow), new PropertyMetadata(false));

        public static readonly DependencyProperty WindowStartupFocusElementNameProperty =
            DependencyProperty.Register("WindowStartupFocusElementName", typeof(string), typeof(UniformWindow), new PropertyMetadata(null));

        public static readonly DependencyProperty HelpUrlProperty =
            DependencyProperty.Register("HelpUrl", typeof(string), typeof(UniformWindow), new PropertyMetadata(null));

        public Thickness TitleMargin
        {
            get => (Thickness)GetValue(TitleMarginProperty);
            set => SetValue(TitleMarginProperty, value);
        }

        /// <summary>
        /// Null is skipped because AddLogicalChild needs an object.
        /// </summary>
        private void OnActionBarContentChanged()
        {
            if (ActionBarContent == null)
            {
                return;
            }

            AddLogicalChild(ActionBarContent);
        }

        private static void OnActionBarContentChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((UniformWindow)sender).OnActionBarContentChanged();
        }

        /// <summary>
        /// The handler is detached from the previous border first, so applying the template again
        /// leaves no handler on the old border. The transparent background makes the whole border
        /// hit-testable, because a null background does not receive mouse input.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (_partTitleBorder != null)
            {
                _partTitleBorder.MouseDown -= _partTitleBorder_MouseDown;
            }

            _partTitleBorder = GetTemplatePart<Border>("PART_TitleBorder");
            _partTitleBorder.Background = Brushes.Transparent;
            // GrabCursor is read once here, so a later change reaches the border only on the next
            // template application or the next drag.
            _partTitleBorder.Cursor = GrabCursor;
            _partTitleBorder.MouseDown += _partTitleBorder_MouseDown;
        }

        public object ActionBarContent
        {
            get => GetValue(ActionBarContentProperty);
            set => SetValue(ActionBarContentProperty, value);
        }

        public Visibility ActionBarVisibility
        {
            get => (Visibility)GetValue(ActionBarVisibilityProperty);
            set => SetValue(ActionBarVisibilityProperty, value);
        }

        public bool ShowIcon
        {
            get => (bool)GetValue(ShowIconProperty);
            set => SetValue(ShowIconProperty, value);
        }

        public bool ShowCloseButton
        {
            get => (bool)GetValue(ShowCloseButtonProperty);
            set => SetValue(ShowCloseButtonProperty, value);
        }

        public Cursor GrabCursor
        {
            get => (Cursor)GetValue(GrabCursorProperty);
            set => SetValue(GrabCursorProperty, value);
        }

        public Cursor GrabbingCursor
        {
            get => (Cursor)GetValue(GrabbingCursorProperty);
            set => SetValue(GrabbingCursorProperty, value);
        }

        public bool ActionBarTabStop
        {
            get => (bool)GetValue(ActionBarTabStopProperty);
            set => SetValue(ActionBarTabStopProperty, value);
        }

        public bool CloseButtonTabStop
        {
            get => (bool)GetValue(CloseButtonTabStopProperty);
            set => SetValue(CloseButtonTabStopProperty, value);
        }

        /// <summary>
        /// Computed from ResizeMode on every read; it is not a dependency property, so bindings get
        /// no change notification. Only CanResizeWithGrip gives Visible.
        /// </summary>
        public Visibility ResizeGripVisibility
        {
            get
            {
                if (ResizeMode != ResizeMode.CanResizeWithGrip)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public bool IsClosingCanceled
        {
            get => (bool)GetValue(IsClosingCanceledProperty);
            set => SetValue(IsClosingCanceledProperty, value);
        }

        public bool ShowMinimizeButton
        {
            get => (bool)GetValue(ShowMinimizeButtonProperty);
            set => SetValue(ShowMinimizeButtonProperty, value);
        }

        public bool ShowMaximizeButton
        {
            get => (bool)GetValue(ShowMaximizeButtonProperty);
            set => SetValue(ShowMaximizeButtonProperty, value);
        }

        public string WindowStartupFocusElementName
        {
            get => (string)GetValue(WindowStartupFocusElementNameProperty);
            set => SetValue(WindowStartupFocusElementNameProperty, value);
        }

        public string HelpUrl
        {
            get => (string)GetValue(HelpUrlProperty);
            set => SetValue(HelpUrlProperty, value);
        }

        /// <summary>
        /// Either Shift key counts, and other modifiers are not checked. The event is not marked
        /// handled, so the key still travels on to the focused element.
        /// </summary>
        private void UniformWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F12 && 
                (Keyboard.IsKeyDown(Key.LeftShift) || 
                 Keyboard.IsKeyDown(Key.RightShift)))
            {
                ThemeEditorDialog.Show(this);
            }
        }

        /// <summary>
        /// Stays null until the first OnApplyTemplate.
        /// </summary>
        private Border _partTitleBorder;
    }
}
