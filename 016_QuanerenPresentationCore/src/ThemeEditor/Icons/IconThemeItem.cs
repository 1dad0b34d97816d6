/*
 * Represents one theme's image and lets the user pick a replacement file. A bound mouse-down
 * command passes only left-button double-clicks to a file dialog. When the user confirms a file,
 * the IconReplacing event is raised with its path. ImageSource itself is not changed here; it
 * changes only when something sets the property.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using Quaneren.Core;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.ThemeEditor.Icons
{
    [Obfuscation(Exclude = true)]
    public class IconThemeItem : ObservableObject
    {
        /// <summary>
        /// Neither argument is checked, so ThemeName and ImageSource can be null.
        /// </summary>
        public IconThemeItem(string themeName, ImageSource imageSource)
        {
            _themeName = themeName;
            _imageSource = imageSource;
        }

        public string ThemeName
        {
            get { return _themeName; }
        }

        public ImageSource ImageSource
        {
            get { return _imageSource; }
            set { Set(() => ImageSource, ref _imageSource, value); }
        }

        /// <summary>
        /// Event raised whenever the image is to be replaced.
        /// </summary>
        public event EventHandler<IconReplacingEventArgs> IconReplacing;

        /// <summary>
        /// With the null-conditional call the event arguments are not built when there is no
        /// subscriber, so their path validation runs only when someone is listening.
        /// </summary>
        private void OnImageReplacing(string fileName)
        {
            var handler = IconReplacing;
            handler?.Invoke(this, new IconReplacingEventArgs(fileName));
        }

        private void BrowseForReplacement()
        {
            // This is the Windows Forms dialog, not the WPF one; CheckFileExists makes the dialog
            // reject typed paths that do not exist before OK is returned.
            var dlg = new OpenFileDialog
            {
                Filter = "Image File|*.png;*.bmp;*.jpg;*.jpeg;*.tif",
                FilterIndex = 1,
                CheckFileExists = true,
            };

            // Cancelling or closing the dialog raises nothing.
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                OnImageReplacing(dlg.FileName);
            }
        }

        private void OnMouseDown(MouseButtonEventArgs e)
        {
            // For now only allow double-click on the left mouse button to do anything.
            if (e.ClickCount != 2 || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            BrowseForReplacement();
        }

        /// <summary>
        /// The command is built once and cached; its parameter is the mouse event that the binding
        /// passes in.
        /// </summary>
        public RelayCommand<MouseButtonEventArgs> OnMouseDownCommand
        {
            get { return _onMouseDownCommand ?? (_onMouseDownCommand = new RelayCommand<MouseButtonEventArgs>(OnMouseDown)); }
        }

        private readonly string _themeName;
        private ImageSource _imageSource;
        private RelayCommand<MouseButtonEventArgs> _onMouseDownCommand;
    }
}
