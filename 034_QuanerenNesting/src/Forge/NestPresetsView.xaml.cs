/*
 * Code-behind for a WPF user control for nest presets; it runs the generated InitializeComponent
 * and exposes a bindable ListHeight.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Nesting.Forge
{
    public partial class NestPresetsView : UserControl
    {
        /// <summary>
        /// Defaults to double.PositiveInfinity until it is set or bound.
        /// </summary>
        public static readonly DependencyProperty ListHeightProperty = DependencyProperty.Register(
          "ListHeight", typeof(double), typeof(NestPresetsView), new PropertyMetadata(double.PositiveInfinity));

        public NestPresetsView() {
            InitializeComponent();
        }

        public double ListHeight {
            get => (double)GetValue(ListHeightProperty);
            set => SetValue(ListHeightProperty, value);
        }
    }
}
