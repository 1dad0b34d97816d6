/*
 * Edits one product as a WPF view model. It loads a stored WorkflowProduct, or starts a new one,
 * into observable collections of materials, properties and tags. Its commands add project files,
 * patterns or nests to the selected material, and GetImmutable turns the whole state back into a
 * WorkflowProduct. The file list the user sees, AllFiles, is derived from all materials' files and
 * cached until OnFilesCollectionChanged clears it. Most edits pass through OnChangesMade, which
 * sets the unsaved-changes flag that CloseProduct checks. SaveProduct validates, writes the
 * product file with a .bak fallback, removes the file of a renamed product's old id and hands the
 * saved snapshot to the issue controller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ActiproSoftware.Windows.Extensions;
using Quaneren.Common.UI;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting;
using Quaneren.Core.Plotting;
using Quaneren.Nesting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.MarkupExtensions;
using GalaSoft.MvvmLight.CommandWpf;
using Microsoft.Win32;
using Templates.Engine.IO;
using Templates.Engine.Variables;
using Unity;
using Workflow.Composition;
using Workflow.Data.Configuration;
using Workflow.Data.FileSource;
using Workflow.Data.Product;
using Workflow.Data.Product.Properties;
using Workflow.IssueSystem;
using Workflow.Orders.Issues;
using Workflow.Preferences.ColumnAssignment;
using Workflow.ProductCreate.Interfaces;
using Workflow.ProductCreate.Properties;
using Workflow.Properties;
using Workflow.Utilities;
using MessageBox = System.Windows.MessageBox;
using Pattern = Quaneren.Core.Pattern;
using ValueType = Templates.Engine.Variables.ValueType;

namespace Workflow.ProductCreate
{
    using Resources = global::Workflow.Properties.Resources;

    /// <summary>
    /// Bindable editor state for one product; setters below call Set and use its bool result to
    /// decide whether to call OnChangesMade, so assigning an unchanged value does not mark the
    /// product as edited.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class Product : ObservableObject, IProduct
    {
        /// <summary>
        /// Id the product was opened with, used by SaveProduct to delete the file of the old id
        /// after a rename; it stays null for a product created with the new-product constructor.
        /// </summary>
        private readonly string _originalProductId;
        /// <summary>
        /// Owning product list: it supplies the tool collection and is told to clear its current
        /// product when this editor closes.
        /// </summary>
        private readonly IProducts _parent;
        /// <summary>
        /// Shared configuration source; every use reads GetConfig() again, so pattern path and
        /// column configurations always reflect the configuration as it is at that moment.
        /// </summary>
        private readonly ConfigFileSource _config;

        /// <summary>
        /// Unsaved-changes flag, set by OnChangesMade and EditColumns and cleared after loading and
        /// after a successful save; CloseProduct only asks the user about saving while it is true.
        /// </summary>
        private bool _hasChanges;
        private string _productId;
        public static readonly string PatternOrNestToMaterialDragDropName = "PatternOrNestToMaterialDragDropName";
        private string _productName;
        private string _selectedItem;
        private object _selectedChild;
        private bool _isExpandable;
        private Material _selectedMaterial;
        /// <summary>
        /// Cache behind AllFiles; null means the list is rebuilt from the materials' files on its
        /// next read.
        /// </summary>
        private List<UiFile> _allFiles;
        private UiFile _selectedProjectFile;

        /// <summary>
        /// Setup shared by the public constructors; existingProduct decides whether id is
        /// remembered as the original id for rename detection. It subscribes to column
        /// configuration changes and starts expanded, and the calling constructor then fills
        /// materials, properties and tags.
        /// </summary>
        private Product(IProducts parent, string id, string name, ProductType productType, bool existingProduct)
        {
            _parent = parent;
            ToolCollection = parent.ToolCollectionSource.GetToolCollection();

            _productId = id;

            _productName = name;
            ProductType = productType;

            if (existingProduct)
            {
                _originalProductId = id;
            }

            _config = ApplicationContainer.Default.Resolve<ConfigFileSource>();
            _config.ColumnConfigurationChanged += ColumnConfigurationChanged;

            IsExpanded = true;
        }

        /// <summary>
        /// Opens a stored product under its own id and name, passing true so each Material copies
        /// its patterns and nests.
        /// </summary>
        public Product(IProducts parent, WorkflowProduct immutable) 
            : this(parent, immutable.ProductId, immutable, true, immutable.ProductName)
        {
        }

        /// <summary>
        /// Builds an editor from a stored product under a given id and name. The stored column
        /// configuration name is kept only if it is still in the current list; otherwise the
        /// default configuration's name is used, so a product saved with a configuration that was
        /// later deleted opens with the default.
        /// </summary>
        public Product(IProducts parent, string id, WorkflowProduct immutable, bool copyPatternsNests, string name)
            : this(parent, id, name, immutable.ProductType, true)
        {
            _columnConfigurationList = new List<string>(_config.GetConfig().ColumnConfigurationList);

            if (!string.IsNullOrWhiteSpace(immutable.ColumnConfigurationName)
                && _columnConfigurationList.Contains(immutable.ColumnConfigurationName))
            {
                _selectedColumnConfig = immutable.ColumnConfigurationName;
            }
            else
            {
                _selectedColumnConfig = _config.GetConfig().DefaultColumnConfiguration.Name;
            }
            
            // Tags are stored as one comma-separated string and split into ProductTag objects
            // here.
            GetTags(immutable.Tags);

            Properties = new ObservableCollection<Property>(immutable.Properties.Select(p => 
                PropertyUtilities.GetProductProperty(p, this)));
            
            // Each stored material is wrapped in an editable Material, with copyPatternsNests
            // deciding what it copies.
            Materials = new ObservableCollection<Material>(immutable.Materials.Select(m=> new Material(this, m, copyPatternsNests)));

            if (MaterialCount >= 1)
            {
                // Assigning SelectedMaterial runs its setter, which ends in CurrentNestChanged and
                // so in OnChangesMade.
                SelectedMaterial = Materials[0];
            }

            // Reading AllFiles here builds the cache from the materials just created; with no
            // files the selection stays null.
            SelectedProjectFile = AllFiles.FirstOrDefault();

            // The selections above run setters that mark the product changed, so the flag is reset
            // last to open the loaded product as unchanged.
            _hasChanges = false;
        }

        /// <summary>
        /// Creates a new product with one empty material, an order id property and a quantity of 1,
        /// plus a bin property only when the given column configuration contains an optional
        /// product-bin column. The configuration name is stored as given, without the list check
        /// the loading constructor does. It ends with the flag set, so closing an untouched new
        /// product still asks about unsaved changes.
        /// </summary>
        public Product(IProducts parent, string id, ProductType productType, string name, 
            string columnConfigurationName)
            : this(parent, id, name, productType, false)
        {
            _selectedColumnConfig = columnConfigurationName;
            _columnConfigurationList = new List<string>(_config.GetConfig().ColumnConfigurationList);
            // An empty string gives an empty Tags collection, which CanAddTag and GetImmutable
            // need to be non-null.
            GetTags("");
            // Materials must exist before AddMaterial, which reads Materials.Count for the name
            // and AllFiles, here still empty, for the files to copy.
            Materials = new ObservableCollection<Material>();
            AddMaterial();
            SelectedProjectFile = AllFiles.FirstOrDefault();

            Properties = new ObservableCollection<Property>
            {
                new ProductOrderIdProperty(new WorkflowProductOrderId(Resources.CsvOrderID, ""), this),
                new ProductQuantityProperty(new WorkflowProductQuantity(1, ""), this)
            };

            // The null-conditional makes an unknown configuration name give no bin column, so no
            // bin property is added.
            var producttBinColumnItem = _config.GetConfig().GetColumnConfiguration(columnConfigurationName)
                ?.ColumnItems.FirstOrDefault(c => c.ColumnGroup == ColumnType.OptionalProductBinColumn);
            if (producttBinColumnItem != null)
            {
                Properties.Add(new ProductBinProperty(new WorkflowProductBin("", producttBinColumnItem.ColumnName), this));
            }

            _hasChanges = true;
        }

        /// <summary>
        /// Snapshots the editor: each material's own immutable form, only the properties whose
        /// IncludeInImmutable is true, and the tag names, with the current id, type, name and
        /// selected column configuration name. Nothing is validated here; SaveProduct checks name
        /// and configuration before calling it.
        /// </summary>
        public WorkflowProduct GetImmutable()
        {
            var materials = new List<WorkflowMaterial>();
            
            foreach (var material in Materials)
            {
                materials.Add(material.GetImmutable());
            }

            var properties = new List<WorkflowProperty>();

            foreach (var property in Properties.Where(p => p.IncludeInImmutable))
            {
                properties.Add(property.ToImmutable());
            }

            var tags = Tags.Select(t => t.Name).ToList();

            return new WorkflowProduct(_productId, ProductType, _productName, _selectedColumnConfig, properties, materials, tags);
        }

        public ToolCollection ToolCollection { get; }

        /// <summary>
        /// The id also chooses the file path in SaveProduct, so changing it saves under a new file.
        /// </summary>
        public string ProductId
        {
            get => _productId;
            set
            {
                if (Set(() => ProductId, ref _productId, value))
                {
                    OnChangesMade();
                }
            }
        }

        /// <summary>
        /// Root paths of all materials, with duplicates shared by several materials listed once.
        /// </summary>
        public List<string> GetAllProductPaths()
        {
            return Materials.SelectMany(m => m.GetRootPaths()).Distinct().ToList();
        }

        /// <summary>
        /// Called after files are added to or removed from materials. It drops the AllFiles cache,
        /// notifies bindings and then restores the selection by path, since the rebuilt list holds
        /// new UiFile objects. When nothing was selected before, a single remaining file is
        /// selected automatically; with two or more files the selection stays empty.
        /// </summary>
        public void OnFilesCollectionChanged()
        {
            // The path is captured before the cache is cleared, because afterwards the old UiFile
            // is no longer in AllFiles.
            var selectedFileName = _selectedProjectFile?.Path;

            _allFiles = null;

            OnChangesMade();
            RaisePropertyChanged(() => AllFiles);
            // RefreshTemplatesVariables can run only when some file has template data, which may
            // change with the file list.
            RefreshTemplatesVariablesCommand.RaiseCanExecuteChanged();

            if (string.IsNullOrEmpty(selectedFileName))
            {
                if (AllFiles.Count == 1)
                {
                    SelectedProjectFile = AllFiles[0];
                }

                return;
            }
            
            var selectedFile = AllFiles.FirstOrDefault(f => f.Path == selectedFileName);
            if (selectedFile != null)
            {
                SelectedProjectFile = selectedFile;
            }
        }

        public string ProductName
        {
            get => _productName;
            set
            {
                if (Set(() => ProductName, ref _productName, value))
                {
                    OnChangesMade();
                }
            }
        }

        /// <summary>
        /// Fixed at construction; it decides everywhere below whether patterns or nests are
        /// handled, and the switches throw for any other value.
        /// </summary>
        public ProductType ProductType { get; }

        public string PatternSourceLabel => ProductType == ProductType.PatternBased ? Resources.ProjectPatterns : Resources.ProjectNests;

        public string SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (_selectedItem == value)
                    return;

                Set(() => SelectedItem, ref _selectedItem, value);
            }
        }

        public object SelectedChild
        {
            get => _selectedChild;
            set => Set(() => SelectedChild, ref _selectedChild, value);
        }

        /// <summary>
        /// Built anew on each read from the selected file's selected patterns, or empty when no
        /// file is selected; PatternSelectionChanged raises its notification so bindings read it
        /// again.
        /// </summary>
        public SelectedPatternList SelectedPatterns
        {
            get
            {
                if (SelectedProjectFile != null)
                {
                    return new SelectedPatternList(SelectedProjectFile.Project, SelectedProjectFile.GetSelectedUiPatterns());
                }

                return new SelectedPatternList();
            }
        }

        /// <summary>
        /// Same as SelectedPatterns, for the nests of the selected file; NestSelectionChanged
        /// raises its notification.
        /// </summary>
        public SelectedNestList SelectedNests
        {
            get
            {
                if (SelectedProjectFile != null)
                {
                    return new SelectedNestList(SelectedProjectFile.Project, SelectedProjectFile.GetSelectedUiNests());
                }

                return new SelectedNestList();
            }
        }

        /// <summary>
        /// A new product starts with two properties (order id and quantity), or three with a bin,
        /// so this becomes true only once further properties such as template variables are added.
        /// </summary>
        public bool HasEditableProperties => Properties != null && Properties.Count > 3;

        public ObservableCollection<Property> Properties { get; }

        public ObservableCollection<Material> Materials { get; set; }

        public bool IsExpanded
        {
            get => _isExpandable;
            set => Set(() => IsExpanded, ref _isExpandable, value);
        }

        public void SetExpanded(bool isExpanded)
        {
            IsExpanded = isExpanded;
        }

        /// <summary>
        /// Switching materials clears the old material's selected pattern and IsSelected flag,
        /// stores the new one, flags it and calls CurrentNestChanged, which refreshes the shown
        /// file contents and marks the product changed. Assigning the current material again
        /// returns early and changes nothing; null is accepted and only deselects the old one.
        /// </summary>
        public Material SelectedMaterial
        {
            get => _selectedMaterial;
            
            set
            {
                if (value == _selectedMaterial) return;

                if (_selectedMaterial != null)
                {
                    _selectedMaterial.SelectedPattern = null;
                }

                if (_selectedMaterial != null) 
                {
                    _selectedMaterial.IsSelected = false;
                }

                Set(() => SelectedMaterial, ref _selectedMaterial, value);

                if (_selectedMaterial != null) 
                {
                    _selectedMaterial.IsSelected = true;
                }
                
                CurrentNestChanged();
            }
        }

        /// <summary>
        /// May return null before any material is selected.
        /// </summary>
        public IProductMaterial GetCurrentMaterial()
        {
            return _selectedMaterial;
        }

        /// <summary>
        /// Built lazily from every file of every material, reduced to distinct full paths and each
        /// wrapped in a new UiFile; two materials listing the same project give one entry. The list
        /// is reused until OnFilesCollectionChanged clears it.
        /// </summary>
        public IReadOnlyList<UiFile> AllFiles
        {
            get
            {
                return _allFiles ?? (_allFiles = Materials
                           .SelectMany(m => m.Files)
                           .Select(f => f.FullPath)
                           .Distinct()
                           .Select(f => new UiFile(this, f))
                           .ToList());
            }
        }

        /// <summary>
        /// Unlike SelectedMaterial there is no equality check, so assigning the current file again
        /// still runs ShowContents. The previous file is deselected before the new one is selected.
        /// </summary>
        public UiFile SelectedProjectFile
        {
            get => _selectedProjectFile;

            set
            {
                if (_selectedProjectFile != null)
                {
                    _selectedProjectFile.IsSelected = false;
                }
                
                Set(() => SelectedProjectFile, ref _selectedProjectFile, value);

                if (_selectedProjectFile != null)
                {
                    _selectedProjectFile.IsSelected = true;
                    _selectedProjectFile.ShowContents();
                }
            }
        }

        private RelayCommand _emptySpaceClickedCommand;
        public RelayCommand EmptySpaceClickedCommand => _emptySpaceClickedCommand ?? 
            (_emptySpaceClickedCommand = new RelayCommand(EmptySpaceClicked));

        /// <summary>
        /// Clears the selection of every pattern or nest of the selected file, depending on the
        /// product type; nothing happens when no file is selected.
        /// </summary>
        private void EmptySpaceClicked()
        {
            if (SelectedProjectFile == null)
            {
                return;
            }

            IEnumerable<UiFileItem> items;
            switch (ProductType)
            {
                case ProductType.PatternBased:
                    items = SelectedProjectFile.Patterns;
                    break;
                case ProductType.NestBased:
                    items = SelectedProjectFile.Nests;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            foreach (var child in items)
            {
                child.IsSelected = false;
            }
        }

        private RelayCommand<FileEntryViewMode> _changeViewModeCommand;
        public RelayCommand<FileEntryViewMode> ChangeViewModeCommand => _changeViewModeCommand ??
                                                                          (_changeViewModeCommand =
                                                                              new RelayCommand<FileEntryViewMode>(
                                                                                  ChangeViewMode));

        /// <summary>
        /// Stores the requested mode in the application settings, one setting for pattern products
        /// and one for nest products, so the choice applies to all products of that type; the icon
        /// and tooltip are refreshed afterwards.
        /// </summary>
        private void ChangeViewMode(FileEntryViewMode mode)
        {
            switch (ProductType)
            {
                case ProductType.PatternBased:
                    if (AppSettings.Default.PatternViewMode != mode)
                    {
                        AppSettings.Default.PatternViewMode = mode;
                    }
                    break;
                case ProductType.NestBased:
                    if (AppSettings.Default.NestViewMode != mode)
                    {
                        AppSettings.Default.NestViewMode = mode;
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            RaisePropertyChanged(() => ViewModeImageSource);
            RaisePropertyChanged(() => ViewModeToolTip);
        }

        private RelayCommand _toggleViewModeCommand;
        public RelayCommand ToggleViewModeCommand => _toggleViewModeCommand ?? 
            (_toggleViewModeCommand = new RelayCommand(ToggleViewMode));

        /// <summary>
        /// Flips between Text and SmallImage for this product type's setting; any other stored mode
        /// throws.
        /// </summary>
        private void ToggleViewMode()
        {
            switch (ProductType)
            {
                case ProductType.PatternBased:
                    switch (AppSettings.Default.PatternViewMode)
                    {
                        case FileEntryViewMode.Text:
                            AppSettings.Default.PatternViewMode = FileEntryViewMode.SmallImage;
                            break;
                        case FileEntryViewMode.SmallImage:
                            AppSettings.Default.PatternViewMode = FileEntryViewMode.Text;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
                case ProductType.NestBased:
                    switch (AppSettings.Default.NestViewMode)
                    {
                        case FileEntryViewMode.Text:
                            AppSettings.Default.NestViewMode = FileEntryViewMode.SmallImage;
                            break;
                        case FileEntryViewMode.SmallImage:
                            AppSettings.Default.NestViewMode = FileEntryViewMode.Text;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            RaisePropertyChanged(() => ViewModeImageSource);
            RaisePropertyChanged(() => ViewModeToolTip);
        }

        /// <summary>
        /// Shows the mode a click would switch to: Text mode shows the split view icon and
        /// SmallImage mode the text view icon, both at 16 by 16.
        /// </summary>
        public ImageSource ViewModeImageSource
        {
            get
            {
                FileEntryViewMode mode;
                switch (ProductType)
                {
                    case ProductType.PatternBased:
                        mode = AppSettings.Default.PatternViewMode;
                        break;
                    case ProductType.NestBased:
                        mode = AppSettings.Default.NestViewMode;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                switch (mode)
                {
                    case FileEntryViewMode.Text:
                        return (ImageSource)BindImageExtension.Get("SplitView", 16, 16, null);
                    case FileEntryViewMode.SmallImage:
                        return (ImageSource)BindImageExtension.Get("TextView", 16, 16, null);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Like the icon, the tooltip names the view the toggle leads to, not the current one.
        /// </summary>
        public string ViewModeToolTip
        {
            get
            {
                FileEntryViewMode mode;
                switch (ProductType)
                {
                    case ProductType.PatternBased:
                        mode = AppSettings.Default.PatternViewMode;
                        break;
                    case ProductType.NestBased:
                        mode = AppSettings.Default.NestViewMode;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                switch (mode)
                {
                    case FileEntryViewMode.Text:
                        return Resources.ToolTipImageView;
                    case FileEntryViewMode.SmallImage:
                        return Resources.ToolTipTextView;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private RelayCommand _addFilesCommand;
        public RelayCommand AddFilesCommand => _addFilesCommand ?? 
            (_addFilesCommand = new RelayCommand(AddFiles));

        /// <summary>
        /// Lets the user pick several .project or .templates files, starting in the configured
        /// pattern folder. Each chosen path that does not begin with that folder's path gets a
        /// warning and is skipped; the rest are wrapped in UiFile, opened and given to the selected
        /// material.
        /// </summary>
        private void AddFiles()
        {
            var fileDialog = new OpenFileDialog
            {
                InitialDirectory = _config.GetConfig().PatternPath,
                Filter = FileUtilities.GetFileExtensionFilters(FileUtilities.AllFilesFilterPlacement.None, true, new Dictionary<string, string[]>
                {
                    { Quaneren.Presentation.Core.Properties.Resources.FileFilterProject, new[] { ".project" } },
                    { Quaneren.Presentation.Core.Properties.Resources.FileFilterTemplates, new[] { ".templates" } },
                }),
                Multiselect = true
            };

            var result = fileDialog.ShowDialog(ApplicationContainer.MainWindow);
            // ShowDialog returns null or false when the dialog is cancelled or closed, so nothing
            // is added.
            if (!result.HasValue || !result.Value)
                return;

            var files = new List<UiFile>();

            foreach (var fileName in fileDialog.FileNames)
            {
                if (!fileName.StartsWith(_config.GetConfig().PatternPath))
                {
                    UniformMessageBox.ShowWarning(ApplicationContainer.MainWindow,
                        string.Format(Resources.FileNotInPatternsFolderWarning, Path.GetFileName(fileName)), 
                        MessageBoxButton.OK);
                    continue;
                }

                var file = new UiFile(this, fileName);
                file.OpenProject();
                files.Add(file);
            }

            SelectedMaterial.AddFiles(files);
        }

        private RelayCommand<UiFile> _removeFileCommand;
        public RelayCommand<UiFile> RemoveFileCommand => _removeFileCommand ?? 
            (_removeFileCommand = new RelayCommand<UiFile>(RemoveFile));

        /// <summary>
        /// The file is removed from every material, not only the selected one, before the file list
        /// is rebuilt.
        /// </summary>
        private void RemoveFile(UiFile file)
        {
            foreach (var material in Materials)
            {
                material.RemoveFile(file);
            }

            OnFilesCollectionChanged();
        }

        private RelayCommand _addSelectedToMaterialCommand;
        public RelayCommand AddSelectedToMaterialCommand => _addSelectedToMaterialCommand ?? 
            (_addSelectedToMaterialCommand = new RelayCommand(AddSelectedToCurrentMaterial));

        /// <summary>
        /// Patterns go through AddPatternsToCurrentMaterial, so the file's template variables also
        /// become properties; nests go straight to the material. An empty selection returns before
        /// DeselectAllItems, leaving the selection as it was.
        /// </summary>
        private void AddSelectedToCurrentMaterial()
        {
            switch (ProductType)
            {
                case ProductType.PatternBased:
                    var selectedPatternList = SelectedPatterns;
                    if (!selectedPatternList.Any())
                    {
                        return;
                    }
                    AddPatternsToCurrentMaterial(selectedPatternList.Select(p => p.Pattern));
                    break;
                case ProductType.NestBased:
                    var selectedNestList = SelectedNests;
                    if (!selectedNestList.Any())
                    {
                        return;
                    }
                    // SelectedNests is empty when no file is selected, so reaching this line means
                    // SelectedProjectFile is set.
                    SelectedMaterial.AddNests(SelectedProjectFile.Path, SelectedProjectFile.Project, selectedNestList.Select(p => p.Nest));
                    break;
            }

            DeselectAllItems();
        }

        private RelayCommand _addAllToCurrentMaterialCommand;
        public RelayCommand AddAllToCurrentMaterialCommand => _addAllToCurrentMaterialCommand ?? 
            (_addAllToCurrentMaterialCommand = new RelayCommand(AddAllToCurrentMaterial));

        /// <summary>
        /// Adds every pattern or nest of the selected file to the selected material, then clears
        /// the selection; files with no items add nothing.
        /// </summary>
        private void AddAllToCurrentMaterial()
        {
            if (SelectedProjectFile == null)
            {
                return;
            }

            switch (ProductType)
            {
                case ProductType.PatternBased:
                    if (SelectedProjectFile.Patterns.Any())
                    {
                        AddPatternsToCurrentMaterial(SelectedProjectFile.Patterns.Select(p => p.Pattern));
                    }
                    break;
                case ProductType.NestBased:
                    if (SelectedProjectFile.Nests.Any())
                    {
                        SelectedMaterial.AddNests(SelectedProjectFile.Path, SelectedProjectFile.Project, SelectedProjectFile.Nests.Select(p => p.Nest));
                    }
                    break;
            }

            DeselectAllItems();
        }

        /// <summary>
        /// Needs a selected file and material. After adding, the file's template variables are
        /// turned into product properties by AddTemplatesProperties.
        /// </summary>
        private void AddPatternsToCurrentMaterial(IEnumerable<Pattern> patterns)
        {
            SelectedMaterial.AddPatterns(SelectedProjectFile.Path, SelectedProjectFile.Project, patterns);
            AddTemplatesProperties(SelectedProjectFile.Path);
        }

        public void DeselectAllItems()
        {
            SelectedProjectFile?.DeselectAll();
        }
        
        public void PatternSelectionChanged()
        {
            RaisePropertyChanged(() => SelectedPatterns);
        }

        public void NestSelectionChanged()
        {
            RaisePropertyChanged(() => SelectedNests);
        }

        /// <summary>
        /// Central change hook used by setters, commands and child objects: it sets the unsaved
        /// flag and refreshes DoneCommand's can-execute state.
        /// </summary>
        public void OnChangesMade()
        {
            _hasChanges = true;
            DoneCommand.RaiseCanExecuteChanged();
        }

        public void OnPropertyChanged(Property property, PropertyChangedType changedType)
        {
            // no direct parent
        }

        /// <summary>
        /// Replaced as a whole by GetTags; AddTag and RemoveProductTag change it in place.
        /// </summary>
        public ObservableCollection<ProductTag> Tags { get; set; }
        private string _tagValue;

        public string TagValue
        {
            get => _tagValue;
            set => Set(() => TagValue, ref _tagValue, value);
        }

        private RelayCommand<KeyEventArgs> _addTagCommand;
        public RelayCommand<KeyEventArgs> AddTagCommand => _addTagCommand ?? 
            (_addTagCommand = new RelayCommand<KeyEventArgs>(AddTag, CanAddTag));
        
        /// <summary>
        /// Adds TagValue as a tag when the key is Return or no key event is given; any other key
        /// returns. The non-blank and no-duplicate rule lives in CanAddTag, which only the command
        /// checks, so a direct call does not apply it.
        /// </summary>
        public void AddTag(KeyEventArgs e)
        {
            if (e != null && e.Key != Key.Return)
            {
                return;
            }

            Tags.Add(new ProductTag(this, TagValue));
            OnChangesMade();
        }

        /// <summary>
        /// Blank text is refused and names are compared exactly, so "Red" is refused when "Red"
        /// exists, while "red" is accepted.
        /// </summary>
        private bool CanAddTag(KeyEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(TagValue))
            {
                return false;
            }

            return !Tags.Any(t => t.Name == TagValue);
        }

        public void RemoveProductTag(ProductTag tag)
        {
            Tags.Remove(tag);
            OnChangesMade();
        }

        /// <summary>
        /// Parts are not trimmed or filtered, so "a, b" gives tags "a" and " b", and "a,,b" gives
        /// an empty tag between them.
        /// </summary>
        private void GetTags(string tags)
        {
            Tags = new ObservableCollection<ProductTag>();

            if (string.IsNullOrWhiteSpace(tags))
            {
                return;
            }

            foreach (var tag in tags.Split(','))
            {
                Tags.Add(new ProductTag(this, tag));
            }
        }
        
        private RelayCommand _addMaterialCommand;
        public RelayCommand AddMaterialCommand => _addMaterialCommand ?? (_addMaterialCommand = new RelayCommand(AddMaterial));

        /// <summary>
        /// Names the material from a resource prefix plus the count after adding, so the third
        /// material gets prefix and "3". The new material receives an entry for each file already
        /// in AllFiles, so all materials list the same files, and it becomes the selected material.
        /// </summary>
        public void AddMaterial()
        {
            var material = new Material(this, $"{Resources.CsvHeaderMaterial}{Materials.Count + 1}");
            material.Files.AddRange(AllFiles.Select(f => new MaterialFile(material, f.Path, f.Project)));

            Materials.Add(material);
            
            SelectedMaterial = Materials[Materials.Count - 1];

            RaisePropertyChanged(() => MaterialCount);

            OnChangesMade();
        }
        
        private RelayCommand<Material> _deleteMaterialCommand;
        public RelayCommand<Material> DeleteMaterialCommand => _deleteMaterialCommand ?? (_deleteMaterialCommand =
            new RelayCommand<Material>(DeleteMaterial, CanRemoveMaterial));

        /// <summary>
        /// Issues about patterns or nests missing from this material are removed first. The last
        /// remaining material is emptied instead of removed, so a product keeps at least one
        /// material. If the deleted material was selected, selection moves to the material now at
        /// its index or to the last one; deleting index 2 of 3 selects the new last, index 1.
        /// </summary>
        public void DeleteMaterial(Material material)
        {
            if (!Materials.Contains(material))
                return;

            IssueController?.RequestIssueRemoval(i => IsIssueWithMaterial(i, material));

            if (Materials.Count == 1)
            {
                material.RemoveAllItems();
                CurrentNestChanged();
                return;
            }

            // Compared by reference; a deleted material that was not selected leaves the selection
            // as it was.
            var wasSelectedMaterial = ObjectExtensions.References(material, SelectedMaterial);
            var index = wasSelectedMaterial ? Materials.IndexOf(material) : -1;

            Materials.Remove(material);

            if (index != -1)
            {
                SelectedMaterial = index < Materials.Count - 1 ? Materials[index] : Materials.Last();
            }

            DeleteMaterialCommand.RaiseCanExecuteChanged();
            CurrentNestChanged();
        }

        /// <summary>
        /// Checks only membership; the case of a single remaining material is handled inside
        /// DeleteMaterial.
        /// </summary>
        private bool CanRemoveMaterial(Material material)
        {
            return Materials.Contains(material);
        }

        private RelayCommand _toggleProductBinCommand;
        public RelayCommand ToggleProductBinCommand => _toggleProductBinCommand ?? (_toggleProductBinCommand = new RelayCommand(ToggleBin));
        /// <summary>
        /// Removes the first bin property if there is one, otherwise adds an empty one; HasBin is
        /// computed, so it is raised by hand.
        /// </summary>
        public void ToggleBin()
        {
            var productBin = Properties.FirstOrDefault(p => p is ProductBinProperty);

            if (productBin != null)
            {
                Properties.Remove(productBin);
            }
            else
            {
                Properties.Add(new ProductBinProperty(new WorkflowProductBin(), this));
            }

            RaisePropertyChanged(() => HasBin);
            OnChangesMade();
        }

        public bool HasBin => Properties.Any(p => p is ProductBinProperty);

        private RelayCommand _refreshTemplatesVariablesCommand;

        public RelayCommand RefreshTemplatesVariablesCommand => _refreshTemplatesVariablesCommand ??
            (_refreshTemplatesVariablesCommand = new RelayCommand(RefreshTemplatesVariables, CanRefreshTemplatesVariables));

        /// <summary>
        /// Adds properties for new variables from every file with template data, then drops
        /// template-variable properties whose Columns is empty.
        /// </summary>
        private void RefreshTemplatesVariables()
        {
            foreach (var file in AllFiles.Where(f => f.HasTemplateData))
            {
                AddTemplatesProperties(file.Path);
            }

            // remove not existing ones
            foreach (var property in Properties.OfType<TemplatesVariableProperty>().ToList())
            {
                if (!property.Columns.Any())
                {
                    // The loop walks a ToList copy, so removing from Properties here does not
                    // disturb the enumeration.
                    RemoveProperty(property);
                }
            }
        }

        private bool CanRefreshTemplatesVariables()
        {
            return AllFiles.Any(f => f.HasTemplateData);
        }

        /// <summary>
        /// Only missing-pattern and missing-nest issues can match, and only by the current
        /// ProductId and the material's name.
        /// </summary>
        private bool IsIssueWithMaterial(Issue issue, Material material)
        {
            switch (issue)
            {
                case PatternMissingIssue patternIssue:
                    return patternIssue.ProductId == ProductId && patternIssue.MaterialName == material.Name;
                case NestMissingIssue nestIssue:
                    return nestIssue.ProductId == ProductId && nestIssue.MaterialName == material.Name;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Computed from Materials; AddMaterial raises its change by hand because adding a material
        /// does not do so here.
        /// </summary>
        public int MaterialCount => Materials.Count;

        /// <summary>
        /// Copy of the configuration's list of names, replaced whenever the shared configuration
        /// reports a change.
        /// </summary>
        private List<string> _columnConfigurationList ;

        public List<string> ColumnConfigurationList => _columnConfigurationList;

        private string _selectedColumnConfig;

        /// <summary>
        /// A new value is not checked against the list; every property and material is told to
        /// update its columns, which ends in OnChangesMade.
        /// </summary>
        public string SelectedColumnConfig
        {
            get => _selectedColumnConfig;
            set
            {
                if (value != SelectedColumnConfig)
                {
                    _selectedColumnConfig = value;
                    RaisePropertyChanged(() => SelectedColumnConfig);
                    UpdateColumnConfigurationForAllProperties();
                }
            }
        }

        /// <summary>
        /// Reloads the names when the shared column configurations change and clears the selection
        /// if its name has gone. SaveProduct and EditColumns then refuse until a configuration is
        /// picked, while GetColumnConfiguration falls back to the default. The product is marked
        /// changed even when its own selection was kept.
        /// </summary>
        private void ColumnConfigurationChanged(object sender, EventArgs eventArgs)
        {
            var oldSelection = _selectedColumnConfig;
            _columnConfigurationList = new List<string>(_config.GetConfig().ColumnConfigurationList);
            if (!_columnConfigurationList.Contains(oldSelection))
            {
                _selectedColumnConfig = null;
            }

            RaisePropertyChanged(() => ColumnConfigurationList);
            RaisePropertyChanged(() => SelectedColumnConfig);

            OnChangesMade();
        }

        // applies to Properties (all product based), not other materials, nests, patterns
        public int GetProductPropertiesCountInCsv()
        {
            // Counts only properties with ReadFromOrder set.
            var count = Properties.Count<Property>(property => property.ReadFromOrder);

            return count;
        }

        /// <summary>
        /// A property already in the collection is ignored, and the product is not marked changed.
        /// </summary>
        public void AddProperty(Property property)
        {
            if (Properties.Contains(property))
            {
                return;
            }

            Properties.Add(property);

            OnChangesMade();
        }

        public void RemoveProperty(Property property)
        {
            if (!Properties.Contains(property))
            {
                return;
            }

            Properties.Remove(property);

            OnChangesMade();
        }
        
        private RelayCommand _closeProductCommand;
        public RelayCommand CloseProductCommand => _closeProductCommand ?? (_closeProductCommand = new RelayCommand(CloseProduct));

        /// <summary>
        /// Without unsaved changes the editor closes at once. Otherwise Save closes only when
        /// SaveProduct succeeds, Don't Save closes and drops the in-memory edits, and Cancel keeps
        /// the product open.
        /// </summary>
        private void CloseProduct()
        {
            if (_hasChanges)
            {
                var result = UnsavedChangesWindow.ShowDialog(Resources.ChangesWereMadeToProduct, Resources.ProductLc,
                    ApplicationContainer.MainWindow, false, out _);

                switch (result)
                {
                    case UnsavedProjectAction.Save:
                        // Circumvents changing to material nest list when saving fails. 
                        if (!SaveProduct())
                        {
                            return;
                        }
                        break;
                    case UnsavedProjectAction.DontSave:
                        break;
                    case UnsavedProjectAction.Cancel:
                        return;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            
            // Clearing the parent's current product with NotSelected is what closes this editor.
            _parent.SetCurrentProduct(null, Mode.NotSelected);
        }

        private RelayCommand _editColumnsCommand;

        public RelayCommand EditColumnsCommand => _editColumnsCommand ?? 
                                                   (_editColumnsCommand = new RelayCommand(EditColumns));

        /// <summary>
        /// Requires a selected column configuration. A true dialog result sets the flag directly
        /// rather than through OnChangesMade, so DoneCommand is refreshed explicitly below.
        /// </summary>
        private void EditColumns()
        {
            if (string.IsNullOrWhiteSpace(SelectedColumnConfig))
            {
                UniformMessageBox.ShowWarning(Resources.NoColumnConfigSelectedWarning, MessageBoxButton.OK);
                return;
            }

            if (ColumnAssignmentDialog.ShowDialog(this, false))
            {
                _hasChanges = true;
            }

            DoneCommand.RaiseCanExecuteChanged();
        }

        private RelayCommand _saveProductCommand;
        public RelayCommand DoneCommand => _saveProductCommand ?? 
            (_saveProductCommand = new RelayCommand(Done));

        private void Done()
        {
            if (SaveProduct())
                _parent.SetCurrentProduct(null, Mode.NotSelected);
        }

        /// <summary>
        /// Checks run in order: product name, column configuration, then column assignment. With
        /// unassigned properties the user may stop there, or open the assignment dialog with true;
        /// cancelling it or leaving issues unresolved aborts with an error. Every failure shows a
        /// message and returns false with nothing written, and callers use the result to decide
        /// whether to close.
        /// </summary>
        public bool SaveProduct()
        {
            if (string.IsNullOrWhiteSpace(ProductName))
            {
                UniformMessageBox.ShowError(Resources.NoProductNameWarning, MessageBoxButton.OK);
                return false;
            }

            if (string.IsNullOrWhiteSpace(SelectedColumnConfig))
            {
                UniformMessageBox.ShowError(Resources.NoColumnConfigSelectedWarning, MessageBoxButton.OK);
                return false;
            }

            if (ColumnAssignmentDialog.CheckForColumnAssignmentIssues(this))
            {
                if (UniformMessageBox.ShowWarning(Resources.PropertiesNotAssignedToColumnsWarning, MessageBoxButton.YesNo) ==
                    MessageBoxResult.No)
                {
                    return false;
                }

                if (!ColumnAssignmentDialog.ShowDialog(this, true))
                {
                    UniformMessageBox.ShowError(Resources.NotAllColumnsValidError, MessageBoxButton.OK);
                    return false;
                }

                if (ColumnAssignmentDialog.CheckForColumnAssignmentIssues(this))
                {
                    UniformMessageBox.ShowError(Resources.NotAllColumnsAssignedError, MessageBoxButton.OK);
                    return false;
                }
            }

            var productImmutable = GetImmutable();

            // The file path is derived from the id, so a renamed product is written to a new file.
            var path = ProjectUtilities.GetProductPath(productImmutable.ProductId);

            // The old file at the same path is moved aside before writing and restored if Save
            // fails, so the previously saved product is kept.
            var backupPath = path + ".bak";
            // A leftover backup is removed first, because File.Move throws when its destination
            // already exists.
            FileUtilities.DeleteFile(backupPath);

            try
            {
                if (File.Exists(path))
                {
                    // A failed move, for example a locked file, is reported and the save stops
                    // before anything is written.
                    File.Move(path, backupPath);
                }
            }
            catch (Exception ex)
            {
                UniformMessageBox.ShowError(ex.Message);
                return false;
            }

            // When writing fails, the partly written file is deleted and the backup moved back;
            // for a product with no earlier file there is nothing to restore.
            if (!WorkflowProduct.Save(path, productImmutable))
            {
                if (File.Exists(backupPath))
                {
                    FileUtilities.DeleteFile(path);
                    File.Move(backupPath, path);
                }

                return false;
            }

            // After a successful write the backup is no longer needed.
            FileUtilities.DeleteFile(backupPath);

            // if user renamed product, delete the old one
            if (!string.IsNullOrEmpty(_originalProductId) && _originalProductId != productImmutable.ProductId)
            {
                var originalPath = ProjectUtilities.GetProductPath(_originalProductId);
                // File.Delete does nothing when the old file does not exist.
                File.Delete(originalPath);
            }

            _hasChanges = false;
            DoneCommand.RaiseCanExecuteChanged();

            // The saved snapshot goes to the issue controller, which is then dropped; the setter
            // also passes null to every material.
            IssueController?.ResolvedAllIssues(productImmutable);
            IssueController = null;

            return true;
        }
        
        private RelayCommand _packageProductOptionsCommand;
        public RelayCommand PackageProductOptionsCommand => _packageProductOptionsCommand ?? 
            (_packageProductOptionsCommand = new RelayCommand(PackageProductOptions));

        /// <summary>
        /// Only tells the user the path the product will be saved to, derived from the current id.
        /// </summary>
        private void PackageProductOptions()
        {
            UniformMessageBox.ShowInformation(ApplicationContainer.MainWindow,
                string.Format(Resources.ProductWillBeSavedToPath, ProjectUtilities.GetProductPath(ProductId)));
        }

        /// <summary>
        /// Returns the proposed name, or adds " 1", " 2" and so on to it until no other material
        /// uses it; skipMaterial is left out so a material keeps its own name. Proposing "Steel"
        /// while "Steel" and "Steel 1" exist gives "Steel 2".
        /// </summary>
        public string CheckNewMaterialNameUniqueness(string proposedName, Material skipMaterial)
        {
            var newName = proposedName;

            var materialNames = Materials.Except(new[] {skipMaterial}).Select(m => m.Name).ToList();
            var i = 1;

            while (materialNames.Any(n => n == newName))
            {
                newName = $"{proposedName} {i++}";
            }

            return newName;
        }

        /// <summary>
        /// Returns null when no configurations exist. The fallback writes the default name into the
        /// field without raising SelectedColumnConfig or marking the product changed.
        /// </summary>
        public ColumnConfiguration GetColumnConfiguration()
        {
            if (!_config.GetConfig().HasColumnConfigurations)
            {
                return null;
            }

            // if the configuration has been deleted while still selected, fallback to the default
            if (String.IsNullOrWhiteSpace(_selectedColumnConfig)
                || _config.GetConfig().GetColumnConfiguration(_selectedColumnConfig) == null)
            {
                _selectedColumnConfig = _config.GetConfig().DefaultColumnConfiguration.Name;
                return _config.GetConfig().DefaultColumnConfiguration;
            }

            return _config.GetConfig().GetColumnConfiguration(_selectedColumnConfig);
        }

        /// <summary>
        /// Each product property and each material is told that the column configuration changed,
        /// then the product is marked changed.
        /// </summary>
        public void UpdateColumnConfigurationForAllProperties()
        {
            foreach (var property in Properties)
            {
                property.ColumnConfigurationChanged();
            }

            foreach (var material in Materials)
            {
                material.UpdateColumnConfigurationForAllProperties();
            }

            OnChangesMade();
        }

        /// <summary>
        /// Collects the patterns of the given file held by every material other than the selected
        /// one; with a single material the list is empty.
        /// </summary>
        public List<PatternInfo> GetFilePatternsFromOtherMaterials(string filePath)
        {
            var patternsInfo = new List<PatternInfo>();

            foreach (var material in Materials)
            {
                if (material != SelectedMaterial)
                {
                    patternsInfo.AddRange(material.GetPatternList(filePath));
                }
            }

            return patternsInfo;
        }

        /// <summary>
        /// Same as GetFilePatternsFromOtherMaterials, for nests.
        /// </summary>
        public List<NestInfo> GetFileNestsFromOtherMaterials(string filePath)
        {
            var patternsInfo = new List<NestInfo>();

            foreach (var material in Materials)
            {
                if (material != SelectedMaterial)
                {
                    patternsInfo.AddRange(material.GetNestList(filePath));
                }
            }

            return patternsInfo;
        }

        /// <summary>
        /// Index and name of the selected material, or null when none is selected.
        /// </summary>
        public MaterialInfo GetMaterialInfoCurrentNest()
        {
            if (SelectedMaterial == null)
            {
                return null;
            }

            return new MaterialInfo(Materials.IndexOf(SelectedMaterial), SelectedMaterial.Name);
        }

        /// <summary>
        /// Searches materials in list order and returns the first one holding a pattern with both
        /// the given name and path, or null if none does.
        /// </summary>
        public MaterialInfo GetMaterialInfo(string path, string patternName)
        {
            for (var i = 0; i < Materials.Count; i++)
            {
                var material = Materials[i];
                foreach (var pattern in material.Patterns.Where(pattern => pattern.Name == patternName))
                {
                    if (pattern.Path == path)
                    {
                        return new MaterialInfo(i, material.Name);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// An index outside the list is ignored. The pattern is found by name only; when none
        /// matches, the material's selected pattern is left as it is.
        /// </summary>
        public void SetCurrentMaterial(MaterialInfo info)
        {
            if (info.Index >= 0 && info.Index < Materials.Count)
            {
                var material = Materials[info.Index];
                SelectedMaterial = material;
                var pattern = SelectedMaterial.Patterns.FirstOrDefault(x => x.Name == info.PatternName);
                if (pattern != null)
                {
                    SelectedMaterial.SelectedPattern = pattern;
                }
            }
        }
        public IProducts GetParent()
        {
            return _parent;
        }

        /// <summary>
        /// Returns a copy, so callers may iterate it while Properties is changed.
        /// </summary>
        public IEnumerable<Property> GetProperties()
        {
            return new List<Property>(Properties);
        }

        /// <summary>
        /// Called after the selected material or its contents change; refreshes the shown file and
        /// marks the product changed.
        /// </summary>
        public void CurrentNestChanged()
        {
            SelectedProjectFile?.ShowContents();

            OnChangesMade();
        }

        /// <summary>
        /// The setter hands the controller to every current material as well, so issues can be
        /// reported and resolved there.
        /// </summary>
        public IIssueController IssueController
        {
            get => _issueController;

            set
            {
                _issueController = value;

                foreach (var material in Materials)
                {
                    material.IssueController = value;
                }
            }
        }

        private IIssueController _issueController;

        /// <summary>
        /// Inverse of GetTemplatesVariableProperty for the three template column types; any other
        /// type throws, so AddTemplatesProperties passes only properties filtered to those three
        /// types.
        /// </summary>
        private static ValueType GetTemplatesVariableValueTypeFromColumnType(ColumnType columnType)
        {
            switch (columnType)
            {
                case ColumnType.TemplatesLengthVariableColumn:
                    return ValueType.Length;
                case ColumnType.TemplatesAngleVariableColumn:
                    return ValueType.Angle;
                case ColumnType.TemplatesStringVariableColumn:
                    return ValueType.Text;
                default:
                    throw new ArgumentOutOfRangeException(nameof(columnType), columnType, null);
            }
        }

        /// <summary>
        /// Length, angle and text variables each become a property whose ColumnItem is named after
        /// the variable.
        /// </summary>
        private TemplatesVariableProperty GetTemplatesVariableProperty(Variable variable)
        {
            switch (variable.Type)
            {
                case ValueType.Length:
                    return new TemplatesLengthVariableProperty(new ColumnItem(variable.Name, ColumnType.TemplatesLengthVariableColumn), this);
                case ValueType.Angle:
                    return new TemplatesAngleVariableProperty(new ColumnItem(variable.Name, ColumnType.TemplatesAngleVariableColumn), this);
                case ValueType.Text:
                    return new TemplatesStringVariableProperty(new ColumnItem(variable.Name, ColumnType.TemplatesStringVariableColumn), this);
                case ValueType.Constant:
                case ValueType.Measured:
                case ValueType.Tool:
                    // Constant, measured and tool variables have no matching column type, so
                    // they never become properties; the caller skips the null.
                    return null;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Reads the file's variables and, for each basic-data variable, either skips it because a
        /// template property of that name exists, or creates and adds a new property. The existing
        /// properties are a snapshot taken before the loop, and properties of other column types
        /// are not compared, so a same-named property of another type does not block adding.
        /// </summary>
        public void AddTemplatesProperties(string projectFilePath)
        {
            var variables = TemplatesEngineFileUtility.ExtractVariables(projectFilePath, true);
            var templatesProperties = GetProperties().Where(p =>
                p.ColumnType == ColumnType.TemplatesAngleVariableColumn
                || p.ColumnType == ColumnType.TemplatesLengthVariableColumn
                || p.ColumnType == ColumnType.TemplatesStringVariableColumn).ToList();
            var columnConfiguration = GetColumnConfiguration();

            foreach (var variable in variables.BasicData)
            {
                var property = templatesProperties.FirstOrDefault(p => p.Name == variable.Name);
                if (property != null)
                {
                    // A length property named "W" meeting a text variable "W" gives a warning, and
                    // the existing property is kept unchanged.
                    if (variable.Type !=
                        GetTemplatesVariableValueTypeFromColumnType(property.ColumnType))
                    {
                        UniformMessageBox.ShowWarning(string.Format(Resources.VariableConflictMessage, projectFilePath), MessageBoxButton.OK);
                    }
                    continue;
                }

                var newProperty = GetTemplatesVariableProperty(variable);
                if (newProperty == null)
                {
                    continue;
                }

                // When no column configuration exists at all, GetColumnConfiguration returns null,
                // so this lookup would throw; a new variable already has its own name as column,
                // which is set again here when a column of that name and group exists.
                if (columnConfiguration.ColumnItems.FirstOrDefault(i =>
                        i.ColumnName == newProperty.Name && i.ColumnGroup == newProperty.ColumnType) != null)
                {
                    // The column is set to the variable's name only when the configuration has a
                    // column of that name in the matching group.
                    newProperty.Column = newProperty.Name;
                }

                AddProperty(newProperty);
            }
        }
    }
}
