// Stand-in for the Actipro RibbonWindow, which no registry serves: a window that hosts a ribbon.
// It keeps the system title bar; IsTitleBarVisible hides it (full screen) by dropping the window
// style. Its template carries the title text parts the adapters centre (PART_TitleBarText and
// PART_TitleBarTextShadow); with the system title bar showing the title, they stay collapsed.
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ActiproSoftware.Windows.Themes;

namespace ActiproSoftware.Windows.Controls.Ribbon
{
    public class RibbonWindow : Window
    {
        public static readonly DependencyProperty IsTitleBarVisibleProperty =
            DependencyProperty.Register(nameof(IsTitleBarVisible), typeof(bool), typeof(RibbonWindow),
                                        new PropertyMetadata(true, OnIsTitleBarVisibleChanged));

        private WindowStyle _styleWithTitleBar = WindowStyle.SingleBorderWindow;

        static RibbonWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RibbonWindow), new FrameworkPropertyMetadata(typeof(RibbonWindow)));
            BackgroundProperty.OverrideMetadata(typeof(RibbonWindow), new FrameworkPropertyMetadata(SystemColors.WindowBrush));
            TemplateProperty.OverrideMetadata(typeof(RibbonWindow), new FrameworkPropertyMetadata(Templates.Parse(
                @"<ControlTemplate TargetType='{x:Type r:RibbonWindow}'>
                    <Border Background='{TemplateBinding Background}' BorderBrush='{TemplateBinding BorderBrush}'
                            BorderThickness='{TemplateBinding BorderThickness}'>
                      <Grid>
                        <p:RibbonWindowTitleBarText x:Name='PART_TitleBarTextShadow' Content='{TemplateBinding Title}' Visibility='Collapsed' />
                        <p:RibbonWindowTitleBarText x:Name='PART_TitleBarText' Content='{TemplateBinding Title}' Visibility='Collapsed' />
                        <AdornerDecorator>
                          <ContentPresenter Content='{TemplateBinding Content}' ContentTemplate='{TemplateBinding ContentTemplate}' />
                        </AdornerDecorator>
                      </Grid>
                    </Border>
                  </ControlTemplate>")));
        }

        public RibbonWindow()
        {
            WindowChrome.SetChrome(this, new WindowChrome());
        }

        public bool IsTitleBarVisible
        {
            get => (bool)GetValue(IsTitleBarVisibleProperty);
            set => SetValue(IsTitleBarVisibleProperty, value);
        }

        /// <summary>
        /// Whether a Ribbon is among the window's content.
        /// </summary>
        public bool HasRibbon => ContainsRibbon(this);

        private static bool ContainsRibbon(DependencyObject element)
        {
            if (element is Ribbon)
            {
                return true;
            }

            if (LogicalTreeHelper.GetChildren(element).OfType<DependencyObject>().Any(ContainsRibbon))
            {
                return true;
            }

            if (element is Visual)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
                {
                    if (ContainsRibbon(VisualTreeHelper.GetChild(element, i)))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private static void OnIsTitleBarVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = (RibbonWindow)d;
            if ((bool)e.NewValue)
            {
                window.WindowStyle = window._styleWithTitleBar;
            }
            else
            {
                window._styleWithTitleBar = window.WindowStyle == WindowStyle.None ? WindowStyle.SingleBorderWindow : window.WindowStyle;
                window.WindowStyle = WindowStyle.None;
            }
        }
    }
}
