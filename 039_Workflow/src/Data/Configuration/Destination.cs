/*
 * Describes one output destination: display name, target folder, background colour, image file
 * name and selected plotter id. Each has a versioned XML descriptor tied to its field by nameof.
 * Values are fixed when the object is constructed. The parameterless constructor keeps the
 * defaults: the resource name, an empty path, HSL (0.333, .5, .5), no image and Guid.Empty.
 * BackgroundBrush is rebuilt on every read from the current disk state. LoadImage resolves images
 * from the same workflow image folder and falls back to BindImageExtension.
 */
using System;
using System.Reflection;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.MarkupExtensions;
using Workflow.Composition;
using Workflow.Preferences;

namespace Workflow.Data.Configuration
{
    /// <summary>
    /// Defines a Destination/Target that contains a friendly name and path.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class Destination
    {
        /// <summary>
        /// LoadImage passes this size to BindImageExtension when an image file is not found in the
        /// workflow image folder.
        /// </summary>
        public const int PresetImageWidth = 200;
        public const int PresetImageHeight = 160;

        /// <summary>
        /// The default name is read from the resources once, when the type is initialised.
        /// </summary>
        public static readonly string NameDefault = Properties.Resources.DefaultDestinationName;
        public static readonly AtomicElement<string> NameElement = new AtomicElement<string>(nameof(_name), () => NameDefault,
            new AtomicVersion<string>(1, DestinationXmlConstants.V0001.Name,
                    AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));
        public static readonly AtomicElement<string> PathElement = new AtomicElement<string>(nameof(_path), string.Empty,
            new AtomicVersion<string>(1, DestinationXmlConstants.V0001.Path,
                    AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));
        public static readonly HSLColor DefaultColor = new HSLColor(0.333, .5, .5);
        public static readonly AtomicElement<HSLColor> BackgroundElement = new AtomicElement<HSLColor>(nameof(_backgroundColor), () => DefaultColor,
            new AtomicVersion<HSLColor>(1, DestinationXmlConstants.V0001.BackgroundColor,
                    HSLColorXmlReader.BuildObject, HSLColorXmlBuilder.BuildElement));
        public static readonly AtomicElement<string> ImageElement = new AtomicElement<string>(nameof(_imagePath), string.Empty,
            new AtomicVersion<string>(1, DestinationXmlConstants.V0001.ImagePath,
                    AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));

        private readonly string _name = NameDefault;
        private readonly string _path = string.Empty;
        private readonly HSLColor _backgroundColor = DefaultColor;
        private readonly string _imagePath = string.Empty;

        public static readonly Guid SelectedPlotterIdDefault = Guid.Empty;
        public static readonly AtomicElement<Guid> SelectedPlotterIdElement = new AtomicElement<Guid>(nameof(_selectedPlotterId), SelectedPlotterIdDefault,
            new AtomicVersion<Guid>(1, AppSettingsXmlConstants.V0001.SelectedPlotterId,
                    AtomicReader.ReadAsGuid, AtomicBuilder.BuildAsIs));
        private Guid _selectedPlotterId = SelectedPlotterIdDefault;

        public Destination()
        {
            // For persistence
        }

        public Destination(string name, string path, HSLColor backgroundColor, string imagePath, Guid selectedPlotter)
        {
            _backgroundColor = backgroundColor;
            _name = name;
            _imagePath = imagePath;
            _path = path;
            _selectedPlotterId = selectedPlotter;
        }

        public string Name
        {
            get { return _name; }
        }

        public string Path
        {
            get { return _path; }
        }

        /// <summary>
        /// Directory.Exists returns false for the empty default path, so a default destination
        /// never counts as valid.
        /// </summary>
        public bool PathIsValid
        {
            get { return System.IO.Directory.Exists(Path); }
        }

        public HSLColor BackgroundColor
        {
            get { return _backgroundColor; }
        }

        public string ImagePath
        {
            get { return _imagePath; }
        }

        public Brush BackgroundBrush
        {
            get { return GetBackgroundBrush(); }
        }

        public static ImageSource LoadImage(string imageFileName)
        {
            // If imageFileName is rooted, Path.Combine returns it unchanged and the workflow image
            // folder is ignored.
            string imagePath = System.IO.Path.Combine(ApplicationContainer.WorkflowImagePath, imageFileName);
            if (!System.IO.File.Exists(imagePath))
            {
                // A name with no matching file is handed to BindImageExtension.Get at 200 by 160,
                // and the result is cast to ImageSource.
                return (ImageSource) BindImageExtension.Get(imageFileName, PresetImageWidth, PresetImageHeight, null);
            }

            return new System.Windows.Media.Imaging.BitmapImage(new Uri(imagePath, UriKind.RelativeOrAbsolute));
        }

        public Guid SelectedPlotterId
        {
            get { return _selectedPlotterId; }
        }

        /// <summary>
        /// The checks run in a fixed order: a missing target folder gives a transparent brush, even
        /// when an image or colour is set. Otherwise an existing image file is used, and failing
        /// that the solid colour.
        /// </summary>
        private Brush GetBackgroundBrush()
        {
            if (!PathIsValid)
            {
                return Brushes.Transparent;
            }

            // With the default empty image name, Combine yields the folder path itself.
            // File.Exists is false for a folder, so the solid colour is used.
            string imagePath = System.IO.Path.Combine(ApplicationContainer.WorkflowImagePath, _imagePath);
            if (System.IO.File.Exists(imagePath))
            {
                ImageBrush imageBrush = new ImageBrush();
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage();
                // UriSource must be set between BeginInit and EndInit, because EndInit is what
                // starts loading the bitmap.
                bitmap.BeginInit();
                bitmap.UriSource = new Uri(imagePath, UriKind.RelativeOrAbsolute);
                bitmap.EndInit();
                imageBrush.ImageSource = bitmap;
                return imageBrush;
            }

            // The cast uses HSLColor's explicit conversion to a WPF Color.
            return new SolidColorBrush((Color)_backgroundColor);
        }
    }
}
