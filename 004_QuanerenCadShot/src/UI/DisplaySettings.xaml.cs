/*
 * Dialog that loads the edge colour, thickness and thinning tolerance from the application
 * settings, lets the user edit them and on OK checks and saves them. Colours are offered by the
 * names of the WPF Colors properties, so the combo box holds strings that are turned back into a
 * Color when saving.
 */
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;

using Quaneren.CadShot.Properties;

namespace Quaneren.CadShot.UI
{
    /// <summary>How found edges are drawn (colour, thickness) and how finely they are kept (thinning tolerance).</summary>
    public partial class DisplaySettings : Window
    {
        public DisplaySettings()
        {
            InitializeComponent();
            Settings settings = Settings.Default;
            foreach (PropertyInfo p in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static))
                edgeColor.Items.Add(p.Name);
            // Looks for a named colour equal to the stored one, e.g. a stored #FFFF0000 matches
            // Red.
            string current = typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => (Color)p.GetValue(null, null) == settings.EdgeColor).Select(p => p.Name).FirstOrDefault();
            // A stored colour with no name is shown as its hex text, added as an extra item so the
            // combo box can still select it.
            if (current == null)
            {
                current = settings.EdgeColor.ToString();
                edgeColor.Items.Add(current);
            }
            edgeColor.SelectedItem = current;
            edgeThickness.Text = settings.EdgeThickness.ToString(CultureInfo.CurrentCulture);
            edgeThinning.Text = settings.EdgeThinningTolerance.ToString(CultureInfo.CurrentCulture);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            double thickness, thinning;
            // Thickness must be above 0, while a tolerance of 0 is allowed; both are read in the
            // user's culture, the same one used to fill the boxes.
            if (!double.TryParse(edgeThickness.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out thickness) || thickness <= 0
                || !double.TryParse(edgeThinning.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out thinning) || thinning < 0)
            {
                MessageBox.Show("The thickness is a number above 0 and the tolerance a number not below 0.", "Display Settings", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            Settings settings = Settings.Default;
            // ColorConverter parses a colour name or the hex text added above back into a Color.
            settings.EdgeColor = (Color)ColorConverter.ConvertFromString((string)edgeColor.SelectedItem);
            settings.EdgeThickness = thickness;
            settings.EdgeThinningTolerance = thinning;
            settings.Save();
            DialogResult = true;
        }
    }
}
