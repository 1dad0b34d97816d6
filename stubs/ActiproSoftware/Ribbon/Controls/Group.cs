// Stand-in for the Actipro ribbon Group, which no registry serves: a row of controls with the
// group's Label below it and a separator line at its right.
using System.Windows;
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls
{
    /// <summary>
    /// This stub always shows its controls in one row and never collapses, unlike Actipro's group,
    /// which shrinks to a single button when the ribbon lacks width.
    /// </summary>
    public class Group : ItemsControl
    {
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register(nameof(Label), typeof(string), typeof(Group), new PropertyMetadata(null));

        static Group()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Group), new FrameworkPropertyMetadata(typeof(Group)));
            FocusableProperty.OverrideMetadata(typeof(Group), new FrameworkPropertyMetadata(false));

            var row = new FrameworkElementFactory(typeof(System.Windows.Controls.StackPanel));
            row.SetValue(System.Windows.Controls.StackPanel.OrientationProperty, Orientation.Horizontal);
            ItemsPanelProperty.OverrideMetadata(typeof(Group), new FrameworkPropertyMetadata(new ItemsPanelTemplate(row)));

            TemplateProperty.OverrideMetadata(typeof(Group), new FrameworkPropertyMetadata(Templates.Parse(
                @"<ControlTemplate TargetType='{x:Type rc:Group}'>
                    <Border BorderThickness='0,0,1,0' Padding='3,2'
                            BorderBrush='{DynamicResource {x:Static SystemColors.ActiveBorderBrushKey}}'>
                      <DockPanel>
                        <TextBlock DockPanel.Dock='Bottom' HorizontalAlignment='Center' Opacity='0.8' Text='{TemplateBinding Label}' />
                        <ItemsPresenter />
                      </DockPanel>
                    </Border>
                  </ControlTemplate>")));
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }
    }
}
