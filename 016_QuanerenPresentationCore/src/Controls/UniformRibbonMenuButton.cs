/*
 * A Button with header, description, icon and progress values held as dependency properties,
 * styled under its own default style key. The button can also take keyboard focus when pressed:
 * setting FocusOnClick to true makes it focusable and hooks PreviewMouseDown to call Focus, and
 * setting it back to false unhooks that handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.Controls
{
    public class UniformRibbonMenuButton : Button
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(UniformRibbonMenuButton), new PropertyMetadata(null));
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(UniformRibbonMenuButton), new PropertyMetadata(null));
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(UniformRibbonMenuButton), new PropertyMetadata(null));
        public static readonly DependencyProperty IconContentProperty = DependencyProperty.Register("IconContent", typeof(object), typeof(UniformRibbonMenuButton), new PropertyMetadata(null));
        /// <summary>
        /// Icon size defaults to 32 by 32.
        /// </summary>
        public static readonly DependencyProperty IconWidthProperty = DependencyProperty.Register("IconWidth", typeof(Double), typeof(UniformRibbonMenuButton), new PropertyMetadata((Double)32));
        public static readonly DependencyProperty IconHeightProperty = DependencyProperty.Register("IconHeight", typeof(Double), typeof(UniformRibbonMenuButton), new PropertyMetadata((Double)32));
        public static readonly DependencyProperty LargeHeaderProperty = DependencyProperty.Register("LargeHeader", typeof(Boolean), typeof(UniformRibbonMenuButton), new PropertyMetadata(false));
        /// <summary>
        /// Progress is hidden by default.
        /// </summary>
        public static readonly DependencyProperty ProgressVisibilityProperty = DependencyProperty.Register("ProgressVisibility", typeof(Visibility), typeof(UniformRibbonMenuButton), new PropertyMetadata(Visibility.Hidden));
        public static readonly DependencyProperty ProgressBorderThicknessProperty = DependencyProperty.Register("ProgressBorderThickness", typeof(Thickness), typeof(UniformRibbonMenuButton), new PropertyMetadata(new Thickness(1)));
        public static readonly DependencyProperty IsProgressIndeterminateProperty = DependencyProperty.Register("IsProgressIndeterminate", typeof(Boolean), typeof(UniformRibbonMenuButton), new PropertyMetadata(false));
        /// <summary>
        /// ProgressMinimum and ProgressMaximum both default to 0, an empty range until one of them
        /// is set.
        /// </summary>
        public static readonly DependencyProperty ProgressMinimumProperty = DependencyProperty.Register("ProgressMinimum", typeof(Double), typeof(UniformRibbonMenuButton), new PropertyMetadata((Double)0));
        public static readonly DependencyProperty ProgressMaximumProperty = DependencyProperty.Register("ProgressMaximum", typeof(Double), typeof(UniformRibbonMenuButton), new PropertyMetadata((Double)0));
        public static readonly DependencyProperty ProgressValueProperty = DependencyProperty.Register("ProgressValue", typeof(Double), typeof(UniformRibbonMenuButton), new PropertyMetadata((Double)0));
        /// <summary>
        /// Defaults to false. WPF does not run a change callback for the default value, so no
        /// PreviewMouseDown handler exists until FocusOnClick is set to true.
        /// </summary>
        public static readonly DependencyProperty FocusOnClickProperty = DependencyProperty.Register("FocusOnClick", typeof(Boolean), typeof(UniformRibbonMenuButton), new PropertyMetadata(false, OnFocusOnClickPropertyChanged));

        /// <summary>
        /// Points the default style key at this type so that it looks up its own theme style
        /// instead of Button's.
        /// </summary>
        static UniformRibbonMenuButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformRibbonMenuButton), new FrameworkPropertyMetadata(typeof(UniformRibbonMenuButton)));
        }

        public String Header
        {
            get { return (String)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
        public String Description
        {
            get { return (String)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }
        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }
        public object IconContent
        {
            get { return GetValue(IconContentProperty); }
            set { SetValue(IconContentProperty, value); }
        }
        public Double IconWidth
        {
            get { return (Double)GetValue(IconWidthProperty); }
            set { SetValue(IconWidthProperty, value); }
        }
        public Double IconHeight
        {
            get { return (Double)GetValue(IconHeightProperty); }
            set { SetValue(IconHeightProperty, value); }
        }
        public Boolean LargeHeader
        {
            get { return (Boolean)GetValue(LargeHeaderProperty); }
            set { SetValue(LargeHeaderProperty, value); }
        }
        public Visibility ProgressVisibility
        {
            get { return (Visibility)GetValue(ProgressVisibilityProperty); }
            set { SetValue(ProgressVisibilityProperty, value); }
        }
        public Thickness ProgressBorderThickness
        {
            get { return (Thickness)GetValue(ProgressBorderThicknessProperty); }
            set { SetValue(ProgressBorderThicknessProperty, value); }
        }
        public Boolean IsProgressIndeterminate
        {
            get { return (Boolean)GetValue(IsProgressIndeterminateProperty); }
            set { SetValue(IsProgressIndeterminateProperty, value); }
        }
        public Double ProgressMinimum
        {
            get { return (Double)GetValue(ProgressMinimumProperty); }
            set { SetValue(ProgressMinimumProperty, value); }
        }
        public Double ProgressMaximum
        {
            get { return (Double)GetValue(ProgressMaximumProperty); }
            set { SetValue(ProgressMaximumProperty, value); }
        }
        public Double ProgressValue
        {
            get { return (Double)GetValue(ProgressValueProperty); }
            set { SetValue(ProgressValueProperty, value); }
        }

        /// <summary>
        /// PreviewMouseDown tunnels before the bubbling MouseDown, so focus moves at the start of
        /// the press.
        /// </summary>
        private void UniformRibbonMenuButton_PreviewMouseDown(Object sender, MouseButtonEventArgs e)
        {
            Focus();
        }

        /// <summary>
        /// WPF calls the property callback only when the value actually changes, so true is never
        /// applied twice in a row and the handler is attached at most once. Turning the property
        /// off removes the handler but leaves Focusable true; removing a handler that was never
        /// added does nothing.
        /// </summary>
        private void OnFocusOnClickPropertyChanged(Boolean newValue)
        {
            if(newValue)
            {
                Focusable = true;
                PreviewMouseDown += UniformRibbonMenuButton_PreviewMouseDown;
                return;
            }
            PreviewMouseDown -= UniformRibbonMenuButton_PreviewMouseDown;
        }

        /// <summary>
        /// d is always a UniformRibbonMenuButton or a subclass, because the property is registered
        /// on that type.
        /// </summary>
        private static void OnFocusOnClickPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((UniformRibbonMenuButton)(Object)d).OnFocusOnClickPropertyChanged((Boolean)e.NewValue);
        }

        /// <summary>
        /// Changes at run time take effect immediately through the change callback.
        /// </summary>
        public Boolean FocusOnClick
        {
            get { return (Boolean)GetValue(FocusOnClickProperty); }
            set { SetValue(FocusOnClickProperty, value); }
        }
    }
}
