// Stand-in for the Actipro ScreenTip, which no registry serves: a tooltip showing a bold Header,
// the image beside the Description, and the Footer below a line. HelpUri carries the address of the
// help page for whoever shows help for the control.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls
{
    public class ScreenTip : ToolTip
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(ScreenTip), new PropertyMetadata(null, OnPartChanged));

        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register(nameof(Description), typeof(object), typeof(ScreenTip), new PropertyMetadata(null, OnPartChanged));

        public static readonly DependencyProperty FooterProperty =
            DependencyProperty.Register(nameof(Footer), typeof(object), typeof(ScreenTip), new PropertyMetadata(null, OnPartChanged));

        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register(nameof(ImageSource), typeof(ImageSource), typeof(ScreenTip), new PropertyMetadata(null, OnPartChanged));

        public static readonly DependencyProperty HelpUriProperty =
            DependencyProperty.Register(nameof(HelpUri), typeof(Uri), typeof(ScreenTip), new PropertyMetadata(null));

        private readonly ContentPresenter _header = new ContentPresenter { Margin = new Thickness(0, 0, 0, 4) };
        private readonly Image _image = new Image { Margin = new Thickness(0, 0, 6, 0), MaxWidth = 64, MaxHeight = 64, VerticalAlignment = VerticalAlignment.Top };
        private readonly TextBlock _description = new TextBlock { TextWrapping = TextWrapping.Wrap };
        private readonly Separator _line = new Separator();
        private readonly TextBlock _footer = new TextBlock { TextWrapping = TextWrapping.Wrap };

        public ScreenTip()
        {
            TextBlock.SetFontWeight(_header, FontWeights.Bold);

            var body = new DockPanel();
            DockPanel.SetDock(_image, Dock.Left);
            body.Children.Add(_image);
            body.Children.Add(_description);

            var panel = new System.Windows.Controls.StackPanel { MaxWidth = 320 };
            panel.Children.Add(_header);
            panel.Children.Add(body);
            panel.Children.Add(_line);
            panel.Children.Add(_footer);
            Content = panel;

            UpdateParts();
        }

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public object Description
        {
            get => GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }

        public object Footer
        {
            get => GetValue(FooterProperty);
            set => SetValue(FooterProperty, value);
        }

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public Uri HelpUri
        {
            get => (Uri)GetValue(HelpUriProperty);
            set => SetValue(HelpUriProperty, value);
        }

        private static void OnPartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ScreenTip)d).UpdateParts();
        }

        private static Visibility VisibleIf(bool condition) => condition ? Visibility.Visible : Visibility.Collapsed;

        private void UpdateParts()
        {
            _header.Content = Header;
            _header.Visibility = VisibleIf(Header != null);

            _image.Source = ImageSource;
            _image.Visibility = VisibleIf(ImageSource != null);

            _description.Text = Description?.ToString();
            _description.Visibility = VisibleIf(Description != null);

            _footer.Text = Footer?.ToString();
            _footer.Visibility = VisibleIf(Footer != null);
            _line.Visibility = _footer.Visibility;
        }
    }
}
