/*
 * Serves as the view model behind the theme editor window. It lets a user browse the resource keys
 * exposed as public static properties of a registered container type, record edits as per-theme
 * ResourceRevision entries, and snoop controls in a running window to find which resource keys
 * they use. Only the selected theme's revision collection is subscribed. Its CollectionChanged
 * handler writes added revisions into the application's resource dictionary and updates the
 * matching ResourceKeyItem, and removing a revision takes its override out again. Switching themes
 * strips the old theme's overrides, rebuilds the items, moves that subscription and reapplies the
 * new theme's revisions. Icon edits follow the same pattern through IconRevisionCollection and the
 * shared BindImageCacher caches, and revisions, presets and icons are saved to or loaded from a
 * revisions archive.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Quaneren.Core;
using Quaneren.Presentation.Core.Clipboard;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Presentation.Core.ThemeEditor.Brushes;
using Quaneren.Presentation.Core.ThemeEditor.Files;
using Quaneren.Presentation.Core.ThemeEditor.Icons;
using Quaneren.Presentation.Core.ThemeEditor.Keys;
using Quaneren.Presentation.Core.ThemeEditor.Preferences;
using Quaneren.Presentation.Core.ThemeEditor.Resources;
using Quaneren.Presentation.Core.ThemeEditor.Revisions;
using Quaneren.Presentation.Core.ThemeEditor.Searches;
using Quaneren.Presentation.Core.ThemeEditor.Swatches;
using GalaSoft.MvvmLight.CommandWpf;
using Microsoft.Win32;
using ActiproSoftware.Windows.Extensions;

namespace Quaneren.Presentation.Core.ThemeEditor
{
	/// <summary>
	/// The theme editor's context.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public class ThemeEditorContext : ObservableObject, ISnoopingPreviewSettings
	{
		#region Properties

		/// <summary>
		/// Browsing preferences passed to every ResourceKeyItem at construction and read by
		/// GetSearchName. The field is replaced only when the preferences dialog returns a non-null
		/// result.
		/// </summary>
		private BrowsingPreferencesDialog _preferences = new();

		/// <summary>
		/// Application whose Resources dictionary receives the revised resources and whose open
		/// windows are offered for snooping.
		/// </summary>
		private readonly Application _application;

		/// <summary>
		/// Context of theme editor.
		/// </summary>
		/// <param name="application">Current application of <see cref="ThemeEditorWindow"/>.</param>
		/// <exception cref="ArgumentNullException"><see cref="application"/> is null.</exception>
		public ThemeEditorContext(Application application)
		{
			// At least one container type is required, because the first one becomes the initial
			// _selectedContainerType and BuildResourceKeyItems reflects over it before the
			// constructor returns.
			if ((ThemeEditorManager.ContainerTypes == null) || (ThemeEditorManager.ContainerTypes.Count == 0))
			{
				throw new ArgumentException("No container types registered in theme editor manager.");
			}

			_application = application ?? throw new ArgumentNullException(nameof(application));
			// Only non-system themes are editable, so revision collections and icon theme lookups
			// are keyed by this filtered list.
			_themes = new ObservableCollection<UniformTheme>(UniformThemeManager.Themes.Where(t => !t.IsSystemTheme));
			_selectedTheme = UniformThemeManager.GetCurrentlyAppliedTheme();
			// Starts on the first registered container type; SelectedContainerType changes it
			// later.
			_selectedContainerType =
				ThemeEditorManager.ContainerTypes.First();
			_resourceRevisions = new ResourceRevisionDictionary();
			// Presets receives the same theme list and the applied theme, and the SelectedTheme
			// setter keeps its CurrentTheme in step.
			_presets = new Presets(_themes, _selectedTheme);
			// Every editable theme gets an empty revision collection up front, so indexing
			// _resourceRevisions by theme elsewhere finds an entry.
			foreach (UniformTheme theme in _themes)
			{
				_resourceRevisions.Add(theme, new ResourceRevisionCollection());
			}
			// Only the selected theme's collection is watched, so only its edits reach application
			// resources. The SelectedTheme setter moves this subscription.
			_resourceRevisions[_selectedTheme].CollectionChanged += ResourceRevisionCollection_CollectionChanged;
			// A single icon revision collection covers all themes; each IconRevision carries its
			// own theme name.
			_iconRevisions = new IconRevisionCollection();
			_iconRevisions.CollectionChanged +=
				IconRevisionCollection_CollectionChanged;
			// Lists the application's open windows that pass IsValidSnoopingWindow. The last one
			// is preselected, or null when none qualifies.
			_snoopingWindowItems.AddRange(_application.Windows.Cast<Window>().Where(IsValidSnoopingWindow)
				.Select(w => new SnoopingWindowItem(this, w)));
			_selectedSnoopingWindowItem = _snoopingWindowItems.LastOrDefault();
			// The items must be built before the category history, because BuildCategoryHistory
			// reads ResourceKeyItems.
			BuildResourceKeyItems();
			BuildCategoryHistory();
		}

		/// <summary>
		/// Excludes windows whose runtime type has a blank full name or a full name starting with
		/// either listed prefix.
		/// </summary>
		private static bool IsValidSnoopingWindow(Window window)
		{
			Type windowType = window.GetType();
			return !string.IsNullOrWhiteSpace(windowType.FullName)
			       && !windowType.FullName.StartsWith("Actipro")
			       && !windowType.FullName.StartsWith("Microsoft")
				;
		}

		/// <inheritdoc />
		public override void Cleanup()
		{
			// Detaches the mouse and key handlers from the selected window, so that window stops
			// calling into this context after cleanup.
			if (_isSnoopingEnabled)
			{
				RegisterSnoopingWindow(_selectedSnoopingWindowItem, false);
			}

			base.Cleanup();
		}

		#endregion

		/// <summary>
		/// The dialog starts from the current preferences, and a null result leaves everything
		/// unchanged. Items are rebuilt because each ResourceKeyItem captures the preferences
		/// object when it is constructed.
		/// </summary>
		private void ShowBrowsingPreferences()
		{
			BrowsingPreferencesDialog? result = BrowsingPreferencesDialog.ShowDialog(_preferences);
			if (result == null)
			{
				return;
			}

			_preferences = result;
			BuildResourceKeyItems();
		}


		/// <summary>
		/// Each command is created lazily on first access and cached in its backing field, so
		/// bindings always get the same instance and RaiseCanExecuteChanged reaches it.
		/// </summary>
		private RelayCommand? _showBrowsingPreferencesCommand;

		/// <summary>
		/// Command to show options.
		/// </summary>
		public RelayCommand ShowBrowsingPreferencesCommand =>
			_showBrowsingPreferencesCommand ??= new RelayCommand(ShowBrowsingPreferences);


		#region Themes

		private readonly ObservableCollection<UniformTheme> _themes;

		/// <summary>
		/// Available themes.
		/// </summary>
		public ObservableCollection<UniformTheme> Themes => _themes;

		#endregion

		#region Application resources

		/// <summary>
		/// Any existing entry under the key is removed first, because ResourceDictionary.Add throws
		/// on a duplicate key. Calling this again for the same key therefore replaces the earlier
		/// override.
		/// </summary>
		private void AddApplicationResource(object key, object resource)
		{
			if (_application.Resources.Contains(key))
			{
				_application.Resources.Remove(key);
			}

			_application.Resources.Add(key, resource);
		}

		/// <summary>
		/// Does nothing when the key is absent, so a revision that was never applied can be removed
		/// without error.
		/// </summary>
		private void RemoveApplicationResource(object key)
		{
			if (_application.Resources.Contains(key))
			{
				_application.Resources.Remove(key);
			}
		}

		/// <summary>
		/// A revision stores its key as a property name string. It is resolved by finding a public
		/// static property of that name on the revision's container type and invoking its getter.
		/// Null comes back when no property matches or its value is not a ResourceKey.
		/// </summary>
		private static ResourceKey? GetResourceKey(ResourceRevision revision)
		{
			PropertyInfo? prop = revision.ContainerType.GetProperties(BindingFlags.Public | BindingFlags.Static)
				.FirstOrDefault(p => p.Name == revision.ResourceKey);
			if (prop == null)
			{
				return null;
			}

			return prop.GetMethod!.Invoke(null, null) as ResourceKey;
		}

		/// <summary>
		/// Reapplies a theme's stored revisions after a theme switch. Revisions whose key cannot be
		/// resolved are skipped. The item with the same key also gets the new value, so the browser
		/// shows the revised resource and not the theme's own.
		/// </summary>
		private void AddRevisionsToResources(ResourceRevisionCollection revisions)
		{
			foreach (ResourceRevision revision in revisions)
			{
				ResourceKey? key = GetResourceKey(revision);
				if (key == null)
				{
					continue;
				}

				AddApplicationResource(key, revision.NewResource);
				ResourceKeyItem? item = _resourceKeyItems.FirstOrDefault(i => i.ResourceKey.References(key));
				if (item != null)
				{
					item.Resource = revision.NewResource;
				}
			}
		}

		/// <summary>
		/// Removes the overrides, so lookups fall back to the theme dictionaries. Items are left
		/// alone because the SelectedTheme setter rebuilds them right after this call.
		/// </summary>
		private void RemoveRevisionsFromResources(ResourceRevisionCollection revisions)
		{
			foreach (ResourceRevision revision in revisions)
			{
				ResourceKey? key = GetResourceKey(revision);
				if (key == null)
				{
					continue;
				}

				RemoveApplicationResource(key);
			}
		}

		#endregion

		#region Resource key items

		/// <summary>
		/// Builds one item per public static property of the selected container type, sorted by
		/// ResourceKeyName. Assigning ResourceKeyItems also drops the cached filtered view.
		/// </summary>
		private void BuildResourceKeyItems()
		{
			var resourceKeyItems = _selectedContainerType.GetProperties(BindingFlags.Public | BindingFlags.Static)
				.Select(i => new ResourceKeyItem(this, _application, i, _presets, _preferences))
				.OrderBy(i => i.ResourceKeyName).ToList();
			ResourceKeyItems = new ReadOnlyCollection<ResourceKeyItem>(resourceKeyItems);
		}

		/// <summary>
		/// Distinct keeps first-seen order, so categories follow the key-name order of the items.
		/// </summary>
		private void BuildCategoryHistory()
		{
			// load an update the category history from the current resource items
			IEnumerable<string> categories = ResourceKeyItems.Where(i => !string.IsNullOrWhiteSpace(i.ResourceKeyCategory))
				.Select(i => i.ResourceKeyCategory).Distinct();
			// The history is cleared first, so categories from a previously selected container
			// type do not linger.
			_searchCategoryHistory.Clear();
			_searchCategoryHistory.AddRange(categories);
		}

		private UniformTheme _selectedTheme;

		/// <summary>
		/// Currently selected theme.
		/// </summary>
		public UniformTheme SelectedTheme
		{
			get => _selectedTheme;
			set
			{
				// Order matters here. CurrentResourceRevisions and the unsubscribe both read
				// _selectedTheme, so they must run before Set overwrites it. Items are rebuilt
				// after the theme change so they pick up the new theme's values, and only then are
				// the new theme's revisions reapplied to them. The setter has no equality check,
				// so assigning the same theme repeats the whole sequence.
				RemoveRevisionsFromResources(CurrentResourceRevisions);
				UniformThemeManager.ChangeApplicationTheme(value);
				BuildResourceKeyItems();
				_resourceRevisions[_selectedTheme].CollectionChanged -= ResourceRevisionCollection_CollectionChanged;
				_resourceRevisions[value].CollectionChanged += ResourceRevisionCollection_CollectionChanged;
				AddRevisionsToResources(ResourceRevisions[value]);
				// Presets added from now on belong to the new theme.
				_presets.CurrentTheme = value;
				Set(() => SelectedTheme, ref _selectedTheme, value);
				// Drops the cached revisions view, so its next read builds a view over the new
				// theme's collection. Set also raises the change notification.
				Set(() => CurrentResourceRevisionsView, ref _currentResourceRevisionsView, null);
			}
		}

		private Type _selectedContainerType;

		/// <summary>
		/// Currently selected container type.
		/// </summary>
		public Type SelectedContainerType
		{
			get => _selectedContainerType;
			set
			{
				// Set runs first so that BuildResourceKeyItems reflects over the new type. The
				// current search string and option are kept and apply to the new items.
				Set(() => SelectedContainerType, ref _selectedContainerType, value);
				BuildResourceKeyItems();
				BuildCategoryHistory();
			}
		}

		private ReadOnlyCollection<ResourceKeyItem>? _resourceKeyItems;

		/// <summary>
		/// All resource key items in current category.
		/// </summary>
		public ReadOnlyCollection<ResourceKeyItem>? ResourceKeyItems
		{
			get => _resourceKeyItems;
			set
			{
				Set(() => ResourceKeyItems, ref _resourceKeyItems, value);
				// Clearing the view forces the getter to build a filtered view over the new
				// collection on its next read. The private setter raises PropertyChanged so
				// bindings re-read it.
				ResourceKeyItemsView = null;
			}
		}

		#endregion

		#region Resource key items view

		/// <summary>
		/// A search code matches when it is a prefix of the brush's lowercased hex code, so a
		/// partial code matches every color that starts with it.
		/// </summary>
		private static bool SearchSolidColorBrushForColorCode(SolidColorBrush brush, IEnumerable<string> codes)
		{
			string code = brush.Color.GetHexCode().ToLower();
			return codes.Any(c => code.StartsWith(c));
		}

		/// <summary>
		/// A gradient matches when any of its stop colors starts with any of the search codes.
		/// </summary>
		private static bool SearchGradientBrushForColorCode(GradientBrush brush, IEnumerable<string> codes)
		{
			IEnumerable<string> gradientStopCodes = brush.GradientStops.Select(s => s.Color.GetHexCode().ToLower());
			return gradientStopCodes.Any(c => codes.Any(c.StartsWith));
		}

		private static bool SearchResourceForColorCode(object resource, string searchString)
		{
			// The search text is split on commas, and each code is trimmed of spaces and
			// lowercased, so "A1, B2" becomes "a1" and "b2". A trailing comma gives an empty code,
			// which every brush matches. Resources that are not solid or gradient brushes never
			// match.
			IEnumerable<string> codes = searchString.Split(',').Select(c => c.Trim(' ').ToLower());
			if ((resource is SolidColorBrush solidColorBrush))
			{
				return SearchSolidColorBrushForColorCode(solidColorBrush, codes);
			}

			if (resource is GradientBrush gradientBrush)
			{
				return SearchGradientBrushForColorCode(gradientBrush, codes);
			}

			return false;
		}

		/// <summary>
		/// The filter reads _searchString and _selectedSearchByOption when it runs, not when it is
		/// created, so calling Refresh after changing either reapplies it. A blank search shows
		/// everything. Key and Category searches match substrings without regard to case, Color
		/// uses prefix matching, and any other option hides every item.
		/// </summary>
		private ICollectionView? GetResourceKeyItemsView()
		{
			if (_resourceKeyItems == null)
			{
				return null;
			}

			// GetDefaultView returns one shared view per collection instance. Rebuilding the items
			// creates a new collection, so the new view starts without the old filter.
			ICollectionView view = CollectionViewSource.GetDefaultView(_resourceKeyItems);
			view.Filter = i =>
			{
				if (string.IsNullOrWhiteSpace(_searchString))
				{
					return true;
				}

				ResourceKeyItem item = (ResourceKeyItem)i;
				switch (_selectedSearchByOption)
				{
					case SearchByOption.Key:
						return item.ResourceKeyName.ToLower().Contains(_searchString.ToLower());
					case SearchByOption.Color:
						return SearchResourceForColorCode(item.Resource, _searchString);
					case SearchByOption.Category:
						return item.ResourceKeyCategory.ToLower().Contains(_searchString.ToLower());
					default:
						return false;
				}
			};
			return view;
		}


		private ICollectionView? _resourceKeyItemsView;

		/// <summary>
		/// The view of all <see cref="ResourceKeyItems"/>.
		/// </summary>

		public ICollectionView? ResourceKeyItemsView
		{
			// Built lazily on first read, and again after ResourceKeyItems is replaced.
			get => _resourceKeyItemsView ??= GetResourceKeyItemsView();
			private set => Set(() => ResourceKeyItemsView, ref _resourceKeyItemsView, value);
		}

		#endregion

		#region Selected resource key item

		private ResourceKeyItem? _selectedResourceKeyItem;

		/// <summary>
		/// Selected resource key item.
		/// </summary>
		public ResourceKeyItem? SelectedResourceKeyItem
		{
			get => _selectedResourceKeyItem;
			set
			{
				// ResourceKeyContent is set to null when the selection is cleared, and is
				// otherwise the editor content for the chosen item. The event is raised only after
				// the content has been updated.
				Set(() => SelectedResourceKeyItem, ref _selectedResourceKeyItem, value);
				ResourceKeyContent = value?.GetResourceContent();
				ApplyRevisionsCommand.RaiseCanExecuteChanged();
				SelectedResourceKeyItemChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Occurs when the value of the <see cref="SelectedResourceKeyItem"/> property changes.
		/// </summary>
		public event EventHandler? SelectedResourceKeyItemChanged;

		/// <summary>
		/// Tracks the multi-selection separately from the single SelectedResourceKeyItem. It
		/// changes only through ResourceKeyItemsSelectionChangedCommand, and the public property
		/// wraps this live list.
		/// </summary>
		private readonly List<ResourceKeyItem> _selectedResourceKeyItems = new();

		/// <summary>
		/// All selected resource key items.
		/// </summary>
		public ReadOnlyCollection<ResourceKeyItem> SelectedResourceKeyItems => _selectedResourceKeyItems.AsReadOnly();

		/// <summary>
		/// Removed items are dropped before added items are appended, so the list mirrors the
		/// control's selection in the order items were picked. Entries that are not ResourceKeyItem
		/// are ignored by OfType.
		/// </summary>
		private void ResourceKeyItemsSelectionChanged(SelectionChangedEventArgs e)
		{
			if (e.Source is ListBox listBox)
			{
				listBox.ScrollIntoView(listBox.SelectedItem);
			}

			foreach (ResourceKeyItem item in e.RemovedItems.OfType<ResourceKeyItem>())
			{
				_selectedResourceKeyItems.Remove(item);
			}

			foreach (ResourceKeyItem item in e.AddedItems.OfType<ResourceKeyItem>())
			{
				_selectedResourceKeyItems.Add(item);
			}

			SelectedResourceKeyItemsChanged?.Invoke(this, EventArgs.Empty);
			// The apply command is enabled only while the multi-selection is non-empty, so it must
			// be re-queried after every change.
			ApplyRevisionsCommand.RaiseCanExecuteChanged();
		}

		private RelayCommand<SelectionChangedEventArgs>? _resourceKeyItemsSelectionChangedCommand;

		/// <summary>
		/// Command when a resource key item is selected.
		/// </summary>
		public RelayCommand<SelectionChangedEventArgs> ResourceKeyItemsSelectionChangedCommand =>
			_resourceKeyItemsSelectionChangedCommand ??= new RelayCommand<SelectionChangedEventArgs>(ResourceKeyItemsSelectionChanged);

		/// <summary>
		/// Occurs when the value of the <see cref="SelectedResourceKeyItems"/> property changes.
		/// </summary>
		public event EventHandler SelectedResourceKeyItemsChanged;

		private RelayCommand? _copySelectedResourceKeyNamesCommand;

		/// <summary>
		/// Command to copy resource key names of selected resource key items.
		/// </summary>
		public RelayCommand CopySelectedResourceKeyNamesCommand => _copySelectedResourceKeyNamesCommand ??=
			new RelayCommand(CopySelectedResourceKeyNames);

		/// <summary>
		/// Copies one key name per line in selection order. An empty selection copies an empty
		/// string.
		/// </summary>
		private void CopySelectedResourceKeyNames()
		{
			StringBuilder sb = new StringBuilder();
			foreach (ResourceKeyItem item in _selectedResourceKeyItems)
			{
				sb.AppendLine(item.ResourceKeyName);
			}

			ClipboardEx.SetText(sb.ToString(), TextDataFormat.UnicodeText);
		}

		/// <summary>
		/// Editor for the selected key. ApplyRevisions asks it for the resource to write to every
		/// compatible selected item.
		/// </summary>
		private IResourceValueProvider? _resourceKeyContent;

		/// <summary>
		/// Selected resource key content.
		/// </summary>
		public IResourceValueProvider? ResourceKeyContent
		{
			get => _resourceKeyContent;
			set => Set(() => ResourceKeyContent, ref _resourceKeyContent, value);
		}

		#endregion

		#region Searching resource key items

		/// <summary>
		/// Each search option keeps its own history, so switching options swaps the combo box items
		/// instead of mixing entries.
		/// </summary>
		private readonly ObservableCollection<string> _searchKeyHistory = new();
		private readonly ObservableCollection<string> _searchColorHistory = new();
		private readonly ObservableCollection<string> _searchCategoryHistory = new();

		/// <summary>
		/// The items for the search combo box.
		/// </summary>
		public ObservableCollection<string> SearchHistory => _selectedSearchByOption switch
		{
			SearchByOption.Key => _searchKeyHistory,
			SearchByOption.FriendlyName => throw new NotSupportedException(),
			SearchByOption.Color => _searchColorHistory,
			SearchByOption.Category => _searchCategoryHistory,
			_ => throw new ArgumentOutOfRangeException()
		};

		private string? _searchString;

		/// <summary>
		/// The search string.
		/// </summary>
		public string? SearchString
		{
			get => _searchString;
			set
			{
				Set(() => SearchString, ref _searchString, value);
				ClearSearchCommand.RaiseCanExecuteChanged();
				// The getter builds the view on first use, so the refresh works before the view
				// has ever been bound.
				ResourceKeyItemsView!.Refresh();
			}
		}

		/// <summary>
		/// All search options.
		/// </summary>
		public IEnumerable<SearchByOption> SearchByOptions
		{
			// Category is offered here but FriendlyName is not; the revision search offers the
			// reverse.
			get
			{
				yield return SearchByOption.Key;
				yield return SearchByOption.Color;
				yield return SearchByOption.Category;
			}
		}

		private SearchByOption _selectedSearchByOption;

		/// <summary>
		/// Currently selected search option.
		/// </summary>
		public SearchByOption SelectedSearchByOption
		{
			get => _selectedSearchByOption;
			set
			{
				Set(() => SelectedSearchByOption, ref _selectedSearchByOption, value);
				// The combo box reads SearchHistory, so it is told to re-read it whenever the
				// option changes.
				RaisePropertyChanged(() => SearchHistory);
				ResourceKeyItemsView!.Refresh();
			}
		}

		private static string GetSolidColorBrushHexCode(SolidColorBrush brush)
		{
			Color c = brush.Color;
			return c.GetHexCode();
		}

		/// <summary>
		/// Joins the stop codes with commas and trims the trailing comma, so two stops give
		/// "c1,c2". That is the format SearchResourceForColorCode splits, so a gradient's own codes
		/// find it again. A gradient with no stops gives an empty string.
		/// </summary>
		private static string GetGradientBrushHexCodes(GradientBrush brush)
		{
			StringBuilder sb = new StringBuilder();
			foreach (GradientStop stop in brush.GradientStops)
			{
				sb.Append(stop.Color.GetHexCode());
				sb.Append(",");
			}

			return sb.ToString().TrimEnd(',');
		}

		/// <summary>
		/// Returns the hex color code of the given resource; otherwise an empty string.
		/// </summary>
		/// <returns>A color code to search for, or empty string.</returns>
		private static string GetColorHexCodeFromResource(object resource)
		{
			if (resource is SolidColorBrush solidColorBrush)
			{
				return GetSolidColorBrushHexCode(solidColorBrush);
			}

			if (resource is GradientBrush gradientBrush)
			{
				return GetGradientBrushHexCodes(gradientBrush);
			}

			return "";
		}

		/// <summary>
		/// Returns the position where the first term in list order that ends the name begins, or -1
		/// when the name ends with none of the terms. Terms are used exactly as split, so a space
		/// after a comma in the preference becomes part of the next term.
		/// </summary>
		private static int GetTermIndexInSearchName(string name, string?[] terms)
		{
			foreach (string? term in terms)
			{
				if (name.EndsWith(term!))
				{
					return name.LastIndexOf(term!, StringComparison.Ordinal);
				}
			}

			return -1;
		}

		/// <summary>
		/// Gets the formatted search name from the given property name.
		/// </summary>
		/// <param name="name">The property name.</param>
		/// <returns>The formatted string.</returns>
		/// <remarks>This will attempt to remove all text at end of search property name if found.  For example, Color.MyBrushBrush would strip Brush.  This uses <see cref="BrowsingPreferencesDialog.SearchNamePropertyTerms"/>
		/// and <see cref="BrowsingPreferencesDialog.RemoveSearchNamePropertyTermCount"/>.</remarks>
		private string GetSearchName(string name)
		{
			// With terms "Brush,Color" and a count of 2, "ButtonBackgroundColorBrush" first loses
			// "Brush" at index 21, giving "ButtonBackgroundColor". It then loses "Color" at index
			// 16, giving "ButtonBackground", and the count stops the loop.
			if (!_preferences.RemoveSearchNamePropertyTerms)
			{
				return name;
			}

			string?[] terms = _preferences.SearchNamePropertyTerms.Split(',');
			int termIndex = GetTermIndexInSearchName(name, terms);
			string searchName = name;

			int termsFound = 0;
			// The condition is greater than zero, so a name that consists of only a term is never
			// stripped to an empty string.
			while (termIndex > 0)
			{
				//we found one term
				searchName = searchName.Substring(0, termIndex);
				// The count is checked only after a term has been removed, so a count of zero or
				// one still strips exactly one term.
				if (++termsFound >= _preferences.RemoveSearchNamePropertyTermCount)
				{
					break;
				}

				termIndex = GetTermIndexInSearchName(searchName, terms);
			}

			return searchName;
		}

		private void AddSearchItem(string item)
		{
			// Blank entries and entries already present are not added. The entry goes into the
			// history of the current search option.
			if (!SearchHistory.Contains(item) && !string.IsNullOrWhiteSpace(item))
			{
				SearchHistory.Add(item);
			}
		}

		/// <summary>
		/// Fills the search box from the selected item, according to the current search option.
		/// </summary>
		private void AddSelectedNameToSearch()
		{
			if (_selectedResourceKeyItem == null)
			{
				return;
			}

			switch (_selectedSearchByOption)
			{
				case SearchByOption.Key:
					// Key searches use the name with its configured suffix terms removed, so
					// related keys sharing the stem also match.
					SearchString = GetSearchName(_selectedResourceKeyItem.ResourceKeyName);
					AddSearchItem(SearchString);
					break;
				case SearchByOption.Color:
					// Color searches use the item's hex code, or its comma-joined gradient stop
					// codes, which the Color filter then matches by prefix.
					SearchString = GetColorHexCodeFromResource(_selectedResourceKeyItem.Resource);
					AddSearchItem(SearchString);
					break;
				case SearchByOption.Category:
					// Category searches are not added to history, because that history is rebuilt
					// from the items' own categories.
					SearchString = _selectedResourceKeyItem.ResourceKeyCategory;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private RelayCommand? _addSelectedNameToSearchCommand;

		/// <summary>
		/// Command to add the selected resource key name to search.
		/// </summary>

		public RelayCommand AddSelectedNameToSearchCommand => _addSelectedNameToSearchCommand ??=
			new RelayCommand(AddSelectedNameToSearch);

		private void ClearSearch()
		{
			// The current text is saved to the history before it is cleared, except for Category
			// searches. AddSearchItem ignores blank text.
			if (_selectedSearchByOption != SearchByOption.Category)
			{
				AddSearchItem(SearchString!);
			}

			// Setting the empty string refreshes the filter and disables the clear command through
			// the SearchString setter.
			SearchString = "";
		}

		private bool CanClearSearch()
		{
			return !string.IsNullOrWhiteSpace(_searchString);
		}

		private RelayCommand? _clearSearchCommand;

		/// <summary>
		/// Command to clear the current search string.
		/// </summary>
		public RelayCommand ClearSearchCommand =>
			_clearSearchCommand ??= new RelayCommand(ClearSearch, CanClearSearch);

		#endregion

		#region Resource revisions

		/// <summary>
		/// Resolves a key from a container type and a property name in the same way as
		/// GetResourceKey(ResourceRevision), for callers that hold only the type and the name.
		/// </summary>
		private static object? GetResourceKeyFromName(Type containerType, string? resourceKeyName)
		{
			PropertyInfo? prop = containerType.GetProperties(BindingFlags.Public | BindingFlags.Static)
				.FirstOrDefault(p => p.Name == resourceKeyName);
			if (prop == null)
			{
				return null;
			}

			return prop.GetMethod!.Invoke(null, null) as ResourceKey;
		}

		/// <summary>
		/// When the revision belongs to the container type on display, the matching item is updated
		/// so the browser and the open editor show the new value, and the item's own key is used
		/// for the application resource. Otherwise the key is resolved by reflection. Revisions
		/// whose key cannot be resolved change nothing.
		/// </summary>
		private void ResourceRevisionCollection_AddAction(IEnumerable<ResourceRevision> revisions)
		{
			foreach (ResourceRevision? revision in revisions)
			{
				ResourceKeyItem? item = revision.ContainerType == _selectedContainerType
					? _resourceKeyItems!.FirstOrDefault(i => i.ResourceKeyName == revision.ResourceKey)
					: null;
				if (item != null)
				{
					item.Resource = revision.NewResource;
					if (item.References(_selectedResourceKeyItem))
					{
						ResourceKeyContent = item.GetResourceContent();
					}

					AddApplicationResource(item.ResourceKey!, revision.NewResource);
					continue;
				}

				object? key = GetResourceKeyFromName(revision.ContainerType, revision.ResourceKey);
				if (key != null)
				{
					AddApplicationResource(key, revision.NewResource);
				}
			}
		}

		/// <summary>
		/// Mirrors the add action. The item gets the revision's OldResource back, and the
		/// application-level override is removed so lookups fall back to the theme's value.
		/// </summary>
		private void ResourceRevisionCollection_RemoveAction(IEnumerable<ResourceRevision> revisions)
		{
			foreach (ResourceRevision? revision in revisions)
			{
				ResourceKeyItem? item = revision.ContainerType == _selectedContainerType
					? _resourceKeyItems!.FirstOrDefault(i => i.ResourceKeyName == revision.ResourceKey)
					: null;
				if (item != null)
				{
					item.Resource = revision.OldResource;
					if (item.References(_selectedResourceKeyItem))
					{
						ResourceKeyContent = _selectedResourceKeyItem!.GetResourceContent();
					}

					RemoveApplicationResource(item.ResourceKey!);
					continue;
				}

				object? key = GetResourceKeyFromName(revision.ContainerType, revision.ResourceKey);
				if (key != null)
				{
					RemoveApplicationResource(key);
				}
			}
		}

		/// <summary>
		/// Add and Remove do their own work and then jump to the shared tail, which re-queries the
		/// save and XAML update commands. Replace, Move and Reset only re-query the commands, so a
		/// Clear leaves the overrides in place. LoadRevisions removes revisions one at a time, and
		/// each removal raises Remove.
		/// </summary>
		private void ResourceRevisionCollection_CollectionChanged(object? sender,
			System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
					ResourceRevisionCollection_AddAction(e.NewItems!.Cast<ResourceRevision>());
					goto case System.Collections.Specialized.NotifyCollectionChangedAction.Replace;
				case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
					ResourceRevisionCollection_RemoveAction(e.OldItems!.Cast<ResourceRevision>());
					goto case System.Collections.Specialized.NotifyCollectionChangedAction.Replace;
				case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
				case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
				case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
					SaveRevisionsCommand.RaiseCanExecuteChanged();
					SaveRevisionsAsCommand.RaiseCanExecuteChanged();
					UpdateThemeXamlFileCommand.RaiseCanExecuteChanged();
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Adds a revision for each multi-selected item whose resource is compatible with the type
		/// of the single selected item being edited. Brush types accept any Brush, and Thickness
		/// and CornerRadius require the same type. Incompatible items are skipped by break, and
		/// compatible ones jump to the shared Unsupported case.
		/// </summary>
		private void ApplyRevisions()
		{
			if (!CanApplyRevisions())
			{
				return;
			}

			foreach (ResourceKeyItem item in _selectedResourceKeyItems)
			{
				switch (_selectedResourceKeyItem!.ResourceType)
				{
					case ResourceType.SolidColorBrush:
					case ResourceType.LinearGradientBrush:
					case ResourceType.RadialGradientBrush:
						if (item.Resource is Brush)
						{
							goto case ResourceType.Unsupported;
						}

						break;
					case ResourceType.Thickness:
						if (item.Resource is Thickness)
						{
							goto case ResourceType.Unsupported;
						}

						break;
					case ResourceType.CornerRadius:
						if (item.Resource is CornerRadius)
						{
							goto case ResourceType.Unsupported;
						}

						break;
					case ResourceType.Unsupported:
						// The content provider is asked again for every item, so each revision
						// gets whatever a separate call returns.
						object? resource = _resourceKeyContent!.GetNewResource();
						ResourceRevision? oldRevision =
							_resourceRevisions[_selectedTheme].FirstOrDefault(c =>
								c.ContainerType == _selectedContainerType && c.ResourceKey == item.ResourceKeyName);
						// An earlier revision of the same key is removed first. That raises
						// Remove, which restores the item and drops the override, so the lookup
						// below sees the theme's value. With an existing revision A to B, applying
						// C yields A to C, not B to C.
						if (oldRevision != null)
						{
							_resourceRevisions[_selectedTheme].Remove(oldRevision);
						}

						object? oldResource = _application.TryFindResource(item.ResourceKey);
						ResourceRevision revision = new ResourceRevision(_selectedContainerType, item.ResourceKeyName, null,
							oldResource, resource);
						// Adding raises the Add action, which writes the new resource into
						// application resources and updates the item.
						_resourceRevisions[_selectedTheme].Add(revision);
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// The apply command is enabled by the multi-selection only; the single selected item is
		/// not checked here.
		/// </summary>
		private bool CanApplyRevisions()
		{
			return _selectedResourceKeyItems.Count > 0;
		}

		private RelayCommand? _applyRevisionsCommand;

		/// <summary>
		/// Command apply revisions to selected resource key.
		/// </summary>
		public RelayCommand ApplyRevisionsCommand =>
			_applyRevisionsCommand ??= new RelayCommand(ApplyRevisions, CanApplyRevisions);

		/// <summary>
		/// Applies the given resource to all selected resource key items.
		/// </summary>
		/// <param name="resource">The resource to apply.</param>
		public void ApplyToSelectedResourceKeys(object resource)
		{
			// Maps the resource's runtime type name to ResourceType without regard to case, so a
			// SolidColorBrush instance selects ResourceType.SolidColorBrush. Only selected items
			// with exactly that type receive it, and all of them share the same resource instance.
			// Existing revisions are replaced with the same remove-then-add sequence as
			// ApplyRevisions.
			if (!CanApplyRevisions())
			{
				return;
			}

			Type resourceKeyItemType = resource.GetType();
			if (!Enum.TryParse(resourceKeyItemType.Name, true, out ResourceType resourceType))
			{
				UniformMessageBox.ShowError("Resource type not supported.");
				return;
			}

			foreach (ResourceKeyItem item in _selectedResourceKeyItems.Where(i => i.ResourceType == resourceType))
			{
				ResourceRevision? oldRevision = _resourceRevisions[_selectedTheme].FirstOrDefault(c =>
					c.ContainerType == _selectedContainerType && c.ResourceKey == item.ResourceKeyName);
				if (oldRevision != null)
				{
					_resourceRevisions[_selectedTheme].Remove(oldRevision);
				}

				object? oldResource = _application.TryFindResource(item.ResourceKey);
				ResourceRevision revision = new ResourceRevision(_selectedContainerType, item.ResourceKeyName, null,
					oldResource, resource);
				_resourceRevisions[_selectedTheme].Add(revision);
			}
		}

		/// <summary>
		/// Holds one revision collection per editable theme, created in the constructor and filled
		/// by edits and loads.
		/// </summary>
		private readonly ResourceRevisionDictionary _resourceRevisions;

		/// <summary>
		/// All resource revisions by theme.
		/// </summary>
		public ResourceRevisionDictionary ResourceRevisions => _resourceRevisions;

		/// <summary>
		/// All currently selected theme's resource revisions.
		/// </summary>
		public ResourceRevisionCollection CurrentResourceRevisions => _resourceRevisions[_selectedTheme];

		private ResourceRevision? _selectedResourceRevision;

		/// <summary>
		/// Selected resource revision.
		/// </summary>
		public ResourceRevision? SelectedResourceRevision
		{
			get => _selectedResourceRevision;
			set => Set(() => SelectedResourceRevision, ref _selectedResourceRevision, value);
		}

		/// <summary>
		/// Cleared by the SelectedTheme setter, so the view always wraps the selected theme's
		/// collection.
		/// </summary>
		private ICollectionView? _currentResourceRevisionsView;

		/// <summary>
		/// Returns null until resource key items exist. The filter reads the revision search text
		/// and option at evaluation time. Key and FriendlyName match substrings without regard to
		/// case, Color prefix-matches the revision's new resource, and any other option hides every
		/// revision.
		/// </summary>
		private ICollectionView? GetCurrentResourceRevisionsView()
		{
			if (_resourceKeyItems == null)
			{
				return null;
			}

			ICollectionView view = CollectionViewSource.GetDefaultView(CurrentResourceRevisions);
			view.Filter = i =>
			{
				if (string.IsNullOrWhiteSpace(_searchRevisionsString))
				{
					return true;
				}

				ResourceRevision item = (ResourceRevision)i;
				switch (_selectedRevisionSearchByOption)
				{
					case SearchByOption.Key:
						return item.ResourceKey.ToLower().Contains(_searchRevisionsString.ToLower());
					case SearchByOption.FriendlyName:
						return item.ResourceKeyFriendlyName.ToLower().Contains(_searchRevisionsString.ToLower());
					case SearchByOption.Color:
						return SearchResourceForColorCode(item.NewResource, _searchRevisionsString);
					default:
						return false;
				}
			};
			return view;
		}

		/// <summary>
		/// View of current revision collection.
		/// </summary>
		public ICollectionView? CurrentResourceRevisionsView =>
			_currentResourceRevisionsView ??= GetCurrentResourceRevisionsView();

		private string? _searchRevisionsString;

		/// <summary>
		/// Revision search string.
		/// </summary>
		public string? SearchRevisionsString
		{
			get => _searchRevisionsString;
			set
			{
				Set(() => SearchRevisionsString, ref _searchRevisionsString, value);
				ClearRevisionSearchCommand.RaiseCanExecuteChanged();
				// The getter builds the view on first read, so the refresh has a view to act on
				// once items exist.
				CurrentResourceRevisionsView!.Refresh();
			}
		}

		/// <summary>
		/// All revision search options.
		/// </summary>
		public IEnumerable<SearchByOption> RevisionSearchByOptions
		{
			get
			{
				yield return SearchByOption.Key;
				yield return SearchByOption.FriendlyName;
				yield return SearchByOption.Color;
			}
		}

		private SearchByOption _selectedRevisionSearchByOption;

		/// <summary>
		/// Currently selected revision search option.
		/// </summary>
		public SearchByOption SelectedRevisionSearchByOption
		{
			get => _selectedRevisionSearchByOption;
			set
			{
				Set(() => SelectedRevisionSearchByOption, ref _selectedRevisionSearchByOption, value);
				CurrentResourceRevisionsView!.Refresh();
			}
		}

		private void ClearRevisionSearch()
		{
			SearchRevisionsString = "";
		}

		private bool CanClearRevisionSearch()
		{
			return !string.IsNullOrWhiteSpace(_searchRevisionsString);
		}

		private RelayCommand? _clearRevisionSearchCommand;

		/// <summary>
		/// Command to clear the current search string.
		/// </summary>
		public RelayCommand ClearRevisionSearchCommand =>
			_clearRevisionSearchCommand ??= new RelayCommand(ClearRevisionSearch, CanClearRevisionSearch);
		#endregion

		#region Activate resource key items

		/// <summary>
		/// Jumps from a revision to its item in the browser. Setting the container type rebuilds
		/// the items and resets the view, even when the type is unchanged. The item is then looked
		/// up by name in the new list and made current in a freshly built view. The selection is
		/// cleared first so the old item does not stay selected across the rebuild.
		/// </summary>
		private void ActivateResourceKeyItem()
		{
			if (_selectedResourceRevision == null)
			{
				return;
			}

			string? revisionKey = _selectedResourceRevision!.ResourceKey;
			SelectedResourceKeyItem = null;
			SelectedContainerType = _selectedResourceRevision.ContainerType;
			ResourceKeyItem? item = ResourceKeyItems!.FirstOrDefault(i => i.ResourceKeyName == revisionKey);
			if (item != null)
			{
				ResourceKeyItemsView!.MoveCurrentTo(item);
			}
		}

		private RelayCommand? _activateResourceKeyItemCommand;

		/// <summary>
		/// Command to activate selected revision's resource key item.
		/// </summary>
		public RelayCommand ActivateResourceKeyItemCommand =>
			_activateResourceKeyItemCommand ??= new RelayCommand(ActivateResourceKeyItem);

		#endregion

		#region Presets

		private readonly Presets _presets;

		/// <summary>
		/// Theme presets.
		/// </summary>
		public Presets Presets => _presets;

		#endregion

		#region Snooping

		/// <summary>
		/// Drag and drop group of the theme editor's previews.
		/// </summary>
		public static readonly Guid ThemeEditorDragDropPreviewGroup = Guid.NewGuid();

		/// <summary>
		/// Names of the dependency property fields that can be snooped, by theme property.
		/// </summary>
		public static Dictionary<SnoopingThemeProperties, string> SnoopableDependencyPropertyNames = new()
		{
			{ SnoopingThemeProperties.Background, nameof(Control.BackgroundProperty) },
			{ SnoopingThemeProperties.BorderBrush, nameof(Control.BorderBrushProperty) },
			{ SnoopingThemeProperties.Foreground, nameof(Control.ForegroundProperty) },
			{ SnoopingThemeProperties.Stroke, nameof(Shape.StrokeProperty) },
			{ SnoopingThemeProperties.Fill, nameof(Shape.FillProperty) }
		};

		/// <summary>
		/// All controls being snooped.
		/// </summary>
		public ObservableCollection<SnoopingControlItem> SnoopingControls => _snoopingControls;

		/// <summary>
		/// Rebuilt on each snooping key press and cleared whenever the snooping window registration
		/// changes.
		/// </summary>
		private readonly ObservableCollection<SnoopingControlItem> _snoopingControls = new();

		/// <summary>
		/// Reverse lookup by reference equality between a stored value and the searched value. The
		/// dictionary's own keys are searched first, then each merged dictionary depth-first, and
		/// the first key found wins. Returns null when no stored value is the same instance.
		/// </summary>
		private static object? FindResourceKeyFromValue(ResourceDictionary dictionary, object? resourceItem)
		{
			foreach (object? key in dictionary.Keys)
			{
				if (dictionary[key] == resourceItem)
				{
					return key;
				}
			}

			return dictionary.MergedDictionaries.Select(d => FindResourceKeyFromValue(d, resourceItem))
				.FirstOrDefault(k => k != null);
		}

		/// <summary>
		/// Finds which resource key supplied a property's current value. Each FrameworkElement up
		/// the visual tree has its Resources searched, then the current application's resources.
		/// The walk stops at the first ancestor that is not a FrameworkElement. Only values that
		/// are the very instance stored in a dictionary are found.
		/// </summary>
		private static object? GetResourceKey(DependencyObject? dependencyObject, DependencyProperty? dp)
		{
			if (dependencyObject == null || dp == null)
			{
				return null;
			}

			object? value = dependencyObject.GetValue(dp);
			if (value == null)
			{
				return null;
			}

			//try to find resource by value to get the key
			while (dependencyObject is FrameworkElement element)
			{
				object? resourceValue = FindResourceKeyFromValue(element.Resources, value);
				if (resourceValue != null)
				{
					return resourceValue;
				}

				dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
			}

			if (Application.Current == null)
			{
				return null;
			}

			return FindResourceKeyFromValue(Application.Current.Resources, value);
		}

		/// <summary>
		/// Starts with every snoopable property enabled.
		/// </summary>
		private SnoopingThemeProperties _snoopingThemeProperties = SnoopingThemeProperties.All;

		/// <summary>
		/// Currently selected theme properties.
		/// </summary>
		public SnoopingThemeProperties SnoopingThemeProperties
		{
			get => _snoopingThemeProperties;
			set => Set(() => SnoopingThemeProperties, ref _snoopingThemeProperties, value);
		}

		private void ToggleSnoopingThemeProperty(SnoopingThemeProperties properties)
		{
			// HasFlag is true only when every bit of the argument is set. A partly set combination
			// is therefore set in full, not cleared.
			if (SnoopingThemeProperties.HasFlag(properties))
			{
				SnoopingThemeProperties = SnoopingThemeProperties & ~properties;
				return;
			}

			SnoopingThemeProperties |= properties;
		}

		private RelayCommand<SnoopingThemeProperties>? _toggleSnoopingThemePropertiesCommand;

		/// <summary>
		/// Command to toggle whether to toggle snooping theme properties.
		/// </summary>
		public RelayCommand<SnoopingThemeProperties> ToggleSnoopingThemePropertiesCommand =>
			_toggleSnoopingThemePropertiesCommand ??=
				new RelayCommand<SnoopingThemeProperties>(ToggleSnoopingThemeProperty);

		/// <summary>
		/// Initial preview brightness offered through ISnoopingPreviewSettings.
		/// </summary>
		private double _snoopingPreviewBrightnessValue = 0.2;

		/// <summary>
		/// Currently selected preview brightness.
		/// </summary>
		public double SnoopingPreviewBrightnessValue
		{
			get => _snoopingPreviewBrightnessValue;
			set => Set(() => SnoopingPreviewBrightnessValue, ref _snoopingPreviewBrightnessValue, value);
		}

		private void OnPreviewKeyDown(KeyEventArgs e)
		{
			// Ctrl+LeftShift pressed in the editor while snooping is on activates the
			// application's main window and re-raises the same event arguments there. That lets
			// key handlers on the main window run, including MainWindow_PreviewKeyDown when the
			// main window is the registered snooping window.
			if (e.Key == Key.LeftShift && Keyboard.IsKeyDown(Key.LeftCtrl) && IsSnoopingEnabled)
			{
				if (_application.MainWindow != null)
				{
					_application.MainWindow.Activate();
					_application.MainWindow.RaiseEvent(e);
				}
			}
		}

		private RelayCommand<KeyEventArgs>? _onPreviewKeyDownCommand;

		/// <summary>
		/// Command when a preview key down is detected the given context window.
		/// </summary>
		public RelayCommand<KeyEventArgs> OnPreviewKeyDownCommand =>
			_onPreviewKeyDownCommand ??= new RelayCommand<KeyEventArgs>(OnPreviewKeyDown);

		/// <summary>
		/// Last mouse position relative to the snooped window, updated on every preview mouse move.
		/// Snooping hit-tests at this point, because the key press carries no position.
		/// </summary>
		private Point _lastSnoopingPosition;

		private void MainWindow_MouseMove(object? sender, MouseEventArgs e)
		{
			if (sender is not IInputElement mainWindow)
			{
				return;
			}

			_lastSnoopingPosition = e.GetPosition(mainWindow);
		}

		/// <summary>
		/// Reads a visual's Visibility through a reflected VisibilityProperty field found in the
		/// given field list. Returns false when that field is missing, is not a DependencyProperty
		/// or yields null, and true only for Visible, so Hidden and Collapsed both give false.
		/// </summary>
		private bool IsVisible(Visual? visual, FieldInfo[] fields)
		{
			//look for and check the dependency property visibility
			FieldInfo? visibilityPropertyField =
				fields.FirstOrDefault(f => f.Name == "VisibilityProperty" &&
				                           f.FieldType == typeof(DependencyProperty));
			if (visibilityPropertyField == null)
			{
				return false;
			}

			if (visibilityPropertyField.GetValue(visual) is not DependencyProperty visibilityPropertyValue)
			{
				return false;
			}

			object? value = visual!.GetValue(visibilityPropertyValue);
			if (value == null)
			{
				return false;
			}

			return ((Visibility)value == Visibility.Visible);
		}

		private void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			//we need to find the visual the mouse was hovered over when the snooping key combo is detected
			if (e.Key != Key.LeftShift || !Keyboard.IsKeyDown(Key.LeftCtrl))
			{
				return;
			}

			// The previous snoop result is discarded on every snooping key press.
			_snoopingControls.Clear();
			Window mainWindow = (Window)sender;
			// Walks from the innermost visual under the cursor up to the root, so SnoopingControls
			// lists controls from the most specific outward.
			for (Visual? visual = mainWindow.InputHitTest(_lastSnoopingPosition) as Visual;
			     visual != null;
			     visual = VisualTreeHelper.GetParent(visual) as Visual)
			{
				List<SnoopingPropertyItem> properties = new List<SnoopingPropertyItem>();
				// FlattenHierarchy includes public static fields declared on base types, such as
				// BackgroundProperty declared on Control when the visual is a Button.
				FieldInfo[] fields =
					visual.GetType().GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
				foreach (var item in SnoopableDependencyPropertyNames)
				{
					if (SnoopingThemeProperties.HasFlag(item.Key))
					{
						FieldInfo? backgroundPropertyField =
							fields.FirstOrDefault(f => f.Name == item.Value && f.FieldType == typeof(DependencyProperty));
						if (backgroundPropertyField == null)
						{
							// the property we are looking for was not found in the visual properties, which can happen when the property is inherited
							continue;
						}

						if (backgroundPropertyField.GetValue(visual) is not DependencyProperty dependencyProperty)
						{
							// no dependency property found, we cannot get the current value and cannot find the theme property
							continue;
						}

						// Keys that are not ResourceKey instances, such as plain string keys, are
						// ignored.
						object resourceKey = GetResourceKey(visual, dependencyProperty);
						if (resourceKey is ResourceKey key)
						{
							// found a theme property so we can add/update a snooping control item
							if (visual is FrameworkElement f)
							{
								// Looks up from the visual itself, so the value follows that
								// element's resource scope.
								object? resource = f.TryFindResource(key);
								properties.Add(new SnoopingPropertyItem(this, dependencyProperty.Name, key, resource));
							}
						}
					}
				}

				// Visuals with no resolvable theme property are left out. Each SnoopingControlItem
				// therefore has at least one property, which DropOnBrowser relies on.
				if (properties.Count > 0)
				{
					_snoopingControls.Add(new SnoopingControlItem(visual, properties));
				}
			}
		}

		/// <summary>
		/// All snoopable windows.
		/// </summary>
		public ObservableCollection<SnoopingWindowItem> SnoopingWindowItems => _snoopingWindowItems;

		private readonly ObservableCollection<SnoopingWindowItem> _snoopingWindowItems = new();

		/// <summary>
		/// The snoop result is always cleared, even for a null item. Registering attaches the mouse
		/// and key handlers and activates the window, and unregistering detaches them. Callers
		/// unregister before registering so handlers are not attached twice.
		/// </summary>
		private void RegisterSnoopingWindow(SnoopingWindowItem? item, bool register)
		{
			_snoopingControls.Clear();
			if (item == null)
			{
				return;
			}

			if (register)
			{
				item.Window.PreviewMouseMove += MainWindow_MouseMove;
				item.Window.PreviewKeyDown += MainWindow_PreviewKeyDown;
				item.Window.Activate();
				return;
			}


			item.Window.PreviewMouseMove -= MainWindow_MouseMove;
			item.Window.PreviewKeyDown -= MainWindow_PreviewKeyDown;
		}

		private SnoopingWindowItem? _selectedSnoopingWindowItem;

		/// <summary>
		/// Selected snoopable window.
		/// </summary>
		public SnoopingWindowItem? SelectedSnoopingWindowItem
		{
			get => _selectedSnoopingWindowItem;
			set
			{
				// While snooping is on, the handlers move from the old window to the new one, with
				// the old window detached before the field changes.
				if (_isSnoopingEnabled)
				{
					RegisterSnoopingWindow(_selectedSnoopingWindowItem, false);
				}

				Set(() => SelectedSnoopingWindowItem, ref _selectedSnoopingWindowItem, value);
				if (_isSnoopingEnabled)
				{
					RegisterSnoopingWindow(value, true);
				}
			}
		}

		private bool _isSnoopingEnabled;

		/// <summary>
		/// Whether the snooping functionality is enabled.
		/// </summary>
		public bool IsSnoopingEnabled
		{
			get => _isSnoopingEnabled;
			set
			{
				Set(() => IsSnoopingEnabled, ref _isSnoopingEnabled, value);
				// Registers or unregisters the selected window to match the new value. The setter
				// runs even when the value is unchanged.
				RegisterSnoopingWindow(_selectedSnoopingWindowItem, value);
			}
		}

		private void ToggleSnooping()
		{
			IsSnoopingEnabled = !IsSnoopingEnabled;
		}

		private RelayCommand? _toggleSnoopingCommand;

		/// <summary>
		/// Command to toggle snooping.
		/// </summary>
		public RelayCommand ToggleSnoopingCommand =>
			_toggleSnoopingCommand ??= new RelayCommand(ToggleSnooping);

		private bool _isSnoopingPreviewEnabled = true;

		/// <summary>
		/// Whether to apply a brightness change to preview themes when snooping.
		/// </summary>
		public bool IsSnoopingPreviewEnabled
		{
			get => _isSnoopingPreviewEnabled;
			set => Set(() => IsSnoopingPreviewEnabled, ref _isSnoopingPreviewEnabled, value);
		}

		private void ToggleSnoopingPreview()
		{
			IsSnoopingPreviewEnabled = !IsSnoopingPreviewEnabled;
		}

		private RelayCommand? _toggleSnoopingPreviewCommand;

		/// <summary>
		/// Command to toggle whether to enable theme color previews.
		/// </summary>
		public RelayCommand ToggleSnoopingPreviewCommand =>
			_toggleSnoopingPreviewCommand ??= new RelayCommand(ToggleSnoopingPreview);

		private bool _isSnoopingPreviewTimerEnabled = true;

		/// <summary>
		/// Whether to allow theme preview timer.
		/// </summary>
		public bool IsSnoopingPreviewTimerEnabled
		{
			get => _isSnoopingPreviewTimerEnabled;
			set => Set(() => IsSnoopingPreviewTimerEnabled, ref _isSnoopingPreviewTimerEnabled, value);
		}

		private void ToggleSnoopingPreviewTimer()
		{
			IsSnoopingPreviewTimerEnabled = !IsSnoopingPreviewTimerEnabled;
		}

		private RelayCommand? _toggleSnoopingPreviewTimerCommand;

		/// <summary>
		/// Command to toggle whether to enable theme color preview timer.
		/// </summary>
		public RelayCommand ToggleSnoopingPreviewTimerCommand =>
			_toggleSnoopingPreviewTimerCommand ??= new RelayCommand(ToggleSnoopingPreviewTimer);

		/// <summary>
		/// Only Link drops are handled. A dropped control searches its whole category, and a
		/// dropped property selects its single key. In both cases the key must be a
		/// ComponentResourceKey whose target type is a registered container type, because that type
		/// becomes SelectedContainerType.
		/// </summary>
		private void DropOnBrowser(DragEventArgs e)
		{
			if (!e.Effects.HasFlag(DragDropEffects.Link))
			{
				return;
			}

			if (e.Data.GetData(typeof(SnoopingControlItem)) is SnoopingControlItem controlItem)
			{
				//dropped a whole control, look for all theme resources
				if (controlItem.Properties[0].ResourceKey is not ComponentResourceKey controlResourceKey)
				{
					return;
				}

				if (!ThemeEditorManager.ContainerTypes.Contains(controlResourceKey.TypeInTargetAssembly))
				{
					UniformMessageBox.ShowError(
						"Container type not registered with theme editor for the dropped resource key.");
					return;
				}

				// After the container switch, a Category search for the visual's type name lists
				// the keys grouped under that control.
				SelectedContainerType = controlResourceKey.TypeInTargetAssembly;
				SelectedSearchByOption = SearchByOption.Category;
				SearchString = controlItem.VisualTypeName;
			}
			else if (e.Data.GetData(typeof(SnoopingPropertyItem)) is SnoopingPropertyItem item)
			{
				//search for this one resource
				if (item.ResourceKey is not ComponentResourceKey resourceKey)
				{
					return;
				}

				if (!ThemeEditorManager.ContainerTypes.Contains(resourceKey.TypeInTargetAssembly))
				{
					UniformMessageBox.ShowError(
						"Container type not registered with theme editor for the dropped resource key.");
					return;
				}

				// Clears the search first, recording the old text in history, so the target item
				// is not hidden by the filter.
				ClearSearchCommand.Execute(null);
				SelectedContainerType = resourceKey.TypeInTargetAssembly;
				ResourceKeyItem? resourceKeyItem = ResourceKeyItems.FirstOrDefault(i => i.ResourceKey.References(resourceKey));
				if (resourceKeyItem == null)
				{
					UniformMessageBox.ShowError("Could not find resource key in resource browser.");
					return;
				}

				SelectedResourceKeyItem = resourceKeyItem;
			}
		}

		private RelayCommand<DragEventArgs>? _dropOnBrowserCommand;

		/// <summary>
		/// Command when something is dragged and dropped on the resource key items.
		/// </summary>
		public RelayCommand<DragEventArgs> DropOnBrowserCommand =>
			_dropOnBrowserCommand ??= new RelayCommand<DragEventArgs>(DropOnBrowser);
		#endregion

		#region Icon editor

		/// <summary>
		/// Builds one name item per cached image name, sorted by name. The list is built once, on
		/// first read of IconNames.
		/// </summary>
		private static ObservableCollection<IconNameItem> BuildIconNames()
		{
			return new ObservableCollection<IconNameItem>(BindImageCacher.CacheDictionary
				.Select(p => new IconNameItem(p.Key)).OrderBy(i => i.ImageName));
		}

		private ObservableCollection<IconNameItem>? _iconNames;

		/// <summary>
		/// The names of all icons available.
		/// </summary>
		public ObservableCollection<IconNameItem> IconNames => _iconNames ??= BuildIconNames();

		private ICollectionView GetIconNamesView()
		{
			ICollectionView view = CollectionViewSource.GetDefaultView(IconNames);
			// Matches icon names by substring without regard to case; a blank search shows all
			// names.
			view.Filter = i =>
			{
				if (string.IsNullOrWhiteSpace(_iconNameSearchString))
				{
					return true;
				}

				IconNameItem item = (IconNameItem)i;
				return item.ImageName.ToLower().Contains(_iconNameSearchString.ToLower());
			};
			return view;
		}

		private ICollectionView? _iconNamesView;

		/// <summary>
		/// A view of <see cref="IconNames"/>.
		/// </summary>
		public ICollectionView IconNamesView => _iconNamesView ??= GetIconNamesView();

		private string? _iconNameSearchString;

		/// <summary>
		/// The icon search string.
		/// </summary>
		public string? IconNameSearchString
		{
			get => _iconNameSearchString;
			set
			{
				Set(() => IconNameSearchString, ref _iconNameSearchString, value);
				ClearIconNameSearchCommand.RaiseCanExecuteChanged();
				IconNamesView.Refresh();
			}
		}

		private void ClearIconNameSearch()
		{
			IconNameSearchString = "";
		}

		private bool CanClearIconNameSearch()
		{
			return !string.IsNullOrWhiteSpace(_iconNameSearchString);
		}

		private RelayCommand? _clearIconNameSearchCommand;

		/// <summary>
		/// Command to clear the current search string.
		/// </summary>
		public RelayCommand ClearIconNameSearchCommand =>
			_clearIconNameSearchCommand ??= new RelayCommand(ClearIconNameSearch, CanClearIconNameSearch);

		private IconNameItem? _selectedIconName;

		/// <summary>
		/// Selected icon name.
		/// </summary>
		public IconNameItem? SelectIconName
		{
			get => _selectedIconName;
			set
			{
				// A new name invalidates the size list and its selection. Theme items are
				// unsubscribed from IconReplacing before the list is dropped, so old items no
				// longer record revisions.
				Set(() => SelectIconName, ref _selectedIconName, value);
				Set(() => IconSizes, ref _iconSizes, null);
				SelectedIconSize = null;
				foreach (IconThemeItem item in _iconThemes)
				{
					item.IconReplacing -= IconThemeItem_IconReplacing;
				}

				Set(() => IconThemes, ref _iconThemes, null);
				SelectedIconTheme = null;
			}
		}

		/// <summary>
		/// Yields the cached sizes of the selected name, ordered by width. It yields nothing when
		/// no name is selected or the name is no longer in the cache.
		/// </summary>
		private IEnumerable<IconSizeItem> BuildIconSizes()
		{
			if (_selectedIconName != null)
			{
				if (!BindImageCacher.CacheDictionary.ContainsKey(_selectedIconName.ImageName))
				{
					yield break;
				}

				IOrderedEnumerable<BindImageCache> caches =
					BindImageCacher.CacheDictionary[_selectedIconName.ImageName].OrderBy(c => c.Width);
				foreach (BindImageCache cache in caches)
				{
					yield return new IconSizeItem(cache);
				}
			}
		}

		private ObservableCollection<IconSizeItem>? _iconSizes;

		/// <summary>
		/// All icon sizes of <see cref="SelectIconName"/>.
		/// </summary>
		public ObservableCollection<IconSizeItem> IconSizes => _iconSizes ??= new ObservableCollection<IconSizeItem>(BuildIconSizes());

		private IconSizeItem? _selectedIconSize;

		/// <summary>
		/// Selected icon size.
		/// </summary>
		public IconSizeItem? SelectedIconSize
		{
			get => _selectedIconSize;
			set
			{
				Set(() => SelectedIconSize, ref _selectedIconSize, value);
				// A new size invalidates the theme items, which are unsubscribed before being
				// dropped, as in the SelectIconName setter.
				foreach (IconThemeItem item in _iconThemes)
				{
					item.IconReplacing -= IconThemeItem_IconReplacing;
				}

				Set(() => IconThemes, ref _iconThemes, null);
				SelectedIconTheme = null;
			}
		}

		/// <summary>
		/// Records a replacement icon for the selected name, size and theme. Nothing happens unless
		/// all three are set and the theme is among the editable themes.
		/// </summary>
		private void IconThemeItem_IconReplacing(object? sender, IconReplacingEventArgs e)
		{
			if ((_selectedIconName == null) || (_selectedIconSize == null) || (_selectedIconTheme == null))
			{
				return;
			}

			UniformTheme? theme = _themes.FirstOrDefault(t => t.Name == _selectedIconTheme.ThemeName);
			if (theme == null)
			{
				return;
			}

			ImageSource oldImageSource = _selectedIconSize.Cache.ThemeSources[_selectedIconTheme.ThemeName]!;
			ImageSource? newImageSource =
				Quaneren.Core.ImageExtensions.LoadAsImage(e.ReplacementFileName).Image;
			if (newImageSource == null)
			{
				return;
			}

			// Width and height must both match the original within 0.0001, so a replacement cannot
			// change the icon's dimensions.
			if ((Math.Abs(newImageSource.Width - oldImageSource.Width) > 0.0001)
			    || (Math.Abs(newImageSource.Height - oldImageSource.Height) > 0.0001))
			{
				//size does not match the original
				UniformMessageBox.ShowError("The loaded image does not match the size of the original image.");
				return;
			}

			IconRevision revision = new IconRevision(_selectedIconName!.ImageName, _selectedIconSize.Cache.Width,
				_selectedIconSize.Cache.Height, theme.Name, oldImageSource, newImageSource, e.ReplacementFileName);
			// When an equal revision already exists, it is replaced in place and keeps its
			// original OldIcon. Replacing O with A and then with B records O to B, so removing the
			// revision restores O, not A.
			IconRevision? oldRevision = _iconRevisions.FirstOrDefault(r => r.Equals(revision));
			if (oldRevision == null)
			{
				_iconRevisions.Add(revision);
				return;
			}

			int index = _iconRevisions.IndexOf(oldRevision);
			revision = new IconRevision(_selectedIconName!.ImageName, _selectedIconSize.Cache.Width,
				_selectedIconSize.Cache.Height, theme.Name, oldRevision.OldIcon, newImageSource, e.ReplacementFileName);
			// Remove raises the Remove action, which restores the old icon, and Insert then raises
			// Add, which sets the new one.
			_iconRevisions.Remove(oldRevision);
			_iconRevisions.Insert(index, revision);
		}

		/// <summary>
		/// Creates one item per theme source of the selected size and subscribes each one. The
		/// subscriptions happen as the ObservableCollection constructor enumerates this iterator.
		/// </summary>
		private IEnumerable<IconThemeItem> BuildIconThemes()
		{
			if (_selectedIconSize == null)
			{
				yield break;
			}

			IEnumerable<IconThemeItem> items =
				_selectedIconSize.Cache.ThemeSources.Select(s => new IconThemeItem(s.Key, s.Value));
			foreach (IconThemeItem item in items)
			{
				item.IconReplacing += IconThemeItem_IconReplacing;
				yield return item;
			}
		}

		private ObservableCollection<IconThemeItem>? _iconThemes;

		/// <summary>
		/// Available icon themes.
		/// </summary>
		public ObservableCollection<IconThemeItem> IconThemes => _iconThemes ??= new ObservableCollection<IconThemeItem>(BuildIconThemes());

		private IconThemeItem? _selectedIconTheme;

		/// <summary>
		/// Selected icon theme.
		/// </summary>
		public IconThemeItem? SelectedIconTheme
		{
			get => _selectedIconTheme;
			set => Set(() => SelectedIconTheme, ref _selectedIconTheme, value);
		}

		/// <summary>
		/// Writes the icon into the cache's per-theme slot. It also updates the live ImageSource
		/// only when the revision's theme is the selected theme, so other themes change only their
		/// stored source. Returns null when no cache exists for that name and size.
		/// </summary>
		private BindImageCache? SetApplicationIcon(IconRevision revision, ImageSource? imageSource)
		{
			BindImageCache? cache = BindImageCacher.GetCache(revision.Name, revision.Width, revision.Height);
			if (cache == null)
			{
				return null;
			}

			cache.ThemeSources[revision.ThemeName] = imageSource;
			if (_selectedTheme.Name == revision.ThemeName)
			{
				cache.ImageSource = imageSource;
			}

			return cache;
		}

		private void IconRevisionCollection_AddAction(IEnumerable<IconRevision> revisions)
		{
			foreach (IconRevision revision in revisions)
			{
				BindImageCache? cache = SetApplicationIcon(revision, revision.NewIcon);
				// The theme item preview is updated only when the revision targets the icon name
				// and size being shown.
				if ((_selectedIconName != null) && (revision.Name == _selectedIconName.ImageName) && 
				    (_selectedIconSize != null) && _selectedIconSize.Cache.References(cache))
				{
					IconThemeItem? item = IconThemes.FirstOrDefault(i => i.ThemeName == revision.ThemeName);
					if (item != null)
					{
						item.ImageSource = revision.NewIcon;
					}
				}
			}
		}

		private void IconRevisionCollection_RemoveAction(IEnumerable<IconRevision> revisions)
		{
			foreach (IconRevision revision in revisions)
			{
				BindImageCache? cache = SetApplicationIcon(revision, revision.OldIcon);
				if ((_selectedIconName != null) && (revision.Name == _selectedIconName.ImageName) && 
				    (_selectedIconSize != null) && _selectedIconSize.Cache.References(cache))
				{
					IconThemeItem? item = IconThemes.FirstOrDefault(i => i.ThemeName == revision.ThemeName);
					if (item != null)
					{
						item.ImageSource = revision.OldIcon;
					}
				}
			}
		}

		/// <summary>
		/// Same dispatch as the resource revision handler. The XAML update command is not
		/// re-queried, because it depends only on resource revisions.
		/// </summary>
		private void IconRevisionCollection_CollectionChanged(object? sender,
			System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
					IconRevisionCollection_AddAction(e.NewItems!.Cast<IconRevision>());
					goto case System.Collections.Specialized.NotifyCollectionChangedAction.Replace;
				case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
					IconRevisionCollection_RemoveAction(e.OldItems!.Cast<IconRevision>());
					goto case System.Collections.Specialized.NotifyCollectionChangedAction.Replace;
				case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
				case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
				case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
					SaveRevisionsCommand.RaiseCanExecuteChanged();
					SaveRevisionsAsCommand.RaiseCanExecuteChanged();
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private readonly IconRevisionCollection _iconRevisions;

		/// <summary>
		/// Collection of icon revisions.
		/// </summary>
		public IconRevisionCollection IconRevisions => _iconRevisions;

		private ICollectionView? GetIconRevisionsView()
		{
			if (_iconRevisions == null)
			{
				return null;
			}

			ICollectionView view = CollectionViewSource.GetDefaultView(_iconRevisions);
			// Matches icon revision names by substring without regard to case; a blank search
			// shows all revisions.
			view.Filter = i =>
			{
				if (string.IsNullOrWhiteSpace(_iconRevisionSearchString))
				{
					return true;
				}

				IconRevision item = (IconRevision)i;
				return item.Name.ToLower().Contains(_iconRevisionSearchString.ToLower());
			};
			return view;
		}

		private ICollectionView? _iconRevisionsView;

		/// <summary>
		/// A view of <see cref="IconRevisions"/>.
		/// </summary>
		public ICollectionView IconRevisionsView => _iconRevisionsView ??= GetIconRevisionsView();

		private string? _iconRevisionSearchString;

		/// <summary>
		/// Revision search string.
		/// </summary>
		public string? IconRevisionSearchString
		{
			get => _iconRevisionSearchString;
			set
			{
				Set(() => IconRevisionSearchString, ref _iconRevisionSearchString, value);
				ClearIconRevisionSearchCommand.RaiseCanExecuteChanged();
				IconRevisionsView.Refresh();
			}
		}

		private void ClearIconRevisionSearch()
		{
			IconRevisionSearchString = "";
		}

		private bool CanClearIconRevisionSearch()
		{
			return !string.IsNullOrWhiteSpace(_iconRevisionSearchString);
		}

		private RelayCommand? _clearIconRevisionSearchCommand;

		/// <summary>
		/// Command to clear the current search string.
		/// </summary>
		public RelayCommand ClearIconRevisionSearchCommand =>
			_clearIconRevisionSearchCommand ??= new RelayCommand(ClearIconRevisionSearch, CanClearIconRevisionSearch);
		#endregion

		#region Load & Save revisions

		private void LoadRevisions()
		{
			// Asks for confirmation only when some theme already has revisions; answering No
			// cancels the load.
			if (_resourceRevisions.Any(i => i.Value.Any()) &&
			    (UniformMessageBox.ShowWarning(
				    Application.Current.Windows.OfType<ThemeEditorWindow>().FirstOrDefault(),
				    "There are current revisions, continue loading a different set revisions?", MessageBoxButton.YesNo) ==
			     MessageBoxResult.No))
			{
				return;
			}

			System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog
			{
				Filter = @"UI Revisions Project (*.revisions)|*.revisions",
				FilterIndex = 1,
				CheckFileExists = true,
				CheckPathExists = true
			};
			if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
			{
				return;
			}

			// A null project from the reader ends the load with nothing changed.
			UiRevisionProject? project = UiRevisionArchiveReader.Read(dialog.FileName, _themes, ThemeEditorManager.ContainerTypes);
			if (project == null)
			{
				return;
			}

			foreach (KeyValuePair<UniformTheme, ResourceRevisionCollection> item in project.ResourceRevisions)
			{
				UniformTheme theme = item.Key;
				ResourceRevisionCollection revisions = item.Value;

				// Only the selected theme's existing revisions are removed, one at a time so each
				// Remove reverts its override. For other themes, loaded revisions are appended to
				// the existing ones and take effect only when that theme is selected.
				if (theme.References(_selectedTheme) && _resourceRevisions[theme].Count > 0)
				{
					//remove current
					foreach (ResourceRevision revision in _resourceRevisions[theme].ToList())
					{
						_resourceRevisions[theme].Remove(revision);
					}
				}
				foreach (ResourceRevision revision in revisions)
				{
					//add the new ones from load
					_resourceRevisions[theme].Add(revision);
				}
			}

			// Presets for each theme in the archive replace that theme's current presets entirely.
			foreach (KeyValuePair<UniformTheme, BrushPresetCollection> item in project.Presets.Brushes)
			{
				UniformTheme theme = item.Key;
				Presets!.Brushes[theme].Clear();
				foreach (BrushPreset preset in item.Value)
				{
					Presets!.Brushes[theme].Add(preset);
				}
			}

			foreach (KeyValuePair<UniformTheme, ColorSwatchPresetCollection> item in project.Presets.ColorSwatches)
			{
				UniformTheme theme = item.Key;
				Presets!.ColorSwatches[theme].Clear();
				foreach (ColorSwatchPreset preset in item.Value)
				{
					Presets!.ColorSwatches[theme].Add(preset);
				}
			}

			// Every icon revision is removed one at a time, so each Remove restores its original
			// image before the loaded ones are applied.
			foreach (IconRevision revision in _iconRevisions.ToList())
			{
				//clear current
				_iconRevisions.Remove(revision);
			}
			foreach (IconRevision revision in project.IconRevisions)
			{
				BindImageCache? cache = BindImageCacher.GetCache(revision.Name, revision.Width, revision.Height);
				if ((cache != null) && cache.ThemeSources.ContainsKey(revision.ThemeName))
				{
					// OldIcon is taken from the cache after the removals above, so it is the
					// restored original. Loaded revisions whose cache or theme source is missing
					// are dropped.
					IconRevision newRevision = new IconRevision(revision.Name, revision.Width, revision.Height, revision.ThemeName,
						cache.ThemeSources[revision.ThemeName]!, revision.NewIcon, "");
					_iconRevisions.Add(newRevision);
				}
			}
		}

		private RelayCommand? _loadRevisionsCommand;

		/// <summary>
		/// Command to load the revisions archive.
		/// </summary>
		public RelayCommand LoadRevisionsCommand => _loadRevisionsCommand ??=
			new RelayCommand(LoadRevisions);

		/// <summary>
		/// Set only after a successful Save As. Until then, Save falls through to Save As.
		/// </summary>
		private string? _lastSavedFileName;

		private void SaveRevisions()
		{
			if (string.IsNullOrWhiteSpace(_lastSavedFileName))
			{
				SaveRevisionsAs();
				return;
			}

			UiRevisionArchiveWriter.Write(_lastSavedFileName, new UiRevisionProject(_resourceRevisions, _presets, _iconRevisions));
		}

		/// <summary>
		/// Saving is enabled when any theme has resource revisions or any icon revision exists.
		/// </summary>
		private bool CanSaveRevisions()
		{
			return ((from rev in _resourceRevisions where rev.Value.Any() select rev).Any()
			        || _iconRevisions.Any());
		}

		private RelayCommand? _saveRevisionsCommand;

		/// <summary>
		/// Command to save the revisions archive.
		/// </summary>
		public RelayCommand SaveRevisionsCommand => _saveRevisionsCommand ??=
			new RelayCommand(SaveRevisions, CanSaveRevisions);

		private void SaveRevisionsAs()
		{
			System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog
			{
				Filter = @"UI Revisions Project (*.revisions)|*.revisions",
				FilterIndex = 1
			};
			if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
			{
				return;
			}

			UiRevisionArchiveWriter.Write(dialog.FileName, new UiRevisionProject(_resourceRevisions, _presets, _iconRevisions));
			_lastSavedFileName = dialog.FileName;
		}

		private bool CanSaveRevisionsAs()
		{
			return ((from rev in _resourceRevisions where rev.Value.Any() select rev).Any()
			        || _iconRevisions.Any());
		}

		private RelayCommand? _saveRevisionsAsCommand;

		/// <summary>
		/// Command to save the revisions archive as a new file.
		/// </summary>
		public RelayCommand SaveRevisionsAsCommand => _saveRevisionsAsCommand ??=
			new RelayCommand(SaveRevisionsAs, CanSaveRevisionsAs);

		private void UpdateThemeXamlFile()
		{
			System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog
			{
				CheckFileExists = true,
				Filter = @"XAML File (*.xaml)|*.xaml",
				FilterIndex = 1
			};
			if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				// The processor dialog receives only the selected theme's revisions.
				XamlProcessorDialog.ShowDialog(dialog.FileName, CurrentResourceRevisions);
			}
		}

		private bool CanUpdateThemeXamlFile()
		{
			return (from rev in _resourceRevisions where rev.Value.Any() select rev).Any();
		}

		private RelayCommand? _updateThemeXamlFileCommand;

		/// <summary>
		/// Command to update theme xaml file by replacing current revisions.
		/// </summary>
		public RelayCommand UpdateThemeXamlFileCommand => _updateThemeXamlFileCommand ??=
			new RelayCommand(UpdateThemeXamlFile, CanUpdateThemeXamlFile);

		#endregion

		#region Close

		/// <summary>
		/// Each revision of the selected theme is resolved through the current resource key items
		/// by name, and the override for each key found is removed. Every icon revision's original
		/// image is then put back into the cache. The revision collections are left as they are.
		/// </summary>
		private void Close()
		{
			//remove resources from revisions
			IEnumerable<ResourceKey?> availableResourceKeys = _resourceRevisions[_selectedTheme].Select(r =>
					_resourceKeyItems!.FirstOrDefault(i => i.ResourceKeyName == r.ResourceKey))
				.Where(i => i != null).Select(i => i!.ResourceKey);
			foreach (ResourceKey resourceKey in availableResourceKeys)
			{
				RemoveApplicationResource(resourceKey);
			}

			//reset all icons
			foreach (IconRevision revision in _iconRevisions)
			{
				SetApplicationIcon(revision, revision.OldIcon);

			}
		}

		private RelayCommand? _closeCommand;

		/// <summary>
		/// Command to close theme editor (removes resources from theme editing).
		/// </summary>
		public RelayCommand CloseCommand => _closeCommand ??= new RelayCommand(Close);
		#endregion

		/// <summary>
		/// Created on first access and then reused.
		/// </summary>
		private ResourceKeyManager? _resourceKeyManager;

		/// <summary>
		/// Resource key browser.
		/// </summary>
		public ResourceKeyManager ResourceKeyManager => _resourceKeyManager ??= new ResourceKeyManager();

		private ResourceKeyConversion? _resourceKeyConversion;

		/// <summary>
		/// Resource key conversion dialog.
		/// </summary>
		public ResourceKeyConversion ResourceKeyConversion => _resourceKeyConversion ??= new ResourceKeyConversion();
	}
}
