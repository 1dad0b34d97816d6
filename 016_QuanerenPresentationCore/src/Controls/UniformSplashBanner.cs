/*
 * Holds the look and content of a splash banner, with its size, corners, brushes, cursor, icon and
 * two text lines, as dependency properties for the template to bind. Its own behaviour is a
 * left-click on the template's banner grid, which runs ActivateCommand when one is set and
 * CanExecute allows it. OnApplyTemplate moves the MouseUp handler from the old grid to the new one
 * whenever the template is applied again, and the grid part is optional: without it there is
 * simply no click handling.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.Controls
{
    /// <summary>
    /// The grid named here is the only element that gets the click handler; other parts of the
    /// template do not react to clicks.
    /// </summary>
    [TemplatePart(Name = "PART_BannerGrid", Type = typeof(Grid))]
    public class UniformSplashBanner : Control
    {
        #region Fields

        /// <summary>
        /// Kept so OnApplyTemplate can detach the handler from the old grid before a new template
        /// replaces it.
        /// </summary>
        private Grid _partBannerGrid;

        #endregion

        #region Constructors

        /// <summary>
        /// Points the default style key at this type so its own theme style is used.
        /// </summary>
        static UniformSplashBanner()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformSplashBanner), new FrameworkPropertyMetadata(typeof(UniformSplashBanner)));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Defaults to 0.0, as BannerHeight does; no code here coerces or checks the value.
        /// </summary>
        public double BannerWidth
        {
            get => (double) GetValue(BannerWidthProperty);
            set => SetValue(BannerWidthProperty, value);
        }

        public static readonly DependencyProperty BannerWidthProperty = DependencyProperty.Register(
            "BannerWidth", typeof(double), typeof(UniformSplashBanner),
            new PropertyMetadata(default(double))
        );

        public double BannerHeight
        {
            get => (double) GetValue(BannerHeightProperty);
            set => SetValue(BannerHeightProperty, value);
        }

        public static readonly DependencyProperty BannerHeightProperty = DependencyProperty.Register(
            "BannerHeight",
            typeof(double),
            typeof(UniformSplashBanner),
            new PropertyMetadata(default(double))
        );

        /// <summary>
        /// default(CornerRadius) has every corner at 0.
        /// </summary>
        public CornerRadius BannerCornerRadius
        {
            get => (CornerRadius) GetValue(BannerCornerRadiusProperty);
            set => SetValue(BannerCornerRadiusProperty, value);
        }

        public static readonly DependencyProperty BannerCornerRadiusProperty = DependencyProperty.Register(
            "BannerCornerRadius",
            typeof(CornerRadius),
            typeof(UniformSplashBanner),
            new PropertyMetadata(default(CornerRadius))
        );

        /// <summary>
        /// Both brushes default to null.
        /// </summary>
        public Brush BannerBackground
        {
            get => (Brush) GetValue(BannerBackgroundProperty);
            set => SetValue(BannerBackgroundProperty, value);
        }

        public static readonly DependencyProperty BannerBackgroundProperty = DependencyProperty.Register(
            "BannerBackground", typeof(Brush), typeof(UniformSplashBanner),
            new PropertyMetadata(default(Brush))
        );

        public Brush BannerBorderBrush
        {
            get => (Brush) GetValue(BannerBorderBrushProperty);
            set => SetValue(BannerBorderBrushProperty, value);
        }

        public static readonly DependencyProperty BannerBorderBrushProperty = DependencyProperty.Register(
            "BannerBorderBrush", typeof(Brush), typeof(UniformSplashBanner),
            new PropertyMetadata(default(Brush))
        );

        /// <summary>
        /// default(Thickness) is zero on all four sides.
        /// </summary>
        public Thickness BannerBorderThickness
        {
            get => (Thickness) GetValue(BannerBorderThicknessProperty);
            set => SetValue(BannerBorderThicknessProperty, value);
        }

        public static readonly DependencyProperty BannerBorderThicknessProperty = DependencyProperty.Register(
            "BannerBorderThickness",
            typeof(Thickness),
            typeof(UniformSplashBanner),
            new PropertyMetadata(default(Thickness))
        );

        /// <summary>
        /// Typed as object rather than Cursor, so any value can be bound; this class never reads
        /// it.
        /// </summary>
        public object BannerCursor
        {
            get => GetValue(BannerCursorProperty);
            set => SetValue(BannerCursorProperty, value);
        }

        public static readonly DependencyProperty BannerCursorProperty = DependencyProperty.Register("BannerCursor",
            typeof(object), typeof(UniformSplashBanner), new PropertyMetadata(default(object)));

        /// <summary>
        /// Defaults to false; this class does not read it.
        /// </summary>
        public bool IsMaximizedToWindow
        {
            get => (bool) GetValue(IsMaximizedToWindowProperty);
            set => SetValue(IsMaximizedToWindowProperty, value);
        }

        public static readonly DependencyProperty IsMaximizedToWindowProperty = DependencyProperty.Register(
            "IsMaximizedToWindow", typeof(bool), typeof(UniformSplashBanner), new PropertyMetadata(default(bool)));

        public ImageSource Icon
        {
            get => (ImageSource) GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon",
            typeof(ImageSource), typeof(UniformSplashBanner), new PropertyMetadata(default(ImageSource)));

        /// <summary>
        /// Defaults to 48, as IconHeight does, which matches the starting values in
        /// UniformSplashBannerController.
        /// </summary>
        public double IconWidth
        {
            get => (double) GetValue(IconWidthProperty);
            set => SetValue(IconWidthProperty, value);
        }

        public static readonly DependencyProperty IconWidthProperty = DependencyProperty.Register(
            "IconWidth", typeof(double), typeof(UniformSplashBanner), new PropertyMetadata(48.0));

        public double IconHeight
        {
            get => (double)GetValue(IconHeightProperty);
            set => SetValue(IconHeightProperty, value);
        }

        public static readonly DependencyProperty IconHeightProperty = DependencyProperty.Register(
            "IconHeight", typeof(double), typeof(UniformSplashBanner), new PropertyMetadata(48.0));

        /// <summary>
        /// Text1 and Text2 default to null.
        /// </summary>
        public string Text1
        {
            get => (string) GetValue(Text1Property);
            set => SetValue(Text1Property, value);
        }

        public static readonly DependencyProperty Text1Property = DependencyProperty.Register("Text1",
            typeof(string), typeof(UniformSplashBanner), new PropertyMetadata(default(string)));

        public string Text2
        {
            get => (string) GetValue(Text2Property);
            set => SetValue(Text2Property, value);
        }

        public static readonly DependencyProperty Text2Property = DependencyProperty.Register("Text2",
            typeof(string), typeof(UniformSplashBanner), new PropertyMetadata(default(string)));

        /// <summary>
        /// Run by a left-click on the banner grid with null as the parameter; null means clicks do
        /// nothing.
        /// </summary>
        public ICommand ActivateCommand
        {
            get => (ICommand) GetValue(ActivateCommandProperty);
            set => SetValue(ActivateCommandProperty, value);
        }

        public static readonly DependencyProperty ActivateCommandProperty = DependencyProperty.Register(
            "ActivateCommand", typeof(ICommand), typeof(UniformSplashBanner),
            new PropertyMetadata(default(ICommand)));

        #endregion

        #region Methods

        /// <summary>
        /// Checks run in order: a button other than left, a null command or CanExecute(null)
        /// returning false each end the handler before Execute(null).
        /// </summary>
        private void _partBannerGrid_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left) { return; }
            if (ActivateCommand == null) { return; }
            if (!ActivateCommand.CanExecute(null)) { return; }
            ActivateCommand.Execute(null);
        }

        public override void OnApplyTemplate()
        {
            // Without this detach, a grid from an earlier template would keep calling the handler
            // and keep the control reachable through its event.
            if (_partBannerGrid != null)
            {
                _partBannerGrid.MouseUp -= _partBannerGrid_OnMouseUp;
            }

            base.OnApplyTemplate();

            // The as-cast gives null when the part is missing or is not a Grid, and the check
            // below then skips the subscription.
            _partBannerGrid = GetTemplateChild("PART_BannerGrid") as Grid;

            if (_partBannerGrid != null)
            {
                _partBannerGrid.MouseUp += _partBannerGrid_OnMouseUp;
            }
        }

        #endregion
    }
}
