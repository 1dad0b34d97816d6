using System.Windows;
using System.Windows.Controls;
using Quaneren.Common.UI.Colors;
using Quaneren.Core;
using Forms = System.Windows.Forms;

namespace Quaneren.PatternSmith.Preferences.Options.Plugins
{
    public partial class HideShotView : UserControl
    {
        public HideShotView()
        {
            // Builds the view from its XAML.
            InitializeComponent();
        }

        /// <summary>
        /// Picks the colour of the button's ColorSettings in the system colour dialog; a cancelled
        /// dialog keeps the colour.
        /// </summary>
        private void SelectColor_Click(object sender, RoutedEventArgs e)
        {
            var settings = (ColorSettings)((FrameworkElement)sender).DataContext;
            using (var dialog = new Forms.ColorDialog { FullOpen = true, Color = HSLColor.ToSystemDrawingColor(settings.SelectedColor) })
            {
                if (dialog.ShowDialog() == Forms.DialogResult.OK)
                {
                    settings.SelectedColor = HSLColor.FromArgb(255, dialog.Color.R, dialog.Color.G, dialog.Color.B);
                }
            }
        }
    }
}
