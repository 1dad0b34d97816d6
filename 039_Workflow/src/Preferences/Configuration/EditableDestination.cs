/*
 * Mutable, bindable copy of one Destination in the preferences list, converted back with
 * GetImmutable and copied with Clone. Remove and edit commands confirm with the user or check the
 * click count, then hand the work to the parent, which changes the list and saves. The
 * destination's image is kept as a file name inside the workflow image folder. Choosing an
 * existing file copies it there under a name built from the destination name, renaming copies it
 * again, and DestinationDelete deletes it. The loaded ImageSource is cached until ImagePath is set
 * again.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Presentation.Core;
using GalaSoft.MvvmLight.CommandWpf;
using Image = System.Windows.Controls.Image;
using Workflow.Composition;
using Workflow.Data.Configuration;
using System.Reflection;
using System.IO;
using Workflow.Properties;
using Workflow.Utilities;
using Workflow.Preferences.Configuration.Interfaces;

namespace Workflow.Preferences.Configuration
{
    using Resources = global::Workflow.Properties.Resources;

    [Obfuscation(Exclude = true)]
    public class EditableDestination : ObservableObject
    {
        private string _name;
        private string _path;
        private Color _backgroundColor;
        private string _imagePath;
        private ImageSource _imageSource;
        private RelayCommand _removeCommand;
        private RelayCommand<MouseButtonEventArgs> _editDestinationCommand;
        private RelayCommand _materialTreeDropCommand;

        /// <summary>
        /// Fields are assigned directly, bypassing the setters, so building a copy never copies
        /// image files or raises notifications. The stored colour is cast to a WPF Color here and
        /// cast back to HSLColor in GetImmutable.
        /// </summary>
        public EditableDestination(Destination destination, IDestinationParent parent)
        {
            Parent = parent;
            _name = destination.Name;
            _imagePath = destination.ImagePath;
            _path = destination.Path;
            _backgroundColor = (Color)destination.BackgroundColor;
            SelectedPlotterId = destination.SelectedPlotterId;
        }

        public IDestinationParent Parent { get; }

        public string Name
        {
            get { return _name; }
            set
            {
                // ChangeImageName is passed the new name and runs before _name changes, so the
                // image is copied under the new name first.
                if (value != _name)
                {
                    ChangeImageName(value);
                    _name = value;
                    RaisePropertyChanged(() => Name);
                }
            }
        }

        public string Path
        {
            get { return _path; }
            set { Set(() => Path, ref _path, value); }
        }

        public Guid SelectedPlotterId { get; set; }

        public Color BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                Set(() => BackgroundColor, ref _backgroundColor, value);
                RaisePropertyChanged(() => BackgroundBrush);
            }
        }

        /// <summary>
        /// A new brush is built on each read; the BackgroundColor setter re-raises this property so
        /// bindings pick up the new colour.
        /// </summary>
        public Brush BackgroundBrush => new SolidColorBrush(_backgroundColor);

        public string ImagePath
        {
            get { return _imagePath; }
            // Order matters here: the new value is stored and the cached image cleared.
            // ProcessImageFile may then replace _imagePath with the copied file's name, and only
            // after that are ImageSource and HasImage raised, so the reload uses the final name.
            set
            {
                Set(() => ImagePath, ref _imagePath, value);
                Set(() => ImageSource, ref _imageSource, null);
                ProcessImageFile(_imagePath);
                RaisePropertyChanged(() => ImageSource);
                RaisePropertyChanged(() => HasImage);
            }
        }

        public bool HasImage => ImageSource != null;

        /// <summary>
        /// The image loads on first read and stays cached until the ImagePath setter clears
        /// _imageSource.
        /// </summary>
        public ImageSource ImageSource => _imageSource ?? (_imageSource = Destination.LoadImage(_imagePath));

        /// <summary>
        /// The copy is made by round-tripping through Destination, so it shares only Parent with
        /// this item and can be edited or discarded on its own.
        /// </summary>
        public EditableDestination Clone()
        {
            return new EditableDestination(GetImmutable(), Parent);
        }

        public Destination GetImmutable()
        {
            return new Destination(_name, _path, (HSLColor)_backgroundColor, _imagePath, SelectedPlotterId);
        }

        /// <summary>
        /// Nothing happens when there is no image. ImagePath is cleared through its setter first,
        /// so bindings drop the image. The file is then deleted only if it exists and
        /// Utilities.Utilities.CanReadFile returns true.
        /// </summary>
        public void DestinationDelete()
        {
            if (string.IsNullOrWhiteSpace(_imagePath)) { return; }
            var priorImage = _imagePath;
            ImagePath = "";
            var priorImagePath = System.IO.Path.Combine(ApplicationContainer.WorkflowImagePath, priorImage);
            if (File.Exists(priorImagePath) && Utilities.Utilities.CanReadFile(priorImagePath))
            {
                File.Delete(priorImagePath);
            }
        }

        public RelayCommand RemoveCommand => _removeCommand ?? (_removeCommand = new RelayCommand(Remove));

        private void Remove()
        {
            if (UniformMessageBox.ShowConfirmation(ApplicationContainer.MainWindow, Resources.RemoveDestinationConfirmation) != MessageBoxResult.Yes)
            {
                return;
            }
            Parent.RemoveDestination(this);
        }

        public RelayCommand<MouseButtonEventArgs> EditDestinationCommand => _editDestinationCommand ?? (_editDestinationCommand = new RelayCommand<MouseButtonEventArgs>(EditDestination));

        /// <summary>
        /// Mouse clicks open the editor only on a double click; a call with no event arguments
        /// opens it at once.
        /// </summary>
        private void EditDestination(MouseButtonEventArgs e)
        {
            if (e != null && e.ClickCount < 2)
            {
                return;
            }
            Parent.EditDestination(this);
        }

        /// <summary>
        /// Runs only when the path names an existing file, and needs a destination name, since the
        /// copy is named from it and keeps the file's extension. The copy overwrites any file with
        /// that name. Afterwards _imagePath holds just the new file name, relative to the image
        /// folder.
        /// </summary>
        private void ProcessImageFile(string path)
        {
            if (!System.IO.File.Exists(path)) { return; }
            if (string.IsNullOrWhiteSpace(_name))
            {
                UniformMessageBox.ShowError(ApplicationContainer.MainWindow, Resources.DestinationNeedsNameBeforeImage);
                return;
            }
            var fileInfo = new FileInfo(path);
            var newName = Utilities.Utilities.GetUniqueFileName(ApplicationContainer.WorkflowImagePath, _name, fileInfo.Extension, true);
            var destinationPath = System.IO.Path.Combine(ApplicationContainer.WorkflowImagePath, newName);
            fileInfo.CopyTo(destinationPath, true);
            if (System.IO.File.Exists(destinationPath))
            {
                _imagePath = newName;
            }
        }

        /// <summary>
        /// Only an image file that exists in the image folder is copied under a unique name built
        /// from the new name. Resetting ImagePath to empty and then to that name clears the cached
        /// image and refreshes ImageSource and HasImage.
        /// </summary>
        private void ChangeImageName(string newName)
        {
            if (string.IsNullOrEmpty(_imagePath)) { return; }
            var fileName = System.IO.Path.Combine(ApplicationContainer.WorkflowImagePath, _imagePath);
            if (File.Exists(fileName))
            {
                var fileInfo = new FileInfo(fileName);
                var uniqueName = Utilities.Utilities.GetUniqueFileName(ApplicationContainer.WorkflowImagePath, newName, fileInfo.Extension, true);
                var destinationPath = System.IO.Path.Combine(ApplicationContainer.WorkflowImagePath, uniqueName);
                fileInfo.CopyTo(destinationPath, true);
                ImagePath = "";
                ImagePath = uniqueName;
            }
        }

        public RelayCommand MaterialTreeDropCommand => _materialTreeDropCommand ?? (_materialTreeDropCommand = new RelayCommand(MaterialTreeDrop));

        private void MaterialTreeDrop()
        {
        }
    }
}
