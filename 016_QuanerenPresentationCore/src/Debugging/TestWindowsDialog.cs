/*
 * Builds a searchable list of every UniformWindow subclass in loaded assemblies whose full name
 * starts with one of three prefixes, so each window can be opened in isolation. The list is built
 * once, in the constructor, sorted by type name. Setting SearchText only raises a change for
 * Windows, which then filters that fixed list on each read. The static Show and ShowCommand open a
 * window bound to a fresh instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.Controls;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.Debugging
{
public class TestWindowsDialog : ObservableObject
{
	public RequestWindowReferenceProxy RequestWindowReferenceProxy { get; } = new RequestWindowReferenceProxy();
	private readonly IReadOnlyList<TestWindowItem> _windows;
	private string _searchText;

	private readonly IReadOnlyCollection<string> _typeNames = new[] {
		"Quaneren",
		"PatternSmith",
		"Workflow",
	};
	
	public TestWindowsDialog()
	{
		// Only assemblies already loaded at construction time are scanned.
		_windows = AppDomain.CurrentDomain.GetAssemblies()
			.Where(a => _typeNames.Any(t => a.FullName.StartsWith(t)))
			.SelectMany(a => a.GetTypes())
			.Where(t => t.IsSubclassOf(typeof(UniformWindow)))
			.Select(t => new TestWindowItem(t, RequestWindowReferenceProxy))
			.OrderBy(i => i.Name)
			.ToList();

	}
	
	public string SearchText
	{
		get { return _searchText; }
		set
		{
			_searchText = value;
			// Notifying Windows instead of SearchText makes bindings read the filtered list again.
			RaisePropertyChanged(() => Windows);
		}
	}

	private RelayCommand _clearSearchCommand;
	public RelayCommand ClearSearchCommand
	{
		get
		{
			return _clearSearchCommand ?? (_clearSearchCommand = new RelayCommand(
				ClearSearch,
				CanClearSearch));
		}
	}

	private void ClearSearch()
	{
		SearchText = string.Empty;
		// The SearchText setter does not announce its own change, so this call updates a bound
		// search box.
		RaisePropertyChanged(() => SearchText);
	}

	private bool CanClearSearch()
	{
		return !string.IsNullOrWhiteSpace(_searchText);
	}

	public IEnumerable<TestWindowItem> Windows
	{
		get
		{
			if (!string.IsNullOrWhiteSpace(_searchText))
			{
				// Both sides are lowered, so the match ignores case: a search for "dock" matches
				// "DockWindow".
				return _windows.Where(w => w.Name.ToLower().Contains(_searchText.ToLower()));
			}
			return _windows;
		}
	}

	public static void Show()
	{
		var c = new TestWindowsDialog();
		var w = new TestWindowsWindow()
		{
			DataContext = c
		};

		w.Show();
	}

	private static RelayCommand _showCommand;
	public static RelayCommand ShowCommand
	{
		get
		{
			return _showCommand
				?? (_showCommand = new RelayCommand(Show));
		}
	}
}
}
