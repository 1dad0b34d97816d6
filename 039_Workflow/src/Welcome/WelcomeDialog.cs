/*
 * View model for a setup dialog that edits the three data folders, a column configuration and the
 * first destination of the stored config. The constructor copies these from the config source, and
 * the path setters and edit dialogs refresh the checkmark or warning icons and headers bound to
 * the view. Apply merges the edits into a new Config, pushes it back to the same source and raises
 * CloseWindowRequested, which the window uses to close. ShowDialog is the entry point that pairs
 * this view model with a WelcomeWindow.
 */
namespace Workflow.Welcome {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using Quaneren.Core;
    using Quaneren.Core.IO;
    using Quaneren.Presentation.Core;
    using Config = Workflow.Data.Configuration.Config;
    using ConfigFileSource = Workflow.Data.FileSource.ConfigFileSource;
    using Configuration = Workflow.Preferences.Configuration;
    using Data = Workflow.Data;
    using Preferences = Workflow.Preferences;
    using Properties = Workflow.Properties;

    public class WelcomeDialog : ObservableObject, Configuration.Interfaces.IDestinationParent, IServiceProvider {

        /// <summary>
        /// The config is read once in the constructor and again in Apply. Apply therefore merges
        /// into the config as it stands at that moment, not into the snapshot taken on opening.
        /// </summary>
        private readonly ConfigFileSource _configSource;

        /// <summary>
        /// Null means the config had none and nothing has been created in this dialog yet.
        /// </summary>
        private Data.Configuration.ColumnConfiguration _columnConfiguration;
        private Data.Configuration.Destination _destination;

        public WelcomeDialog(ConfigFileSource configSource) {
            _configSource = configSource;

            Config config = _configSource.GetConfig();

            _projectFilePath = config.PatternPath;
            _productPath = config.ProductIdPath;
            _ordersPath = config.OrderPath;
            // Null makes the dialog offer to create a configuration and shows the warning icon.
            _columnConfiguration = config.HasColumnConfigurations ? config.DefaultColumnConfiguration : null;
            _destination = config.Destinations.Any() ? config.Destinations.First() : null;
        }

        #region Dialog Definition
        /// <summary>
        /// All three folders must pass Config.IsPathValid for the path icon to show a checkmark;
        /// one bad folder turns it into a warning.
        /// </summary>
        public bool HasAllPaths => Config.IsPathValid(_projectFilePath) && Config.IsPathValid(_productPath) && Config.IsPathValid(_ordersPath);
        public bool HasColumnConfiguration => _columnConfiguration != null;
        public bool HasDestination => _destination != null;

        public object PathImageSource => GetImageSource(HasAllPaths);
        public object ColumnConfigImageSource => GetImageSource(HasColumnConfiguration);
        public object DestinationImageSource => GetImageSource(HasDestination);

        /// <summary>
        /// Picks the 16 by 16 Checkmark or Warning image for a finished or missing step, passing
        /// this view model along to the lookup.
        /// </summary>
        private object GetImageSource(bool result) {
            return Quaneren.Presentation.Core.MarkupExtensions.BindImageExtension.Get(result ? "Checkmark" : "Warning", 16, 16, this);
        }
        #endregion

        #region Bindable Properties
        private string _projectFilePath;
        public string ProjectFilePath {
            get { return _projectFilePath; }
            // Besides the value's own change, PathImageSource is raised because HasAllPaths reads
            // all three folders; the other two path setters do the same.
            set {
                Set(() => ProjectFilePath, ref _projectFilePath, value);
                RaisePropertyChanged(() => PathImageSource);
                ApplyCommand.RaiseCanExecuteChanged();
            }
        }

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _browseToProjectFilesCommand;

        public GalaSoft.MvvmLight.CommandWpf.RelayCommand BrowseToProjectFilesCommand {
            get { return _browseToProjectFilesCommand ?? (_browseToProjectFilesCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(BrowseToProjectFiles)); }
        }

