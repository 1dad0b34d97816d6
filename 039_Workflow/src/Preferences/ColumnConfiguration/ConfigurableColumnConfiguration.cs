/*
 * Holds an editable column configuration, built either from an existing immutable
 * ColumnConfiguration (edit mode) or empty (add mode). Each instance creates its own fixed set of
 * column type objects, and every ColumnItem refers to one of them, so items of the same type share
 * an instance. Header names come from typed text, the clipboard, or the first line of a CSV order
 * file, and each new name becomes a NotAssigned item. Validity is recomputed on each read of
 * Errors, so every edit raises change notifications for the validity properties. As the
 * IColumnList owner, it answers the lookups and performs the inserts, deletes and reselections
 * that ColumnItem requests; ToImmutable turns the result back into data.
 */
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Presentation.Core.MarkupExtensions;
using GalaSoft.MvvmLight.CommandWpf;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Unity;
using Workflow.Composition;
using Workflow.Data.Configuration;
using Workflow.Data.FileSource;
using Workflow.Preferences.ColumnConfiguration.Interfaces;
using static Workflow.Preferences.ColumnConfiguration.ColumnConfigurationDialogContext;

namespace Workflow.Preferences.ColumnConfiguration
{
    [Obfuscation(Exclude = true)]
    public class ConfigurableColumnConfiguration : ObservableObject, IColumnList
    {     
        /// <summary>
        /// One instance per column type, created by CreateColumnTypes and handed out by
        /// GetColumnConfigType; items and lookups compare these instances with ==.
        /// </summary>
        private ColumnNotAssigned _notAssigned;
        private ProductIdColumn _productIdColumn;
        private RequiredProductPropertyColumn _requiredProductPropertyColumn;
        private ProductBinPropertyColumn _productBinPropertyColumn;
        private MaterialIdPropertyColumn _materialIdPropertyColumn;
        private PatternRotationalPropertyColumn _patternRotationalPropertyColumn;
        private TemplatesLengthVariableColumn _templatesLengthVariableColumn;
        private TemplatesAngleVariableColumn _templatesAngleVariableColumn;
        private TemplatesStringVariableColumn _templatesStringVariableColumn;
        private TextReplacementColumn _textReplacementColumn;

        private string _name;
        private string _columnHeaders;
        public ObservableCollection<ColumnItem> ColumnItems { get; } = new ObservableCollection<ColumnItem>();

        private ColumnItem _selectedColumn;
        private ColumnConfigType _selectedColumnType;

        /// <summary>
        /// CreateColumnTypes must run before the loop, because GetColumnConfigType returns these
        /// fields and would otherwise return null types.
        /// </summary>
        public ConfigurableColumnConfiguration(Data.Configuration.ColumnConfiguration columnConfig)
        {
            this.Mode = EditMode.Edit;
            _name = columnConfig.Name;
            this.IsDefault = columnConfig.IsDefault;

            CreateColumnTypes();

            foreach (var column in columnConfig.ColumnItems)
            {
                var type = this.GetColumnConfigType(column.ColumnGroup);
                this.ColumnItems.Add(new ColumnItem(this, column.ColumnName, type));
            }
        }

        /// <summary>
        /// Add mode starts with a blank name and no columns, so Errors initially reports the
        /// missing name, too few columns and no product-id column.
        /// </summary>
        public ConfigurableColumnConfiguration()
        {
            this.Mode = EditMode.Add;
            _name = "";
            this.IsDefault = false;
            CreateColumnTypes();
        }

