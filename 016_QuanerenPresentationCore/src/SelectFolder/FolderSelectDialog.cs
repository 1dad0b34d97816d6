using System;
using System.IO;
using System.Windows;
using System.Windows.Interop;

namespace Quaneren.Presentation.Core.SelectFolder
{
    /// <summary>
    /// Lets the user pick a folder. It opens in InitialDirectory with FolderName (a folder in it)
    /// preselected; after a confirmed ShowDialog, FolderName holds the full path picked.
    /// </summary>
    public class FolderSelectDialog
    {
        public FolderSelectDialog()
        {
        }

        public FolderSelectDialog(string title)
        {
            Title = title;
        }

        public string Title { get; set; }

        public string InitialDirectory { get; set; }

        public string FolderName { get; set; }

        /// <summary>
        /// Returns true when the user confirmed a folder.
        /// </summary>
        public bool ShowDialog(Window owner)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.Description = Title ?? string.Empty;
                dialog.ShowNewFolderButton = true;

                var selectedPath = InitialDirectory ?? string.Empty;
                if (!string.IsNullOrEmpty(FolderName))
                {
                    selectedPath = Path.Combine(selectedPath, FolderName);
                }

                dialog.SelectedPath = selectedPath;

                var result = owner == null
                    ? dialog.ShowDialog()
                    : dialog.ShowDialog(new OwnerWindow(new WindowInteropHelper(owner).Handle));

                if (result != System.Windows.Forms.DialogResult.OK)
                {
                    return false;
                }

                FolderName = dialog.SelectedPath;
                return true;
            }
        }

        private sealed class OwnerWindow : System.Windows.Forms.IWin32Window
        {
            public OwnerWindow(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; }
        }
    }
}