        private void BrowseToProjectFiles() {
            string path;
            // The folder browser starts in the current folder, or in the Workflow documents folder
            // when none is set. When GetFolder returns false, the path is left as it was.
            if (Utilities.Utilities.GetFolder(out path, GetStartFolder(ProjectFilePath), Properties.Resources.SelectProjectsFolder)) {
                ProjectFilePath = path;
            }
        }

        private string _ordersPath;
        public string OrdersPath {
            get { return _ordersPath; }
            set {
                Set(() => OrdersPath, ref _ordersPath, value);
                RaisePropertyChanged(() => PathImageSource);
                ApplyCommand.RaiseCanExecuteChanged();
            }
        }

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _browseToOrdersCommand;

        public GalaSoft.MvvmLight.CommandWpf.RelayCommand BrowseToOrdersCommand {
            get { return _browseToOrdersCommand ?? (_browseToOrdersCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(BrowseToOrders)); }
        }

        private void BrowseToOrders() {
            string path;
            if (Utilities.Utilities.GetFolder(out path, GetStartFolder(OrdersPath), Properties.Resources.SelectOrdersFolder)) {
                OrdersPath = path;
            }
        }

        private string _productPath;
        public string ProductPath {
            get { return _productPath; }
            set {
                Set(() => ProductPath, ref _productPath, value);
                RaisePropertyChanged(() => PathImageSource);
                ApplyCommand.RaiseCanExecuteChanged();
            }
        }

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _browseToProductFilesCommand;

        public GalaSoft.MvvmLight.CommandWpf.RelayCommand BrowseToProductFilesCommand {
            get { return _browseToProductFilesCommand ?? (_browseToProductFilesCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(BrowseToProductFiles)); }
        }

        private void BrowseToProductFiles() {
            string path;
            if (Utilities.Utilities.GetFolder(out path, GetStartFolder(ProductPath), Properties.Resources.SelectProductFolder)) {
                ProductPath = path;
            }
        }

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _openColumnConfigDialogCommand;

        public GalaSoft.MvvmLight.CommandWpf.RelayCommand OpenColumnConfigDialogCommand {
            get { return _openColumnConfigDialogCommand ?? (_openColumnConfigDialogCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(OpenColumnConfigDialog)); }
        }

        /// <summary>
        /// A null result from the dialog leaves the current configuration untouched, and no
        /// notifications fire.
        /// </summary>
        private void OpenColumnConfigDialog() {
            Data.Configuration.ColumnConfiguration columnConfiguration = HasColumnConfiguration
                ? Preferences.ColumnConfiguration.ColumnConfigurationDialog.ShowEdit(_columnConfiguration)
                : Preferences.ColumnConfiguration.ColumnConfigurationDialog.ShowAdd();

            if (columnConfiguration == null) {
                return;
            }

            _columnConfiguration = columnConfiguration;

            RaisePropertyChanged(() => ColumnConfigImageSource);
            RaisePropertyChanged(() => ColumnConfigHeader);
            ApplyCommand.RaiseCanExecuteChanged();
        }

        public string ColumnConfigHeader {
            get {
                return HasColumnConfiguration ? Properties.Resources.EditColumnConfig : Properties.Resources.CreateColumnConfig;
            }
        }

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _openDestinationDialogCommand;

        public GalaSoft.MvvmLight.CommandWpf.RelayCommand OpenDestinationDialogCommand {
            get { return _openDestinationDialogCommand ?? (_openDestinationDialogCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(OpenDestinationDialog)); }
        }

        /// <summary>
        /// Editing starts from the folder holding the current destination's path, and adding starts
        /// from the Workflow documents folder. A false result from either dialog returns early and
        /// keeps the current destination.
        /// </summary>
        private void OpenDestinationDialog() {
            Configuration.EditableDestination destination;

            if (HasDestination) {
                if (!Preferences.Destinations.DestinationDialog.ShowEdit(
                    FileUtilities.GetDirectoryName(_destination.Path), new Configuration.EditableDestination(_destination, this), out destination)) {
                    return;
                }
            } else if (!Preferences.Destinations.DestinationDialog.ShowAdd(Composition.ApplicationContainer.WorkflowDocumentsPath, this, out destination)) {
                return;
            }

            // The editable copy is turned back into an immutable Destination before it is stored.
            _destination = destination.GetImmutable();

            RaisePropertyChanged(() => DestinationImageSource);
            RaisePropertyChanged(() => DestinationHeader);
            ApplyCommand.RaiseCanExecuteChanged();
        }