        /// <summary>
        /// The ColumnTypes list fixes the order in which types are exposed, with NotAssigned last;
        /// this order differs from both the field order and the mapping order below.
        /// </summary>
        private void CreateColumnTypes()
        {
            _notAssigned = new ColumnNotAssigned();
            _productIdColumn = new ProductIdColumn();
            _requiredProductPropertyColumn = new RequiredProductPropertyColumn();
            _productBinPropertyColumn = new ProductBinPropertyColumn();
            _materialIdPropertyColumn = new MaterialIdPropertyColumn();
            _patternRotationalPropertyColumn = new PatternRotationalPropertyColumn();
            _templatesLengthVariableColumn = new TemplatesLengthVariableColumn();
            _templatesAngleVariableColumn = new TemplatesAngleVariableColumn();
            _templatesStringVariableColumn = new TemplatesStringVariableColumn();
            _textReplacementColumn = new TextReplacementColumn();

            this.ColumnTypes = new List<ColumnConfigType> 
            { 
                _productIdColumn,
                _requiredProductPropertyColumn,
                _productBinPropertyColumn,
                _materialIdPropertyColumn,
                _patternRotationalPropertyColumn,
                _textReplacementColumn,
                _templatesLengthVariableColumn,
                _templatesAngleVariableColumn,
                _templatesStringVariableColumn,
                _notAssigned
            };

        }

        /// <summary>
        /// Maps the stored enum to this object's shared instance; for example,
        /// OptionalProductBinColumn maps to the product bin instance, and any value not listed
        /// falls back to NotAssigned.
        /// </summary>
        public ColumnConfigType GetColumnConfigType(Data.Configuration.ColumnType columnType)
        {
            switch (columnType)
            {
                case Data.Configuration.ColumnType.NotAssigned:
                    return _notAssigned;
                case Data.Configuration.ColumnType.ProductIdColumn:
                    return _productIdColumn;
                case Data.Configuration.ColumnType.RequiredProductPropertyColumn:
                    return _requiredProductPropertyColumn;
                case Data.Configuration.ColumnType.OptionalProductBinColumn:
                    return _productBinPropertyColumn;
                case Data.Configuration.ColumnType.PatternRotationalParameterColumn:
                    return _patternRotationalPropertyColumn;
                case Data.Configuration.ColumnType.MaterialIdColumn:
                    return _materialIdPropertyColumn;
                case Data.Configuration.ColumnType.TemplatesLengthVariableColumn:
                    return _templatesLengthVariableColumn;
                case Data.Configuration.ColumnType.TemplatesAngleVariableColumn:
                    return _templatesAngleVariableColumn;
                case Data.Configuration.ColumnType.TemplatesStringVariableColumn:
                    return _templatesStringVariableColumn;
                case Data.Configuration.ColumnType.TextReplacementColumn:
                    return _textReplacementColumn;
                default:
                    return _notAssigned;
            }
        }

        /// <summary>
        /// Each item is converted back to its name and enum type; validity is not checked here, so
        /// callers consult IsValidColumnConfiguration first.
        /// </summary>
        public Data.Configuration.ColumnConfiguration ToImmutable()
        {
            var colItems = this.ColumnItems.Select(c => new Workflow.Data.Configuration.ColumnItem(c.ColumnName, c.ColumnType.ColumnType));
            return new Workflow.Data.Configuration.ColumnConfiguration(Name, this.IsDefault, colItems);
        }

        public List<ColumnConfigType> ColumnTypes { get; private set; }

        public ColumnConfigurationDialogContext.EditMode Mode { get; }

