/*
 * Edits one EditableDestination in a modal window. The plotters are loaded once per dialog, and
 * the selected plotter is mapped to and from the plotter id the destination stores. IsValid is
 * raised again on every property change of the destination. ShowAdd wraps a new destination with
 * its parent, while ShowEdit edits the object it is given. Both report success only when the
 * window is confirmed and the destination is valid at that moment.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using GalaSoft.MvvmLight.CommandWpf;
using Microsoft.Win32;
using Quaneren.Core;
using Quaneren.Plotting;
using Quaneren.Plotting.Plotters;
using Workflow.Composition;
using Workflow.Data.Configuration;
using Workflow.Preferences.Configuration;
using Workflow.Preferences.Configuration.Interfaces;
using Workflow.ProductPackaging;
using Workflow.Properties;

namespace Workflow.Preferences.Destinations
{
    using Resources = global::Workflow.Properties.Resources;

    /// <summary>
    /// Creates or edits a destination: its name, folder, colour or image, and the plotter whose
    /// length auto-nesting uses.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class DestinationDialog : ObservableObject
    {
        private readonly string _startFolder;
        private RelayCommand _browsePathCommand;
        private RelayCommand _selectImageCommand;
        private RelayCommand _clearImageCommand;

        /// <summary>
        /// Each dialog subscribes to the destination's PropertyChanged, so validity is re-checked
        /// after every edit of the name, the path or anything else on it.
        /// </summary>
        private DestinationDialog(string startFolder, EditableDestination destination, string title)
        {
            _startFolder = startFolder;
            Destination = destination;
            Title = title;
            Plotters = PlotterFactory.LoadDevicePool().ToList();
            Destination.PropertyChanged += (s, e) => RaisePropertyChanged(() => IsValid);
        }

        public EditableDestination Destination { get; }

        public string Title { get; }

        public IReadOnlyList<Color> Colors => PackageGroupColors.GetColorsWithAlpha(255);

        public IReadOnlyList<Plotter> Plotters { get; }

        public Plotter SelectedPlotter
        {
            // Gives null when no loaded plotter has the stored id, so the selection shows as empty
            // instead of failing.
            get => Plotters.FirstOrDefault(p => p.Id == Destination.SelectedPlotterId);
            set
            {
                // Clearing the selection stores the destination's default plotter id instead of
                // null.
                Destination.SelectedPlotterId = value?.Id ?? Data.Configuration.Destination.SelectedPlotterIdDefault;
                RaisePropertyChanged(() => SelectedPlotter);
            }
        }

        /// <summary>
        /// A destination needs a name and a folder that exists.
        /// </summary>
        public bool IsValid => !string.IsNullOrWhiteSpace(Destination.Name) && Directory.Exists(Destination.Path);

        public RelayCommand BrowsePathCommand => _browsePathCommand ?? (_browsePathCommand = new RelayCommand(BrowsePath));

        private void BrowsePath()
        {
            // Browsing starts in the destination's own folder, or in the caller's start folder
            // while no path is set yet.
            var start = string.IsNullOrWhiteSpace(Destination.Path) ? _startFolder : Destination.Path;
            // The path changes only when a folder was actually picked; a cancelled browse leaves
            // the old path as it was.
            if (Utilities.Utilities.GetFolder(out var folder, start, Resources.SelectDestinationFolder))
            {
                Destination.Path = folder;
            }
        }

        public RelayCommand SelectImageCommand => _selectImageCommand ?? (_selectImageCommand = new RelayCommand(SelectImage));

        private void SelectImage()
        {
            var dialog = new OpenFileDialog
            {
                Filter = Resources.ImageFileFilter,
            };

            if (dialog.ShowDialog(ApplicationContainer.MainWindow) == true)
            {
                // Only the chosen file's path is stored; nothing checks here that the file is a
                // readable image.
                Destination.ImagePath = dialog.FileName;
            }
        }

        /// <summary>
        /// Clearing stores an empty string, not null.
        /// </summary>
        public RelayCommand ClearImageCommand => _clearImageCommand ?? (_clearImageCommand = new RelayCommand(() => Destination.ImagePath = string.Empty));

        private static bool Show(DestinationDialog dialog)
        {
            var window = new DestinationWindow
            {
                DataContext = dialog,
                Owner = ApplicationContainer.MainWindow
            };

            // Validity is checked again after the window closes. A confirmed window whose
            // destination has a blank name, or a folder that does not exist, still returns false.
            return window.ShowDialog() == true && dialog.IsValid;
        }

        public static bool ShowAdd(string startFolder, IDestinationParent parent, out EditableDestination destination)
        {
            // The new destination exists even when the dialog is cancelled; the return value tells
            // the caller whether to keep it.
            destination = new EditableDestination(new Data.Configuration.Destination(), parent);
            return Show(new DestinationDialog(startFolder, destination, Resources.CreateDestination));
        }

        public static bool ShowEdit(string startFolder, EditableDestination destination, out EditableDestination edited)
        {
            // The edited object is the one passed in, so any change made in the window, such as a
            // browsed path, stays on it even when this returns false.
            edited = destination;
            return Show(new DestinationDialog(startFolder, destination, Resources.EditDestination));
        }
    }
}
