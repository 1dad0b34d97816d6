using System.Windows;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.ProjectEditing;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.PatternSmith.Printing
{
    /// <summary>
    /// The print window of a project: print options on the left, the document preview
    /// (PrintWindowContext.Document) on the right; Apply rebuilds the preview, Save writes it as
    /// XPS, Print sends it to a printer.
    /// </summary>
    public partial class PrintDialog : UniformWindow
    {
        public PrintDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the print window for the document and releases its images when it closes. When
        /// the print window can't be set up (no usable printer setup, for example) an error is
        /// shown instead.
        /// </summary>
        public static void ShowDialog(ProjectDocument document, MaterialLibraryServerApi materialLibraryServerApi)
        {
            var owner = ApplicationContainer.MainWindow;
            var context = PrintWindowContext.Get(document, materialLibraryServerApi);
            if (context == null)
            {
                UniformMessageBox.ShowError(owner, string.Format(Properties.Resources.PrintErrorMessage, string.Empty));
                return;
            }

            var dialog = new PrintDialog { DataContext = context };
            if (owner != null && owner.IsLoaded)
            {
                dialog.Owner = owner;
            }
            else
            {
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            try
            {
                dialog.ShowDialog();
            }
            finally
            {
                context.Cleanup();
            }
        }
    }
}