        /// <summary>
        /// Errors depends on Name, so all three derived validity properties are re-raised alongside
        /// it.
        /// </summary>
        public string Name
        {
            get => _name;
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged(() => this.Name);
                    RaisePropertyChanged(() => this.IsValidColumnConfiguration);
                    RaisePropertyChanged(() => this.ConfigurationRequirementsIcon);
                    RaisePropertyChanged(() => this.Errors);
                }
            }
        }

        public bool IsDefault { get; }

        public string ColumnHeaders
        {
            get => _columnHeaders;
            set => Set(() => ColumnHeaders, ref _columnHeaders, value);
        }

        /// <summary>
        /// Enumerates Errors on every read; it is valid only when no rule yields a message.
        /// </summary>
        public bool IsValidColumnConfiguration => !this.Errors.Any();

        /// <summary>
        /// Chooses the checkmark or warning image at 16 by 16 from the same validity test.
        /// </summary>
        public ImageSource ConfigurationRequirementsIcon
        {
            get
            {
                return (ImageSource)BindImageExtension.Get(
                    this.IsValidColumnConfiguration ? "Checkmark" : "Warning",
                    16,
                    16,
                    null);
            }
        }

        /// <summary>
        /// An iterator that re-checks all four rules on each enumeration. Example: name "A" with
        /// two NotAssigned columns yields too few columns (2 is below 3), no product id (count 0 is
        /// not 1) and not all assigned.
        /// </summary>
        public IEnumerable<string> Errors
        {
            get
            {
                if (string.IsNullOrWhiteSpace(this.Name))
                {
                    yield return Properties.Resources.ColumnConfigErrorNoName;
                }

                if (ColumnItems == null || ColumnItems.Count < 3)
                {
                    yield return Properties.Resources.ColumnConfigErrorNotEnoughColumns;
                }

                if (this.GetTypeCount(Data.Configuration.ColumnType.ProductIdColumn) != 1)
                {
                    yield return Properties.Resources.ColumnConfigErrorNeedOneProductId;
                }

                if (this.GetTypeCount(Data.Configuration.ColumnType.NotAssigned) > 0)
                {
                    yield return Properties.Resources.ColumnConfigErrorNotAllAssigned;
                }
            }
        }

        /// <summary>
        /// Selecting a column pulls its type into SelectedColumnType (null when cleared); because
        /// that type then matches the item's, nothing is pushed back to the item.
        /// </summary>
        public ColumnItem SelectedColumn
        {
            get { return _selectedColumn; }
            set
            {
                if (!ReferenceEquals(_selectedColumn, value))
                {
                    _selectedColumn = value;
                    RaisePropertyChanged(() => this.ColumnHeaders);
                    this.SelectedColumnType = _selectedColumn?.ColumnType;
                    RaisePropertyChanged(() => this.SelectedColumn);
                }
            }
        }

        /// <summary>
        /// A type picked for the selected item is forwarded to the item's own setter, which may
        /// warn, select a different item or insert a duplicate instead of changing. The validity
        /// properties are refreshed afterwards either way.
        /// </summary>
        public ColumnConfigType SelectedColumnType
        {
            get { return _selectedColumnType; }
            set
            {
                Set(() => this.SelectedColumnType, ref _selectedColumnType, value);
                if (_selectedColumnType != null
                    && SelectedColumn != null
                    && SelectedColumn.ColumnType != _selectedColumnType)
                {
                    SelectedColumn.ColumnType = _selectedColumnType;
                    ColumnItemChanged(this.SelectedColumn);
                }

            }
        }

        /// <summary>
        /// Compares the enum held by each item's type, so it counts items rather than distinct
        /// names.
        /// </summary>
        private int GetTypeCount(Data.Configuration.ColumnType columnType)
        {
            return this.ColumnItems.Count(x => x.ColumnType.ColumnType == columnType);
        }

        /// <summary>
        /// Exact, case-sensitive comparison of the name as passed in.
        /// </summary>
        private int GetDuplicateColumnCount(string column)
        {
            return this.ColumnItems.Count(x => x.ColumnName == column);
        }

        private RelayCommand _createHeadersFromClipboardCommand;
        public RelayCommand CreateHeadersFromClipboardCommand
        {
            get
            {
                return _createHeadersFromClipboardCommand
                    ?? (_createHeadersFromClipboardCommand = new RelayCommand(AddHeadersFromClipboard, CanAddHeadersFromClipboard));
            }
        }

        /// <summary>
        /// The text is trimmed and split on tabs and commas, so both a copied spreadsheet row and a
        /// comma-separated line produce one header per cell.
        /// </summary>
        private void AddHeadersFromClipboard()
        {
            if (!Clipboard.ContainsText()) return;
            IDataObject data = Clipboard.GetDataObject();
            var text = data?.GetData(DataFormats.Text)?.ToString().Trim();
            if (string.IsNullOrWhiteSpace(text)) return;
            
            this.ParseInput(text, '\t', ',');
        }

        private bool CanAddHeadersFromClipboard()
        {
            if (!Clipboard.ContainsText()) return false;
            IDataObject data = Clipboard.GetDataObject();
            if (data == null) return false;
            return !String.IsNullOrWhiteSpace(data.GetDataPresent(DataFormats.Text).ToString());
        }

        private RelayCommand _addHeadersCommand;
        public RelayCommand AddHeadersCommand
        {
            get
            {
                return _addHeadersCommand
                    ?? (_addHeadersCommand = new RelayCommand(AddHeaders, CanAddHeaders));
            }
        }

        /// <summary>
        /// Text with a comma is split on tabs and commas; otherwise it is split on spaces, so "Id
        /// Name Qty" gives three headers and a name containing a space can only be entered with
        /// commas. The input box is cleared afterwards.
        /// </summary>
        private void AddHeaders()
        {
            if (this.ColumnHeaders.Contains(","))
            {
                ParseInput(this.ColumnHeaders, '\t', ',');
            }
            else
            {
                ParseInput(this.ColumnHeaders, ' ');
            }

            this.ColumnHeaders = "";
        }

        /// <summary>
        /// Also guards AddHeaders against a null or blank ColumnHeaders.
        /// </summary>
        private bool CanAddHeaders()
        {
            return !string.IsNullOrWhiteSpace(this.ColumnHeaders);
        }

        private RelayCommand _readFromOrderCommand;
        public RelayCommand ReadFromOrderCommand
        {
            get
            {
                return _readFromOrderCommand
                    ?? (_readFromOrderCommand = new RelayCommand(ReadFromOrder));
            }
        }

        /// <summary>
        /// Only the first line of the chosen CSV is read and split on commas. The dialog opens in
        /// the configured order path when that path is valid.
        /// </summary>
        private void ReadFromOrder()
        {
            var ofd = new OpenFileDialog
            {
                Filter = FileUtilities.GetFileExtensionFilters(
                    FileUtilities.AllFilesFilterPlacement.Second,
                    false,
                    new Dictionary<string, string[]> {{ Properties.Resources.CommaSeparatedValues, new[] {".csv"} }})
            };

            var configFileSource = ApplicationContainer.Default.Resolve<ConfigFileSource>();
            if (configFileSource.GetConfig().IsOrderPathValid())
                ofd.InitialDirectory = configFileSource.GetConfig().OrderPath;

            if (ofd.ShowDialog() != true) return;

            // Any exception ends the command silently, leaving whatever columns were already
            // added.
            try
            {
                // Opened for reading, sharing with other processes, with three tries, 100 apart,
                // so a file held by another process is retried before giving up.
                var stream = FileUtilities.CallabexOpenStream(ofd.FileName, FileMode.Open, FileAccess.Read,
                   FileShare.ReadWrite, 3, 100);

                // When the stream could not be opened after the retries, nothing is added.
                if (stream.Success)
                {
                    using (var reader = new StreamReader(stream.Stream))
                    {
                        // Gets the first line from order csv
                        var headers = reader.ReadLine();
                        if (string.IsNullOrEmpty(headers))
                        {
                            stream.Dispose();
                            return;
                        }

                        ParseInput(headers, ',');
                    }
                    stream.Dispose();
            }
            }
            catch
            {
            }
        }

        /// <summary>
        /// RemoveEmptyEntries drops the gaps from consecutive delimiters, so "A,,B" yields A and B.
        /// Every new header is added as NotAssigned, so Errors keeps reporting unassigned columns
        /// until the user picks a type for each. Notifications are raised once, after all headers
        /// are added.
        /// </summary>
        private void ParseInput(string input, params char[] delimiters)
        {
            string[] headers = input.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
            
            foreach (var header in headers)
            {
                if (GetDuplicateColumnCount(header) == 0)
                {
                    this.ColumnItems.Add(new ColumnItem(this, header.Trim(), this.GetColumnConfigType(Data.Configuration.ColumnType.NotAssigned)));
                }
            }

            RaisePropertyChanged(() => this.IsValidColumnConfiguration);
            RaisePropertyChanged(() => this.ConfigurationRequirementsIcon);
            RaisePropertyChanged(() => this.Errors);
        }

        /// <summary>
        /// Removing an item that is not in the list changes nothing, but the validity notifications
        /// are still raised.
        /// </summary>
        public void DeleteColumn(ColumnItem column)
        {
            this.ColumnItems.Remove(column);
            RaisePropertyChanged(() => this.IsValidColumnConfiguration);
            RaisePropertyChanged(() => this.ConfigurationRequirementsIcon);
            RaisePropertyChanged(() => this.Errors);
        }

        /// <summary>
        /// Called after an item's type was set through SelectedColumnType, so counts such as
        /// product-id and NotAssigned are re-evaluated by the view.
        /// </summary>
        public void ColumnItemChanged(ColumnItem column)
        {
            RaisePropertyChanged(() => this.IsValidColumnConfiguration);
            RaisePropertyChanged(() => this.ConfigurationRequirementsIcon);
            RaisePropertyChanged(() => this.Errors);
        }

        /// <summary>
        /// Tests the instance type rather than the enum, and includes the item that is asking.
        /// </summary>
        public bool HasProductIdColumn()
        {
            return this.ColumnItems.FirstOrDefault(c => c.ColumnType is ProductIdColumn) != null;
        }

        /// <summary>
        /// Returns the first item matching both name and type instance, or null if there is none;
        /// ColumnItem and AddDuplicateColumnWithAdditionalType use it to avoid identical pairs.
        /// </summary>
        public ColumnItem GetColumn(string column, ColumnConfigType type)
        {
            return this.ColumnItems.FirstOrDefault(c => c.ColumnName == column && c.ColumnType == type);
        }


        public void SelectColumn(ColumnItem item)
        {
            this.SelectedColumn = item;
        }

        /// <summary>
        /// The selection is reset at ApplicationIdle priority, so it runs only after the current
        /// property change has finished processing and is not overwritten by it.
        /// </summary>
        public void SelectColumnType(ColumnConfigType type)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.SelectedColumnType = type;
            }), System.Windows.Threading.DispatcherPriority.ApplicationIdle, new object[] { });
            
        }

        public bool ColumnExists(string column, ColumnConfigType type)
        {
            return this.ColumnItems.FirstOrDefault(c => c.ColumnName == column && c.ColumnType == type) != null;
        }

        /// <summary>
        /// Example: an original at index 2 gets its copy at index 3, and selecting the copy moves
        /// SelectedColumnType to newType while the original keeps its type. If the original is not
        /// in the list, IndexOf gives -1 and the copy is inserted at index 0.
        /// </summary>
        public void AddDuplicateColumnWithAdditionalType(ColumnItem originalItem, ColumnConfigType newType)
        {
            // Duplicate column/header and set type to selected type
            var existingColumn = this.GetColumn(originalItem.ColumnName, newType);
            if (existingColumn != null)
            {
                this.SelectedColumn = existingColumn;
                return;
            }
            
            int insertAt = this.ColumnItems.IndexOf(originalItem) + 1;
            var item = new ColumnItem(this, originalItem.ColumnName, newType);
 
            this.ColumnItems.Insert(insertAt, item);
            this.SelectedColumn = item;
        }
    }
}