        public string DestinationHeader {
            get {
                return HasDestination ? Properties.Resources.EditDestination : Properties.Resources.CreateDestination;
            }
        }

        /// <summary>
        /// Raised only by Apply after the config has been updated; WelcomeWindow answers by setting
        /// DialogResult to true.
        /// </summary>
        public event EventHandler CloseWindowRequested;
      
        #endregion

        #region Commands
        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _applyCommand;

        public GalaSoft.MvvmLight.CommandWpf.RelayCommand ApplyCommand {
            get { return _applyCommand ?? (_applyCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(Apply)); }
        }

        private void Apply() {
            Config config = _configSource.GetConfig();

            IEnumerable<Data.Configuration.Destination> destinations;

            // The edited destination takes the first slot and the stored list keeps the rest.
            // Stored [D0, D1, D2] with edit E gives [E, D1, D2], and an empty stored list gives
            // [E]. With no destination, the stored list is kept as it is.
            if (HasDestination) {
                destinations = new List<Data.Configuration.Destination> { _destination };

                if (config.Destinations.Any()) {
                    destinations = destinations.Concat(config.Destinations.Skip(1)).ToList(); // Exclude basic default destination
                }
            } else {
                destinations = config.Destinations;
            }

            IEnumerable<Data.Configuration.ColumnConfiguration> columnConfigurations;

            // Column configurations are merged the same way, with the edited one replacing the
            // first stored entry.
            if (HasColumnConfiguration) {
                columnConfigurations = new List<Data.Configuration.ColumnConfiguration> { _columnConfiguration };

                if (config.HasColumnConfigurations) {
                    columnConfigurations = columnConfigurations.Concat(config.ColumnConfigurations.Skip(1)).ToList(); // Exclude basic default column configuration
                }
            } else {
                columnConfigurations = config.ColumnConfigurations;
            }

            // Each folder falls back to the stored value when the edited one fails
            // Config.IsPathValid, so an invalid edited folder is never written; file tags carry
            // over unchanged.
            Config updatedConfig = new Config(
                Config.IsPathValid(_projectFilePath) ? _projectFilePath : config.PatternPath,
                Config.IsPathValid(_productPath) ? _productPath : config.ProductIdPath,
                Config.IsPathValid(_ordersPath) ? _ordersPath : config.OrderPath,
                config.FileTags,
                destinations,
                columnConfigurations);

            // The update is flagged ConfigItemUpdated.UpdateAll because folders, destinations and
            // column configurations may all have changed in one step.
            _configSource.Update(updatedConfig, Data.FileSource.ConfigItemUpdated.UpdateAll);

            // Closing is requested only after the update, so if Update throws, the dialog stays
            // open.
            CloseWindowRequested?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Returns the given folder, or the default documents folder when passed a null or empty string.
        /// </summary>
        private string GetStartFolder(string folder) {
            return string.IsNullOrEmpty(folder) ? Composition.ApplicationContainer.WorkflowDocumentsPath : folder;
        }

        public void EditDestination(Configuration.EditableDestination destination) { }

        public void RemoveDestination(Configuration.EditableDestination destination) { }

        public object GetService(Type serviceType) {
            return null;
        }
        #endregion

        #region Static Interface
        /// <summary>
        /// Blocks until the window closes. The DialogResult is discarded, so callers learn about
        /// changes only through the config source.
        /// </summary>
        public static void ShowDialog(Window owner, ConfigFileSource config) {
            WelcomeDialog viewModel = new WelcomeDialog(config);
            WelcomeWindow dialog = new WelcomeWindow {Owner = owner, DataContext = viewModel};
            _ = dialog.ShowDialog();
        }
        #endregion
    }
}
