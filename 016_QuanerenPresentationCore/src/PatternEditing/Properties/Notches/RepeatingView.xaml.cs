/*
 * Code-behind that only loads XAML; AllPropertiesView hosts it in a popup and wires its AddButton
 * and CloseButton.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Notches
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public partial class RepeatingView : UserControl
    {
        public RepeatingView()
        {
            InitializeComponent();
        }
    }
}
