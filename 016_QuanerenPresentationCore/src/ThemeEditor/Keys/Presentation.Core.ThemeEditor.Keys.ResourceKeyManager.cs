/*
 * Manages the theme editor's editable resource keys. At construction it reflects over each
 * eligible container type's public static properties, building one observable item list per type
 * and one sorted, distinct category list shared by all types. SelectedContainerType chooses which
 * list the filtered and grouped view, the editing properties and the commands act on. The view
 * fills SelectedContainerItems and then calls OnSelectionChanged, which sets which of name,
 * identifier and category can be edited and re-raises their notifications. Edits are validated
 * before being written to the selected items, and commands add, remove or export keys and raise
 * events asking the view to expand groups, focus or select text.
 */
using ActiproSoftware.Windows.Extensions;
using Quaneren.Core;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.GroupDescriptions;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace Quaneren.Presentation.Core.ThemeEditor.Keys
{
    /// <summary>
    /// View model behind the resource key editor, with selection-driven editing, search, grouping
    /// and file generation.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ResourceKeyManager : ObservableObject, IExpandablePropertyGroupEvents
    {
        /// <summary>
        /// Matches any run of characters that is not an ASCII letter, digit or underscore, so any
        /// match means rejection: "Key_1" passes, while "Key 1" and "Ké" fail.
        /// </summary>
        public static readonly string ResourceKeyNameRegexString = "[^a-zA-Z0-9_]+";

        /// <summary>
        /// One item collection per container type; the key set is fixed in the constructor, and
        /// only the collections' contents change afterwards.
        /// </summary>
        private readonly Dictionary<Type, ObservableCollection<ResourceKeyContainerItem>> _containerDictionary;
        /// <summary>
        /// Filled by the view and read here; the delete path also removes from it, and the enabled
        /// flags only follow it when OnSelectionChanged is called.
        /// </summary>
        private readonly List<ResourceKeyContainerItem> _selectedContainerItems = new List<ResourceKeyContainerItem>();
        private readonly ObservableCollection<string> _categories = new ObservableCollection<string>();
        /// <summary>
        /// When true, a renamed or newly added key gets its name copied into its identifier.
        /// </summary>
        private bool _useNameForIdentifier = true;
        /// <summary>
        /// When true, a new key's name starts with the category of the last selected item.
        /// </summary>
        private bool _prefixCategoryToName = true;

        private Type _selectedContainerType;

        private ICollectionView _containerItemsView;
        private string _searchString;
        private ResourceKeySearchByOption _selectedSearchByOption;
        private RelayCommand _clearSearchCommand;
        private RelayCommand<bool> _expandAllCategoriesCommand;

        private bool _isResourceKeyNameEnabled;
        private bool _isResourceKeyIdentifierEnabled;
        private string _resourceKeyCategory;
        private bool _isResourceKeyCategoryEnabled;
        private ICollectionView _categoriesView;
        private RelayCommand _addNewResourceKeyCommand;
        private RelayCommand _removeSelectedContainerItemsCommand;
        private RelayCommand<KeyEventArgs> _removeSelectedContainerItemsFromKeyCommand;
        private RelayCommand _generateResourceKeyFileCommand;


        /// <summary>
        /// Builds the dictionary, chooses an initial type, then fills the items and categories; the
        /// build steps need the dictionary's keys to exist first.
        /// </summary>
        public ResourceKeyManager()
        {
            // Only container types whose full name starts with "Quaneren" get an entry; types with
            // a null FullName are skipped before the prefix test, so StartsWith is never called on
            // null.
            _containerDictionary = ThemeEditorManager
                .ContainerTypes
                .Where(t => t.FullName != null && t.FullName.StartsWith("Quaneren"))
                .ToDictionary(
                    t => t,
                    t => new ObservableCollection<ResourceKeyContainerItem>());

            // Throwing here means no instance exists with an empty dictionary, so the indexing by
            // _selectedContainerType further down has a key to find.
            if (_containerDictionary.Count == 0) {
                throw new ArgumentException(string.Format("There are no resource key containers."));
            }

            // The first key in the dictionary's enumeration becomes the initial selection.
            _selectedContainerType = _containerDictionary.Keys.First();

            BuildContainerItems();

            BuildCategories();
        }


        /// <summary>
        /// Returns the first open ThemeEditorWindow, or null if none is open; every message box in
        /// this class uses it as its owner.
        /// </summary>
        public static Window ThemeEditorWindow
        {
            get
            {
                return Application.Current.Windows.OfType<ThemeEditorWindow>().FirstOrDefault();
            }
        }


        public Dictionary<Type, ObservableCollection<ResourceKeyContainerItem>> ContainerDictionary
        {
            get { return _containerDictionary; }
        }

        public IEnumerable<Type> ContainerTypes
        {
            get { return _containerDictionary.Keys; }
        }

        public Type SelectedContainerType
        {
            get { return _selectedContainerType; }
            set
            {
                // Set returns true only when the value actually changes; clearing the cached view
                // then makes the next ContainerItemsView read build a view over the new type's
                // collection.
                if (Set(() => SelectedContainerType, ref _selectedContainerType, value))
                {
                    RaisePropertyChanged(() => ContainerItems);
                    ContainerItemsView = null;
                }
            }
        }

        /// <summary>
        /// Creates one item per public static property of each container type and appends it to
        /// that type's collection.
        /// </summary>
        private void BuildContainerItems()
        {
            foreach (var kv in _containerDictionary)
            {
                var items = kv.Key
                    .GetProperties(BindingFlags.Public | BindingFlags.Static)
                    .Select(i => new ResourceKeyContainerItem(this, i))
                    .ToList();

                // This reads the collection through the indexer rather than assigning a key, so
                // the dictionary is not modified while it is being enumerated.
                _containerDictionary[kv.Key].AddRange(items);
            }
        }

        /// <summary>
        /// Categories are collected across all container types, not just the selected one, with
        /// blank values dropped, duplicates removed and sorting done by the default string
        /// comparer.
        /// </summary>
        private void BuildCategories()
        {
            var categories = _containerDictionary
                .SelectMany(i => i.Key.GetProperties(
                    BindingFlags.Public | BindingFlags.Static))
                .Select(p => ResourceKeyContainerItem.GetCategory(p))
                .Where(c => !string.IsNullOrWhiteSpace(c))
                .Distinct()
                .OrderBy(c => c);

            // Clearing first lets the method be run again without duplicating entries.
            _categories.Clear();
            _categories.AddRange(categories);
        }

        public ObservableCollection<ResourceKeyContainerItem> ContainerItems
        {
            get { return _containerDictionary[_selectedContainerType]; }
        }

        public List<ResourceKeyContainerItem> SelectedContainerItems
        {
            get { return _selectedContainerItems; }
        }

        /// <summary>
        /// Returns the category shared by every selected item, or "" when they differ or nothing is
        /// selected; e.g. {"Brushes","Brushes"} gives "Brushes" and {"Brushes","Fonts"} gives "".
        /// </summary>
        private string GetCommonCategoryFromSelectedItems()
        {
            var cats = _selectedContainerItems
                .Select(i => i.Category)
                .Distinct().ToList();

            if (cats.Count != 1)
            {
                return "";
            }

            return cats[0];
        }

        /// <summary>
        /// Called by the view after it changes SelectedContainerItems. None selected disables all
        /// editing, one enables all of it, and several allow only the category to be edited.
        /// </summary>
        public void OnSelectionChanged()
        {
            switch (_selectedContainerItems.Count)
            {
                case 0:
                    IsResourceKeyNameEnabled = false;
                    IsResourceKeyIdentifierEnabled = false;
                    IsResourceKeyCategoryEnabled = false;
                    // Writing the field through Set skips the ResourceKeyCategory setter, whose
                    // validation rejects "" and which would also push the value onto the selected
                    // items.
                    Set(() => ResourceKeyCategory, ref _resourceKeyCategory, "");
                    break;

                case 1:
                    IsResourceKeyNameEnabled = true;
                    IsResourceKeyIdentifierEnabled = true;
                    IsResourceKeyCategoryEnabled = true;
                    Set(() => ResourceKeyCategory, ref _resourceKeyCategory,
                        _selectedContainerItems[0].Category);
                    break;

                // Name and identifier must stay unique per item, so with several selected only the
                // shared category, or a blank, is shown and edited.
                default:
                    IsResourceKeyNameEnabled = false;
                    IsResourceKeyIdentifierEnabled = false;
                    IsResourceKeyCategoryEnabled = true;
                    Set(() => ResourceKeyCategory, ref _resourceKeyCategory,
                        GetCommonCategoryFromSelectedItems());
                    break;
            }

            // Force updates.
            RaisePropertyChanged(() => ResourceKeyName);
            RaisePropertyChanged(() => ResourceKeyIdentifier);
            RemoveSelectedContainerItemsCommand.RaiseCanExecuteChanged();
            RemoveSelectedContainerItemsFromKeyCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The default view belongs to the collection, so it is reused when a type is reselected;
        /// each setup step checks for existing filter, sort and group settings so they are not
        /// added twice.
        /// </summary>
        private ICollectionView GetContainerItemsView()
        {
            if (_selectedContainerType == null)
            {
                return null;
            }

            var view = CollectionViewSource.GetDefaultView(_containerDictionary[_selectedContainerType]);

            if (view.Filter == null)
            {
                // The closure reads _searchString and _selectedSearchByOption when it runs, so
                // calling Refresh after either changes re-applies the current search.
                view.Filter = i =>
                {
                    if (string.IsNullOrWhiteSpace(_searchString))
                    {
                        return true;
                    }

                    var item = (ResourceKeyContainerItem)i;

                    switch (_selectedSearchByOption)
                    {
                        case ResourceKeySearchByOption.Name:
                            // This is a case-insensitive substring match; e.g. "bru" matches a
                            // name of "AccentBrush".
                            return item.Name.ToLower().Contains(_searchString.ToLower());
                        case ResourceKeySearchByOption.Identifier:
                            return item.Identifier.ToLower().Contains(_searchString.ToLower());
                    }

                    // Any other search option keeps every item.
                    return true;
                };
            }

            if (view.CanSort && view.SortDescriptions.Count == 0)
            {
                view.SortDescriptions.Add(
                    new SortDescription("Name", ListSortDirection.Ascending));
            }

            if (view.CanGroup && view.GroupDescriptions.Count == 0)
            {
                // Items are grouped by their Category property, and this manager is passed to the
                // group description.
                view.GroupDescriptions.Add(
                    new DataContextPropertyGroupDescription("Category", this));
            }

            return view;
        }

        public ICollectionView ContainerItemsView
        {
            // The view is built on first read and again after SelectedContainerType clears it.
            get { return _containerItemsView ?? (_containerItemsView = GetContainerItemsView()); }
            private set
            {
                Set(() => ContainerItemsView, ref _containerItemsView, value);
            }
        }

        public string SearchString
        {
            get { return _searchString; }

            set
            {
                // Only a real change refreshes the filter and re-evaluates whether the clear
                // command is available.
                if (Set(() => SearchString, ref _searchString, value))
                {
                    ClearSearchCommand.RaiseCanExecuteChanged();
                    ContainerItemsView.Refresh();
                }
            }
        }

        /// <summary>
        /// The two search modes, in the order they are offered.
        /// </summary>
        public IEnumerable<ResourceKeySearchByOption> SearchByOptions
        {
            get
            {
                yield return ResourceKeySearchByOption.Name;
                yield return ResourceKeySearchByOption.Identifier;
            }
        }

        public ResourceKeySearchByOption SelectedSearchByOption
        {
            get { return _selectedSearchByOption; }
            set
            {
                if (Set(() => SelectedSearchByOption, ref _selectedSearchByOption, value))
                {
                    ContainerItemsView.Refresh();
                }
            }
        }

        private void ClearSearch()
        {
            SearchString = "";
        }

        /// <summary>
        /// A whitespace-only search counts as empty, which matches how the filter treats it.
        /// </summary>
        private bool CanClearSearch()
        {
            return !string.IsNullOrWhiteSpace(_searchString);
        }

        public RelayCommand ClearSearchCommand
        {
            get
            {
                return _clearSearchCommand ?? (_clearSearchCommand =
                   new RelayCommand(ClearSearch, CanClearSearch, false));
            }
        }

        /// <summary>
        /// Raised so the view can expand or collapse every category group at once.
        /// </summary>
        public event EventHandler<ExpandPropertyGroupsEventArgs> ExpandPropertyGroups;
        private void OnExpandPropertyGroups(bool state)
        {
            ExpandPropertyGroups?.Invoke(this, new ExpandPropertyGroupsEventArgs(state));
        }

        private void ExpandAllCategories(bool state)
        {
            if (!CanExpandAllCategories(state))
            {
                return;
            }

            OnExpandPropertyGroups(state);
        }

        /// <summary>
        /// The state argument is ignored; expanding or collapsing is allowed whenever the current
        /// type has items.
        /// </summary>
        private bool CanExpandAllCategories(bool state)
        {
            return ContainerItems.Count > 0;
        }

        public RelayCommand<bool> ExpandAllCategoriesCommand
        {
            get
            {
                return _expandAllCategoriesCommand ?? (_expandAllCategoriesCommand =
                    new RelayCommand<bool>(ExpandAllCategories, CanExpandAllCategories, false));
            }
        }



        /// <summary>
        /// Checks run in order: blank, bad character, leading digit, duplicate name within the
        /// selected type only. Each failure shows an error and re-raises ResourceKeyName so the
        /// bound editor goes back to the stored name; e.g. "9Lives" fails the digit check.
        /// </summary>
        private bool ValidateResourceKeyName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                UniformMessageBox.ShowError(ThemeEditorWindow, "Empty value not allowed.");
                RaisePropertyChanged(() => ResourceKeyName);
                return false;
            }

            var r = new Regex(ResourceKeyNameRegexString);

            if (r.IsMatch(name))
            {
                UniformMessageBox.ShowError(ThemeEditorWindow,
                    "Sorry no spaces, punctuation or symbols are allowed in key names.\n" +
                    "Only alpha-numberic and underscore are allowed.");
                RaisePropertyChanged(() => ResourceKeyName);
                return false;
            }

            // Indexing name[0] is safe because blank input was rejected above.
            if (Char.IsDigit(name[0]))
            {
                UniformMessageBox.ShowError(ThemeEditorWindow,
                    "Resource key names can not start with a digit, must be a letter.");
                RaisePropertyChanged(() => ResourceKeyName);
                return false;
            }

            // The comparison is case-sensitive, so "Accent" and "accent" can both exist.
            if (_containerDictionary[_selectedContainerType].Any(i => i.Name == name))
            {
                UniformMessageBox.ShowError(ThemeEditorWindow,
                    "Name already exists. Names must be unique.");
                RaisePropertyChanged(() => ResourceKeyName);
                return false;
            }

            return true;
        }

        public string ResourceKeyName
        {
            get
            {
                if (_selectedContainerItems.Count != 1)
                {
                    return "";
                }

                return _selectedContainerItems[0].Name;
            }

            set
            {
                // Same name.
                if (_selectedContainerItems.Count != 1 ||
                    _selectedContainerItems[0].Name == value)
                {
                    return;
                }

                if (!ValidateResourceKeyName(value))
                {
                    return;
                }

                _selectedContainerItems[0].Name = value;
                RaisePropertyChanged(() => ResourceKeyName);

                // Auto update only if enabled.
                if (_useNameForIdentifier)
                {
                    // Assigning through the property notifies bindings and skips the write if the
                    // identifier already equals the name.
                    ResourceKeyIdentifier = value;
                }
            }
        }

        public bool IsResourceKeyNameEnabled
        {
            get { return _isResourceKeyNameEnabled; }
            set { Set(() => IsResourceKeyNameEnabled, ref _isResourceKeyNameEnabled, value); }
        }

        public string ResourceKeyIdentifier
        {
            get
            {
                if (_selectedContainerItems.Count != 1)
                {
                    return "";
                }

                return _selectedContainerItems[0].Identifier;
            }

            // Unlike the name, the identifier is not validated; only the single-selection and
            // unchanged-value checks apply.
            set
            {
                if (_selectedContainerItems.Count != 1 ||
                    _selectedContainerItems[0].Identifier == value)
                {
                    return;
                }

                _selectedContainerItems[0].Identifier = value;
                RaisePropertyChanged(() => ResourceKeyIdentifier);
            }
        }

        public bool IsResourceKeyIdentifierEnabled
        {
            get { return _isResourceKeyIdentifierEnabled; }
            set { Set(() => IsResourceKeyIdentifierEnabled,
                    ref _isResourceKeyIdentifierEnabled, value); }
        }

        /// <summary>
        /// A blank category is rejected without a message, unlike a blank name; there is no
        /// uniqueness check because categories are shared among keys.
        /// </summary>
        private bool ValidateResourceKeyCategory(string category)
        {
            if (string.IsNullOrWhiteSpace(category))
            {
                return false;
            }

            var r = new Regex(ResourceKeyNameRegexString);

            if (r.IsMatch(category))
            {
                UniformMessageBox.ShowError(ThemeEditorWindow,
                    "Sorry no spaces, punctuation or symbols are allowed in category.\n" +
                    "Only alpha-numberic and underscore are allowed.");
                RaisePropertyChanged(() => ResourceKeyName);
                return false;
            }

            if (Char.IsDigit(category[0]))
            {
                UniformMessageBox.ShowError(ThemeEditorWindow,
                    "Category can not start with a digit, must be a letter.");
                RaisePropertyChanged(() => ResourceKeyName);
                return false;
            }

            return true;
        }

        public string ResourceKeyCategory
        {
            get
            {
                return _resourceKeyCategory;
            }

            set
            {
                // On rejection the notification makes the bound control read back the stored
                // category.
                if (!ValidateResourceKeyCategory(value))
                {
                    RaisePropertyChanged(() => ResourceKeyCategory);
                    return;
                }

                Set(() => ResourceKeyCategory, ref _resourceKeyCategory, value);

                // Add new categories to category list.
                if (!Categories.Contains(value))
                {
                    Categories.Add(value);
                    CategoriesView.Refresh();
                }

                // Set the category for each selected item.
                foreach (var item in _selectedContainerItems)
                {
                    item.Category = value;
                }

                ContainerItemsView.Refresh();
            }
        }

        public bool IsResourceKeyCategoryEnabled
        {
            get { return _isResourceKeyCategoryEnabled; }
            set
            {
                Set(() => IsResourceKeyCategoryEnabled,
                    ref _isResourceKeyCategoryEnabled, value);
            }
        }

        public ObservableCollection<string> Categories
        {
            get { return _categories; }
        }

        /// <summary>
        /// An empty property path sorts the strings by their own values.
        /// </summary>
        private ICollectionView GetCategoriesView()
        {
            var view = CollectionViewSource.GetDefaultView(_categories);

            if (view.CanSort)
            {
                view.SortDescriptions.Add(
                    new SortDescription("", ListSortDirection.Ascending));
            }

            return view;
        }

        public ICollectionView CategoriesView
        {
            get { return _categoriesView ?? (_categoriesView = GetCategoriesView()); }
        }


        /// <summary>
        /// Iterates over a copy so the loop is not affected if the list changes while IsSelected is
        /// being cleared.
        /// </summary>
        private void DeselectAllItems()
        {
            foreach (var item in _selectedContainerItems.ToList())
            {
                item.IsSelected = false;
            }
        }

        /// <summary>
        /// A new key takes the category of the last selected item, or "None". With prefixing on and
        /// category "Brushes", if GetUniqueName returns "NewName2" the name is "BrushesNewName2"
        /// and the text range (7, 8) is selected, so only the part after the category is
        /// highlighted for editing.
        /// </summary>
        private void AddNewResourceKey()
        {
            var lastItem = _selectedContainerItems.LastOrDefault();

            if (lastItem != null)
            {
                DeselectAllItems();
            }

            var items = _containerDictionary[_selectedContainerType];

            // "None" is also the value that turns off category prefixing in the steps below.
            var category = lastItem != null ? lastItem.Category : "None";

            // GetUniqueName fills the "{0}" in "NewName{0}" so the result differs from the
            // existing names; with prefixing on, names that carry the category prefix are compared
            // without it, so the prefixed name is unique too.
            var nameStr = items
                .Select(i => _prefixCategoryToName && category != "None" && i.Name.StartsWith(category, StringComparison.Ordinal)
                    ? i.Name.Substring(category.Length)
                    : i.Name)
                .GetUniqueName("NewName{0}");

            var name = _prefixCategoryToName && category != "None"
                ? string.Format("{0}{1}", category, nameStr)
                : nameStr;

            // With UseNameForIdentifier off, the new key starts with an empty identifier.
            var identifier = _useNameForIdentifier ? name : "";

            var newItem = new ResourceKeyContainerItem(this, name, identifier, category)
            {
                IsSelected = true
            };

            items.Add(newItem);

            // Focus is requested before the text range so the selection lands in the focused
            // editor.
            OnFocusRequested();

            if (_prefixCategoryToName && category != "None")
            {
                OnSelectTextRequested(category.Length, nameStr.Length);
            }
            else
            {
                OnSelectTextRequested(0, name.Length);
            }
        }

        public RelayCommand AddNewResourceKeyCommand
        {
            get
            {
                return _addNewResourceKeyCommand ?? (_addNewResourceKeyCommand =
                    new RelayCommand(AddNewResourceKey, false));
            }
        }

        public event EventHandler FocusRequested;
        private void OnFocusRequested()
        {
            FocusRequested?.Invoke(this, new FocusTargetEventArgs());
        }

        public event EventHandler SelectTextRequested;
        private void OnSelectTextRequested(int startIndex, int length)
        {
            SelectTextRequested?.Invoke(this, new SelectTextRangeEventArgs(startIndex, length));
        }


        public bool UseNameForIdentifier
        {
            get { return _useNameForIdentifier; }
            set { Set(() => UseNameForIdentifier, ref _useNameForIdentifier, value); }
        }

        public bool PrefixCategoryToName
        {
            get { return _prefixCategoryToName; }
            set { Set(() => PrefixCategoryToName, ref _prefixCategoryToName, value); }
        }


        /// <summary>
        /// Asks for confirmation, then removes every selected item from both the current type's
        /// collection and the selection list, and finally re-raises the editing notifications and
        /// the command states.
        /// </summary>
        private void RemoveSelectedContainerItems()
        {
            if (!CanRemoveSelectedContainerItems())
            {
                return;
            }

            var answer = UniformMessageBox.ShowConfirmation(ThemeEditorWindow,
                "Are you sure you wish to remove the selected resource keys?");

            if (answer != MessageBoxResult.Yes) {
                return;
            }

            // Iterates over a copy because _selectedContainerItems is modified inside the loop.
            foreach (var item in _selectedContainerItems.ToList())
            {
                _containerDictionary[_selectedContainerType].Remove(item);
                _selectedContainerItems.Remove(item);
            }

            RaisePropertyChanged(() => ResourceKeyName);
            RaisePropertyChanged(() => ResourceKeyIdentifier);
            RaisePropertyChanged(() => ResourceKeyCategory);

            RemoveSelectedContainerItemsCommand.RaiseCanExecuteChanged();
            RemoveSelectedContainerItemsFromKeyCommand.RaiseCanExecuteChanged();
            // Generation depends on the collection's count, which removal can bring down to zero.
            GenerateResourceKeyFileCommand.RaiseCanExecuteChanged();
        }

        private bool CanRemoveSelectedContainerItems()
        {
            return _selectedContainerItems.Count > 0;
        }

        public RelayCommand RemoveSelectedContainerItemsCommand
        {
            get
            {
                return _removeSelectedContainerItemsCommand ?? (_removeSelectedContainerItemsCommand =
                    new RelayCommand(RemoveSelectedContainerItems, CanRemoveSelectedContainerItems, false));
            }
        }


        /// <summary>
        /// Keyboard path for removal: it runs only for the Delete key and then goes through the
        /// same confirmation as the button command.
        /// </summary>
        private void RemoveSelectedContainerItemsFromKey(KeyEventArgs e)
        {
            if (!CanRemoveSelectedContainerItemsFromKey(e))
            {
                return;
            }

            RemoveSelectedContainerItems();
        }

        private bool CanRemoveSelectedContainerItemsFromKey(KeyEventArgs e)
        {
            return _selectedContainerItems.Count > 0 && e.Key == Key.Delete;
        }

        public RelayCommand<KeyEventArgs> RemoveSelectedContainerItemsFromKeyCommand
        {
            get
            {
                return _removeSelectedContainerItemsFromKeyCommand ?? (_removeSelectedContainerItemsFromKeyCommand =
                    new RelayCommand<KeyEventArgs>(RemoveSelectedContainerItemsFromKey, CanRemoveSelectedContainerItemsFromKey, false));
            }
        }


        /// <summary>
        /// Shows a save dialog and returns on cancel; otherwise the current type's items, sorted by
        /// name, are written to the chosen file along with the container type.
        /// </summary>
        private void GenerateResourceKeyFile()
        {
            var dialog = new System.Windows.Forms.SaveFileDialog
            {
                Title = "Generate resource keys to file.",
                FileName = "AssetResourceKeys.cs",
                Filter = "C# Code File (*.cs)|*.cs",
                FilterIndex = 1
            };

            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            var items = _containerDictionary[_selectedContainerType]
                .OrderBy(i => i.Name);

            ResourceKeyFileGenerator.GenerateFile(dialog.FileName, _selectedContainerType, items);
        }

        /// <summary>
        /// True whenever the current container type has at least one item.
        /// </summary>
        private bool CanGenerateResourceKeyFile()
        {
            return _containerDictionary[_selectedContainerType].Count > 0;
        }

        public RelayCommand GenerateResourceKeyFileCommand
        {
            get
            {
                return _generateResourceKeyFileCommand ?? (_generateResourceKeyFileCommand =
                   new RelayCommand(GenerateResourceKeyFile, CanGenerateResourceKeyFile, false));
            }
        }
    }
}
