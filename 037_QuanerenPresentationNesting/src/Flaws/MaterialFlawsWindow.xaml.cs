using System.Windows;

namespace Quaneren.Presentation.Nesting.Flaws
{
    /// <summary>
    /// The flaw editor MaterialFlawsDialog shows; OK applies the edited flaws as one undoable
    /// replacement and closes with true, Cancel closes with false and changes nothing.
    /// </summary>
    public partial class MaterialFlawsWindow
    {
        public MaterialFlawsWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            ((MaterialFlaws)DataContext).ApplyCommand.Execute(null);
            DialogResult = true;
        }
    }
}
