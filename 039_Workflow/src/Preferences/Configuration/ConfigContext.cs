/*
 * Editable view model behind the preferences configuration page, built over a ConfigFileSource.
 * The constructor copies the stored config into bindable collections: EditableDestination items,
 * ColumnConfigurationItem items and a FileNamingContext. Each user edit changes those collections
 * first, then rebuilds a whole Config through GetImmutable and passes it to _config.Update, tagged
 * with the item that changed. Events from the source go the other way: path events re-raise the
 * matching path property, and configuration or environment events rebuild every collection on the
 * UI thread.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Windows;
using Quaneren.Common.UI;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.SelectFolder;
using GalaSoft.MvvmLight.CommandWpf;
using Unity;
using Workflow.Composition;
using Workflow.Environments;
using Workflow.Data.Configuration;
using Workflow.Data.FileSource;
using Workflow.Preferences.ColumnConfiguration;
using Workflow.Preferences.Configuration.Interfaces;
using Workflow.Preferences.Destinations;
using Workflow.Utilities;
using Workflow.Properties;

namespace Workflow.Preferences.Configuration
{
    using Resources = global::Workflow.Properties.Resources;

    [Obfuscation(Exclude = true)]
    public class ConfigContext : ObservableObject, IDestinationParent, IColumnConfigurationParent
    {
        public PreferencesContext PreferencesContext { get; } = new PreferencesContext();

        private readonly ConfigFileSource _config;
        private FileNamingContext _fileNamingContext;
        private EditableDestination _configSelectedDestination;
        private RelayCommand _resetDestinationRootCommand;
        private RelayCommand _browseToPatternsCommand;
        private RelayCommand _browseToProductFilesCommand;
        private RelayCommand _browseToOrdersCommand;
        private RelayCommand _browseToDestinationRootCommand;
        private RelayCommand _addDestinationCommand;
        private RelayCommand _addColumnConfigurationCommand;

        /// <summary>
        /// Both collections are filled before their CollectionChanged handlers are attached, so
        /// loading the initial items raises no visibility or height notifications. Environment
        /// changes and configuration changes share one handler, because either one means the whole
        /// stored config may differ.
        /// </summary>
        public ConfigContext(ConfigFileSource config)
        {
            _config = config;
            _config.ConfigEnvironmentChanged += Config_ConfigurationChanged;
            _config.OrdersPathChanged += Config_OrdersPathChanged;
            _config.PatternPathChanged += Config_PatternPathChanged;
            _config.ProductCreationPathsChanged += Config_ProductPathChanged;
            _config.ConfigurationChanged += Config_ConfigurationChanged;
            CreateDestinations(_config.GetConfig().Destinations);
            AddColumnConfigurations(_config.GetConfig().ColumnConfigurations);
            _fileNamingContext = new FileNamingContext(_config.GetConfig().FileTags);
            _fileNamingContext.FileTagsChanged += FileTags_Changed;
            MaterialLibraryClientContext = ApplicationContainer.Default.Resolve<NamedPipeClientContext>(ApplicationContainer.MaterialLibraryClientContext);
            ColumnConfigurations.CollectionChanged += ColumnConfigurations_CollectionChanged;
            Destinations.CollectionChanged += Destinations_CollectionChanged;
        }

        private void Config_ConfigurationChanged(object sender, EventArgs e)
        {
            // Invoke runs ApplyNewConfiguration synchronously on the UI thread, so the bound
            // ObservableCollections are only cleared and refilled there, and this handler returns
            // only after the rebuild finishes.
            Application.Current.Dispatcher.Invoke(ApplyNewConfiguration);
        }

        private void Config_ProductPathChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => ProductIdPath);
        }

        private void Config_PatternPathChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => PatternPath);
        }

        private void Config_OrdersPathChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => OrdersPath);
        }

        private void Destinations_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(() => DestinationsInstructionsVisibility);
            RaisePropertyChanged(() => DestinationsMinHeight);
        }

        private void ColumnConfigurations_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(() => ColumnConfigInstructionsVisibility);
            RaisePropertyChanged(() => ColumnConfigMinHeight);
        }

        /// <summary>
        /// Each read resolves the stored path through WorkflowEnvironment.Default.GetPath and
        /// nothing is cached, so raising PropertyChanged is enough to show a new value.
        /// GetImmutable still writes the raw stored paths back, never these resolved ones.
        /// </summary>
        public string PatternPath => WorkflowEnvironment.Default.GetPath(_config.GetConfig().PatternPath);
        public string ProductIdPath => WorkflowEnvironment.Default.GetPath(_config.GetConfig().ProductIdPath);
        public string OrdersPath => WorkflowEnvironment.Default.GetPath(_config.GetConfig().OrderPath);
        public ObservableCollection<EditableDestination> Destinations { get; } = new ObservableCollection<EditableDestination>();

        /// <summary>
        /// With an empty list the area keeps a 100 minimum height next to the instruction text;
        /// with any item it drops to 0. Destinations_CollectionChanged re-raises both properties.
        /// </summary>
        public double DestinationsMinHeight => Destinations.Any() ? 0 : 100;
        public Visibility DestinationsInstructionsVisibility => GetVisibility(!Destinations.Any());
        public FileNamingContext FileNamingContext => _fileNamingContext;
        public NamedPipeClientContext MaterialLibraryClientContext { get; }
        public ObservableCollection<ColumnConfigurationItem> ColumnConfigurations { get; } = new ObservableCollection<ColumnConfigurationItem>();

        public EditableDestination ConfigSelectedDestination
        {
            get { return _configSelectedDestination; }
            set
            {
                // ConfigSelectedDestinationValid is derived from the same field, so it is
                // re-raised together with the selection, and only when the value actually changes.
                if (value != _configSelectedDestination)
                {
                    _configSelectedDestination = value;
                    RaisePropertyChanged(() => ConfigSelectedDestination);
                    RaisePropertyChanged(() => ConfigSelectedDestinationValid);
                }
            }
        }

        public bool ConfigSelectedDestinationValid => _configSelectedDestination != null;

        public double ColumnConfigMinHeight => ColumnConfigurations.Any() ? 0 : 100;

        public Visibility ColumnConfigInstructionsVisibility => GetVisibility(!ColumnConfigurations.Any());

        /// <summary>
        /// CreateDestinations clears the destination list itself, but AddColumnConfigurations only
        /// appends, so the column list must be cleared first or every reload would duplicate its
        /// entries.
        /// </summary>
        private void ApplyNewConfiguration()
        {
            RaisePropertyChanged(() => PatternPath);
            RaisePropertyChanged(() => OrdersPath);
            RaisePropertyChanged(() => ProductIdPath);
            CreateDestinations(_config.GetConfig().Destinations);
            ColumnConfigurations.Clear();
            AddColumnConfigurations(_config.GetConfig().ColumnConfigurations);
            _fileNamingContext.UpdateFileNamingContents(_config.GetConfig().FileTags);
        }

        private void CreateDestinations(System.Collections.Generic.IEnumerable<Destination> destinations)
        {
            Destinations.Clear();
            foreach (var destination in destinations)
            {
                Destinations.Add(new EditableDestination(destination, this));
            }
        }

        /// <summary>
        /// Snapshots the destinations in their list order, so a reorder or in-place replacement in
        /// Destinations is kept in the saved config.
        /// </summary>
        private System.Collections.Generic.IEnumerable<Destination> GetImmutableDestinations()
        {
            var destinations = new Collection<Destination>();
            foreach (var destination in Destinations)
            {
                var immutable = destination.GetImmutable();
                destinations.Add(immutable);
            }
            return destinations;
        }

        private void AddColumnConfigurations(System.Collections.Generic.IEnumerable<Workflow.Data.Configuration.ColumnConfiguration> columns)
        {
            foreach (var column in columns)
            {
                ColumnConfigurations.Add(new ColumnConfigurationItem(this, column));
            }
        }

        private Collection<Workflow.Data.Configuration.ColumnConfiguration> GetImmutableColumnConfigurations()
        {
            var columnConfigurations = new Collection<Workflow.Data.Configuration.ColumnConfiguration>();
            foreach (var column in ColumnConfigurations)
            {
                columnConfigurations.Add(column.ToImmutable());
            }
            return columnConfigurations;
        }

        /// <summary>
        /// A null argument means keep the stored value. A browse command passes only the path it
        /// changed: BrowseToOrders with ordersPath "D:\Orders" keeps the stored pattern and product
        /// paths and takes destinations, columns and file tags from the current UI state.
        /// </summary>
        private Config GetImmutable(string patternPath = null, string productIdPath = null, string ordersPath = null)
        {
            return new Config(patternPath ?? _config.GetConfig().PatternPath,
                productIdPath ?? _config.GetConfig().ProductIdPath,
                ordersPath ?? _config.GetConfig().OrderPath,
                _fileNamingContext.GetImmutable(),
                GetImmutableDestinations(),
                GetImmutableColumnConfigurations());
        }

        /// <summary>
        /// Each command is created on first read and reused after that, so bindings always get the
        /// same instance.
        /// </summary>
        public RelayCommand ResetDestinationRootCommand => _resetDestinationRootCommand ?? (_resetDestinationRootCommand = new RelayCommand(ResetDestinationRoot));

        private void ResetDestinationRoot()
        {
            SetDestinationFolder(null);
        }

        /// <summary>
        /// A null path, as sent by ResetDestinationRoot, clears the saved root. In environment mode
        /// the destinations are then placed under the environment's DestinationsRootPath. Only in
        /// environment mode are folders moved and the config pushed; HasDestinationRootFolder is
        /// re-raised in every case.
        /// </summary>
        private void SetDestinationFolder(string path)
        {
            AppSettings.Default.DestinationRootFolder = path;
            if (WorkflowEnvironment.Default.UsingEnvironment)
            {
                // Create the specified folders
                var envRoot = string.IsNullOrEmpty(path) ? WorkflowEnvironment.Default.EnvironmentPaths.DestinationsRootPath : path;
                // Each destination keeps its folder name under the new root, as the environment
                // set them up, so a destination already moved under an earlier root moves again.
                foreach (var destination in Destinations)
                {
                    // TrimEnd is needed because GetFileName returns an empty string for a path
                    // that ends in a separator. For example, root "E:\Out" and destination
                    // "C:\Env\Dest\Cutter\" give "Cutter", so the new path is "E:\Out\Cutter".
                    var destPath = System.IO.Path.Combine(envRoot, System.IO.Path.GetFileName(destination.Path.TrimEnd(System.IO.Path.DirectorySeparatorChar)));
                    if (!System.IO.Directory.Exists(destPath)) { CommonFolderAccess.CreateFolders(destPath); }
                    destination.Path = destPath;
                }
                _config.Update(GetImmutable(), ConfigItemUpdated.Destinations);
            }
            RaisePropertyChanged(() => HasDestinationRootFolder);
        }

        public bool HasDestinationRootFolder => !string.IsNullOrEmpty(AppSettings.Default.DestinationRootFolder);

        /// <summary>
        /// Returns the first non-empty candidate, in this order: the given choice, the resolved
        /// pattern, orders and product paths, then the workflow documents folder. It never returns
        /// an empty string unless that last fallback is empty.
        /// </summary>
        private string BestStartDirChoice(string firstChoice)
        {
            if (!string.IsNullOrEmpty(firstChoice))
            {
                return firstChoice;
            }
            if (!string.IsNullOrEmpty(PatternPath))
            {
                return PatternPath;
            }
            if (!string.IsNullOrEmpty(OrdersPath))
            {
                return OrdersPath;
            }
            if (!string.IsNullOrEmpty(ProductIdPath))
            {
                return ProductIdPath;
            }
            return ApplicationContainer.WorkflowDocumentsPath;
        }
        public RelayCommand BrowseToPatternsCommand => _browseToPatternsCommand ?? (_browseToPatternsCommand = new RelayCommand(BrowseToPatterns));

        private void BrowseToPatterns()
        {
            // GetFolder returns true only when a folder was picked; cancelling leaves the config
            // untouched. A PatternPathChanged event from the source refreshes the bound path
            // through Config_PatternPathChanged.
            if (Utilities.Utilities.GetFolder(out var path, BestStartDirChoice(PatternPath), Resources.SelectProjectsFolder))
            {
                _config.Update(GetImmutable(patternPath: path), ConfigItemUpdated.PatternPath);
            }
        }

        public RelayCommand BrowseToProductFilesCommand => _browseToProductFilesCommand ?? (_browseToProductFilesCommand = new RelayCommand(BrowseToProductFiles));

        private void BrowseToProductFiles()
        {

            if (Utilities.Utilities.GetFolder(out var path, BestStartDirChoice(ProductIdPath), Resources.SelectProductFolder))
            {
                _config.Update(GetImmutable(productIdPath: path), ConfigItemUpdated.ProductCreationPath);
            }
        }

        public RelayCommand BrowseToOrdersCommand => _browseToOrdersCommand ?? (_browseToOrdersCommand = new RelayCommand(BrowseToOrders));

        private void BrowseToOrders()
        {
            if (Utilities.Utilities.GetFolder(out var path, BestStartDirChoice(OrdersPath), Resources.SelectOrdersFolder))
            {
                _config.Update(GetImmutable(ordersPath: path), ConfigItemUpdated.OrderPath);
            }
        }

        /// <summary>
        /// Finds a start folder for destination dialogs. With no destination paths it uses the
        /// browse fallbacks, with one it uses that path's parent, and with several it uses the
        /// longest shared run of leading folder segments.
        /// </summary>
        private string GetDestinationRootFolder()
        {
            var paths = new System.Collections.Generic.List<string>();
            foreach (var destination in Destinations)
            {
                if (!string.IsNullOrEmpty(destination.Path))
                {
                    paths.Add(destination.Path);
                }
            }
            if (paths.Count == 0)
            {
                return BestStartDirChoice(string.Empty);
            }
            if (paths.Count == 1)
            {
                return FileUtilities.GetDirectoryName(paths[0]);
            }
            var commonPath = string.Empty;
            // Segments are taken from the first path of maximum length; the shared prefix can end
            // no later than any path, so these segments are enough to test.
            var longest = paths.First(str => str.Length == paths.Max(st2 => st2.Length));
#pragma warning disable CA1307 // Specify StringComparison for clarity
            var pathSegments = longest.Split(new[] { System.IO.Path.DirectorySeparatorChar.ToString() }, StringSplitOptions.RemoveEmptyEntries).ToList();
#pragma warning restore CA1307 // Specify StringComparison for clarity
            foreach (var pathSegment in pathSegments.AsEnumerable())
            {
                // The first segment is matched without a leading separator, and each later segment
                // is joined with one. For "C:\A\B\X" and "C:\A\B\Y" the result grows "C:", "C:\A",
                // "C:\A\B", then stops at "X", giving "C:\A\B".
                if (commonPath.Length == 0 && paths.All(str => str.StartsWith(pathSegment)))
                {
                    commonPath = pathSegment;
                }
                else if (paths.All(str => str.StartsWith(commonPath + System.IO.Path.DirectorySeparatorChar + pathSegment)))
                {
                    commonPath += System.IO.Path.DirectorySeparatorChar + pathSegment;
                }
                else
                {
                    break;
                }
            }
            // If not even the first segment is shared, such as paths on different drives, the
            // browse fallbacks are used instead of an empty string.
            if (string.IsNullOrEmpty(commonPath))
            {
                return BestStartDirChoice(string.Empty);
            }
            return commonPath;
        }

        public RelayCommand BrowseToDestinationRootCommand => _browseToDestinationRootCommand ?? (_browseToDestinationRootCommand = new RelayCommand(BrowseToDestinationRoot));

        /// <summary>
        /// The start folder comes from the saved root when one exists (its last segment is
        /// preselected and the dialog opens in its parent). Without one, environment mode uses the
        /// documents folder, and otherwise the common root of the destinations is used. The
        /// documents folder is given as the fallback for validation.
        /// </summary>
        private void BrowseToDestinationRoot()
        {
            var dialog = new FolderSelectDialog(Resources.SelectDestinationFolder);
            string initialDir;
            if (!string.IsNullOrEmpty(AppSettings.Default.DestinationRootFolder))
            {
                dialog.FolderName = System.IO.Path.GetFileName(AppSettings.Default.DestinationRootFolder);
                initialDir = FileUtilities.GetDirectoryName(AppSettings.Default.DestinationRootFolder);
            }
            else if (WorkflowEnvironment.Default.UsingEnvironment)
            {
                initialDir = ApplicationContainer.WorkflowDocumentsPath;
            }
            else
            {
                initialDir = GetDestinationRootFolder();
            }

            dialog.InitialDirectory = FileUtilities.ValidateInitialDirectory(initialDir, ApplicationContainer.WorkflowDocumentsPath);
            if (dialog.ShowDialog(ApplicationContainer.MainWindow))
            {
                SetDestinationFolder(dialog.FolderName);
            }
        }
        public RelayCommand AddDestinationCommand => _addDestinationCommand ?? (_addDestinationCommand = new RelayCommand(AddDestination));

        /// <summary>
        /// The new destination is added to the list before GetImmutable runs, so the pushed config
        /// already contains it.
        /// </summary>
        private void AddDestination()
        {
            if (DestinationDialog.ShowAdd(GetDestinationRootFolder(), this, out var destination))
            {
                Destinations.Add(destination);
                _config.Update(GetImmutable(), ConfigItemUpdated.Destinations);
            }
        }

        /// <summary>
        /// The dialog edits a clone, so cancelling leaves the listed item unchanged. The
        /// destination must be an element of Destinations: otherwise IndexOf gives -1 and RemoveAt
        /// throws. The replacement takes the same index, which keeps the saved order, and becomes
        /// the selection because the old instance is gone.
        /// </summary>
        public void EditDestination(EditableDestination destination)
        {
            string path;
            if (!string.IsNullOrWhiteSpace(destination.Path) && System.IO.Directory.Exists(destination.Path))
            {
                path = FileUtilities.GetDirectoryName(destination.Path);
            }
            else
            {
                path = GetDestinationRootFolder();
            }
            if (!DestinationDialog.ShowEdit(path, destination.Clone(), out EditableDestination edited))
            {
                return;
            }
            var replacement = edited.Clone(); // Necessary so images get properly updated.
            var location = Destinations.IndexOf(destination);
            Destinations.RemoveAt(location);
            Destinations.Insert(location, replacement);
            ConfigSelectedDestination = replacement;
            _config.Update(GetImmutable(), ConfigItemUpdated.Destinations);
        }

        /// <summary>
        /// The index is read before removal and the destination's image file is deleted first. The
        /// selection then moves to the item that took its place, or to the new last item. For
        /// example, with three items, removing index 2 leaves two, so index 1 is selected.
        /// </summary>
        public void RemoveDestination(EditableDestination destination)
        {
            var removalPoint = Destinations.IndexOf(destination);
            destination.DestinationDelete();
            Destinations.Remove(destination);
            if (Destinations.Count == 0)
            {
                ConfigSelectedDestination = null;
            }
            else
            {
                if (removalPoint >= Destinations.Count) { removalPoint = Destinations.Count - 1; }
                ConfigSelectedDestination = Destinations[removalPoint];
            }
            _config.Update(GetImmutable(), ConfigItemUpdated.Destinations);
        }

        public RelayCommand AddColumnConfigurationCommand => _addColumnConfigurationCommand ?? (_addColumnConfigurationCommand = new RelayCommand(AddColumnConfiguration));

        /// <summary>
        /// A null result means the dialog was cancelled. Otherwise the new item goes through
        /// AddColumnConfigurations, so it is wrapped the same way as loaded columns.
        /// </summary>
        private void AddColumnConfiguration()
        {
            var configuration = ColumnConfigurationDialog.ShowAdd();
            if (configuration != null)
            {
                AddColumnConfigurations(new[] { configuration });
                _config.Update(GetImmutable(), ConfigItemUpdated.ColumnConfiguration);
            }
        }

        public void DeleteColumnConfiguration(ColumnConfigurationItem columnConfiguration)
        {
            ColumnConfigurations.Remove(columnConfiguration);
            _config.Update(GetImmutable(), ConfigItemUpdated.ColumnConfiguration);
        }

        /// <summary>
        /// The dialog edits an immutable copy, so cancelling changes nothing. The wrapped result is
        /// put back at the old position to keep the column order in the saved config.
        /// </summary>
        public void EditColumnConfiguration(ColumnConfigurationItem columnConfiguration)
        {
            var columnEditResult = ColumnConfigurationDialog.ShowEdit(columnConfiguration.ToImmutable());
            if (columnEditResult != null)
            {
                var position = ColumnConfigurations.IndexOf(columnConfiguration);
                ColumnConfigurations.Remove(columnConfiguration);
                ColumnConfigurations.Insert(position, new ColumnConfigurationItem(this, columnEditResult));
                _config.Update(GetImmutable(), ConfigItemUpdated.ColumnConfiguration);
            }
        }

        /// <summary>
        /// Any file tag edit pushes the whole configuration, tagged as a file-naming change.
        /// </summary>
        private void FileTags_Changed(object sender, EventArgs e)
        {
            _config.Update(GetImmutable(), ConfigItemUpdated.FileNaming);
        }
    }
}
