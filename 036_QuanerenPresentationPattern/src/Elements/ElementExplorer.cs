using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using GalaSoft.MvvmLight.CommandWpf;

using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Properties;
using Quaneren.Presentation.Pattern.Elements.Arc;
using Quaneren.Presentation.Pattern.Elements.Barcode;
using Quaneren.Presentation.Pattern.Elements.Bezier;
using Quaneren.Presentation.Pattern.Elements.BezierGroup;
using Quaneren.Presentation.Pattern.Elements.Circle;
using Quaneren.Presentation.Pattern.Elements.Ellipse;
using Quaneren.Presentation.Pattern.Elements.Font;
using Quaneren.Presentation.Pattern.Elements.Line;
using Quaneren.Presentation.Pattern.Elements.Point;
using Quaneren.Presentation.Pattern.Elements.Poly;
using Quaneren.Presentation.Pattern.Elements.Rectangle;
using Quaneren.Presentation.Pattern.Elements.Spline;
using Quaneren.Presentation.Pattern.Elements.Text;

using ArcEntity = Quaneren.Core.Entities.ArcEntity;
using BarcodeEntity = Quaneren.Core.Entities.BarcodeEntity;
using BezierEntity = Quaneren.Core.Entities.BezierEntity;
using BezierGroupEntity = Quaneren.Core.Entities.BezierGroupEntity;
using CircleEntity = Quaneren.Core.Entities.CircleEntity;
using EllipseEntity = Quaneren.Core.Entities.EllipseEntity;
using LineEntity = Quaneren.Core.Entities.LineEntity;
using RectangleEntity = Quaneren.Core.Entities.RectangleEntity;
using PointEntity = Quaneren.Core.Entities.PointEntity;
using PolyEntity = Quaneren.Core.Entities.PolyEntity;
using SplineEntity = Quaneren.Core.Entities.SplineEntity;
using TextEntity = Quaneren.Core.Entities.TextEntity;
using FontEntity = Quaneren.Core.Entities.FontEntity;

namespace Quaneren.Presentation.Pattern.Elements
{
	/// <summary>
	/// This class is used to hold entity visuals available for explore and select in the Pattern Editor.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public class ElementExplorer : ObservableObject, IElementExplorer, IContextWithBindImage, IViewScrollable, IDataGridSynchronizationContext, ILazyPopulationSource
	{
		#region Private variables.

		/// <summary>
		/// Sort name that means no custom sort. Any other value is passed to NaturalSortComparer as
		/// the name to sort by.
		/// </summary>
		private const string None = "None";
		
		/// <summary>
		/// Counts how many entities of Entities, taken in order, have been consumed by population.
		/// It is reset to zero only by ClearCollection.
		/// </summary>
		private int _currentPopulation;
		private ILazyPopulationSupervisor _populationSupervisor;
		private RelayCommand<SelectionChangedEventArgs> _selectionChangedCommand;
		private RelayCommand _selectAllCommand;
		private RelayCommand _invertSelectionCommand;
		private RelayCommand _removeSelectedCommand;
		private RelayCommand _sortByNoneCommand;
		private RelayCommand _sortByElementCommand;
		private RelayCommand _sortByToolCommand;
		private RelayCommand _sortAscendingCommand;
		private RelayCommand _sortDescendingCommand;
		private RelayCommand<KeyEventArgs> _keyDownCommand;
		private string _searchString;
		private RelayCommand _clearSearchCommand;

		#endregion

		#region Construction and cleaning up.

		/// <summary>
		/// This is the constuctor.
		/// </summary>
		/// <param name="editor">An editor object to handle.</param>
		public ElementExplorer(IEditor editor)
		{
			#region Require.

			// The guard runs before any handler is attached, so a null editor leaves nothing
			// subscribed.
			Editor = editor ?? throw new ArgumentNullException(nameof(editor));
		
			#endregion

			// Get events from editor.
			Editor.ChangesCompleted += Editor_ChangesCompleted;
		
			// Get events from settings.
			Settings.PropertyChanged += Settings_PropertyChanged;
		
			// Create explorer collection.
			Collection = new ObservableCollection<IDataGridSynchronizationItem>();
		
			// Create collection view.
			CollectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(Collection);
		
			// Make sure filter is applied to collection.
			CollectionView.Filter = FilterCollectionFunction;
		
			// Restore sort information.
			using (CollectionView.DeferRefresh())
			{
				// Get editor settings.
				IEditorSettings settings = Editor.EditingSource.SettingsSource.PatternEditorSettings;
				
				// Set sort.
				string sortName = settings.ElementExplorerSortName;
				// Restoring inside DeferRefresh makes the view refresh only once, when the using
				// block ends.
				ListSortDirection sortDirection = settings.ElementExplorerSortDirection;

				// Clear exiting descriptions.
				CollectionView.SortDescriptions.Clear();

				// Check whether sorting needs to be done at all.
				if (string.CompareOrdinal(sortName, None) != 0)
				{
					// Just set sorting in one go to avoid redundant item position updates.
					CollectionView.CustomSort = new NaturalSortComparer(sortName, sortDirection);
				}
			}
		}

		/// <summary>
		/// Both handlers are removed so that later editor or settings changes no longer rebuild or
		/// refresh this explorer.
		/// </summary>
		public override void Cleanup()
		{
			// Remove editor event handling.
			Editor.ChangesCompleted -= Editor_ChangesCompleted;
		
			// Remove settings events handling.
			Settings.PropertyChanged -= Settings_PropertyChanged;
		
			// Clear items.
			Collection.ForEach(i => i.Cleanup());
			// Items are cleaned up first because Clear only drops them.
			Collection.Clear();
		
			// Save sort information.
			if (CollectionView.SortDescriptions.Any())
			{
				// Get first description only.
				SortDescription description = CollectionView.SortDescriptions[0];
				
				// Get settings.
				IEditorSettings settings = Editor.EditingSource.SettingsSource.PatternEditorSettings;

				// Apply description.
				settings.ElementExplorerSortName = description.PropertyName;
				settings.ElementExplorerSortDirection = description.Direction;
			}

			// Call base cleanup.
			base.Cleanup();
		}

		#endregion

		#region Public properties.

		/// <summary>
		/// Gets the pattern editor.
		/// </summary>
		public IEditor Editor { get; }

		/// <summary>
		/// Gets the editor settings.
		/// </summary>
		public PatternEditorSettings Settings => (PatternEditorSettings)Editor.EditingSource.SettingsSource.PatternEditorSettings;

		#region IElementExplorer.

		/// <inheritdoc />
		public string Name => Resources.ElementExplorer;

		/// <inheritdoc />
		public ReadOnlyCollection<Tool> AvailablePlottingTools => null;

		/// <inheritdoc />
		public Tool SelectedPlottingTool { get; set; }

		/// <inheritdoc />
		public Visibility PlottingToolVisibility => Visibility.Collapsed;
		
		#endregion

		#region IContextWithBindImage.

		/// <inheritdoc />
		public string ImageName => "LayoutView";

		/// <inheritdoc />
		public int ImageWidth => 32;

		/// <inheritdoc />
		public int ImageHeight => 32;

		#endregion

		#region IDataGridSynchronizationContext.

		/// <inheritdoc />
		public ObservableCollection<IDataGridSynchronizationItem> Collection { get; }

		/// <inheritdoc />
		public ListCollectionView CollectionView { get; }

		#endregion

		#endregion

		#region Private methods.

		/// <summary>
		/// Maps an entity to the explorer item for its type. The first matching case wins, and any
		/// entity type not listed throws, so every entity type a pattern can hold must have a case
		/// here.
		/// </summary>
		private ElementExplorerBaseItem BuildExplorerItem(EntityVisual visual)
		{
			switch (visual.Entity)
			{
				case ArcEntity _: return new ArcExplorerItem(Editor, visual);
				case BarcodeEntity _: return new BarcodeExplorerItem(Editor, visual);
				case BezierEntity _: return new BezierExplorerItem(Editor, visual);
				case BezierGroupEntity _: return new BezierGroupExplorerItem(Editor, visual);
				case CircleEntity _: return new CircleExplorerItem(Editor, visual);
				case EllipseEntity _: return new EllipseExplorerItem(Editor, visual);
				case FontEntity _: return new FontExplorerItem(Editor, visual);
				case LineEntity _: return new LineExplorerItem(Editor, visual);
				case PointEntity _: return new PointExplorerItem(Editor, visual);
				case PolyEntity _: return new PolyExplorerItem(Editor, visual);
				case RectangleEntity _: return new RectangleExplorerItem(Editor, visual);
				case SplineEntity _: return new SplineExplorerItem(Editor, visual);
				case TextEntity _: return new TextExplorerItem(Editor, visual);
				default: throw new ArgumentOutOfRangeException(nameof(EntityVisual.Entity));
			}
		}

		private void RebuildItems()
		{
			// If nothing is listed yet but visuals exist, population is handed to the supervisor
			// to run in batches instead of building every item here.
			if (Collection.Count == 0 && Editor.EntityVisuals.Count > 0 &&
			    _currentPopulation == 0)
			{
				// With no supervisor this does nothing and the list stays empty; assigning a
				// supervisor later requests population through the setter.
				PopulationSupervisor?.RequestPopulatingCollection();
				return;
			}

			// Otherwise the list is rebuilt from scratch, limited to the first _currentPopulation
			// entities, so a rebuild keeps how far lazy population had got. Entities without a
			// visual are skipped, so Collection.Count can be lower than the counter.
			Collection.ForEach(i => i.Cleanup());
			Collection.Clear();
			foreach (Entity entity in Entities.Take(_currentPopulation))
			{
				if (!Editor.EntityVisuals.TryGetValue(entity, out EntityVisual visual))
				{
					continue;
				}
                
				Collection.Add(BuildExplorerItem(visual));
			}
		}

		#region Events to handling.

		/// <summary>
		/// Every completed editor change rebuilds the items completely; they are recreated rather
		/// than updated in place.
		/// </summary>
		private void Editor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
		{
			RebuildItems();
		}

		/// <summary>
		/// Only the IsShowing flags matter, because the filter searches a column only while it is
		/// shown. Hiding the Details column, for example, stops the search from matching on
		/// details.
		/// </summary>
		private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Handle visibility changes due to changed settings.
			if (!e.PropertyName.StartsWith("IsShowing"))
			{
				return;
			}

			CollectionView.Refresh();
		}

		#endregion

		#endregion

		#region ILazyPopulationSource.

		/// <inheritdoc />
		public ILazyPopulationSupervisor PopulationSupervisor
		{
			get => _populationSupervisor;
			set
			{
				// Setting a supervisor immediately starts population; assigning null only drops
				// the old one.
				_populationSupervisor = value;
				_populationSupervisor?.RequestPopulatingCollection();
			}
		}

		/// <summary>
		/// Gets pattern entities.
		/// </summary>
		private EntityCollection Entities => Editor.EditingSource.EditablePattern.Entities;

		/// <inheritdoc />
		public bool OnInitialPopulating()
		{
			// 1. Get entity to build corresponding wrapper.
			if (_currentPopulation >= Editor.EntityVisuals.Count) { return false; }
			// The index advances before the visual lookup, so an entity without a visual still
			// counts as consumed.
			Entity entity = Entities[_currentPopulation++];
			
			// 2. Try to build the wrapper.
			if (!Editor.EntityVisuals.TryGetValue(entity, out EntityVisual visual))
			{
				return false;
			}

			// 3. Add to panel.
			Collection.Add(BuildExplorerItem(visual));
            
			return true;
		}

		/// <inheritdoc />
		public void OnInitialPopulatingEnded() { }

		/// <summary>
		/// With 60 entities, PopulateBatch adds 25, then 25, then 10, and the next call returns
		/// false.
		/// </summary>
		private static int PopulatingBatchCount => 25;

		/// <inheritdoc />
		public bool PopulateBatch()
		{
			// 1. Check whether any unpopulated items are left.
			if (_currentPopulation >= Entities.Count) { return false; }

			// 2. Get count of remaining items.
			int oldPopulation = _currentPopulation;
			int remaining = Entities.Count - _currentPopulation;
			// For example, with 60 entities and 50 already populated, remaining is 10, so count is
			// 10 rather than 25.
			int count = remaining > PopulatingBatchCount ? PopulatingBatchCount : remaining;
			
			// 3. Populate next items.
			foreach (Entity entity in Entities.Skip(_currentPopulation).Take(count))
			{
                // 3.1. Try to get corresponding wrapper.
                if (Editor.EntityVisuals.TryGetValue(entity, out EntityVisual visual))
				{
					// 3.2. Add to collection.
					Collection.Add(BuildExplorerItem(visual));

				}

				// 3.3. Increment population.
				_currentPopulation++;
			}
			
			// 4. Check whether something has been populated at all.
			if (_currentPopulation == oldPopulation) { return false; }

			// 5. Continue population.
			return true;
		}

		#endregion

		#region IElementExplorer.

		/// <inheritdoc />
		public event EventHandler SynchronizeDataGridSelectedItemsRequested;

		/// <inheritdoc />
		public event EventHandler ClearDataGridSelectedItemsRequested;

		/// <inheritdoc />
		public void ClearCollection()
		{
			// The backing field is written directly, not the SearchString setter, so clearing the
			// search here does not trigger PopulateRemaining and load every entity at once.
			_currentPopulation = 0;
			_searchString = string.Empty;
			// Items are cleaned up before the collection drops its references to them.
			Collection.ForEach(i => i.Cleanup());
			Collection.Clear();
			CollectionView.Refresh();
			
			// The supervisor is reset so that batch population can start again from the first
			// entity.
			PopulationSupervisor?.ResetForPopulatingCollection();
			
			RaisePropertyChanged();
		}

		/// <inheritdoc />
		public void SelectElements(IList<Entity> entities)
		{
			// 1. Set selection on items and virtual selection on corresponding visuals.
			foreach (ElementExplorerBaseItem item in Collection.Cast<ElementExplorerBaseItem>())
			{
				// Entities are matched by PersistentId, not by reference. Only items already in
				// the list are affected, so entities not yet populated keep their current state.
				bool isSelected = entities.FirstOrDefault(e => e.PersistentId == item.Visual.Entity.PersistentId) != null;
				item.IsSelected = isSelected;
				item.Visual.IsVirtuallySelected = isSelected;
			}
			
			// 2. Render even if nothing has changed.
			Editor.Canvas.Render();

			// 3. Request updating data grid.
			SynchronizeDataGridSelectedItemsRequested?.Invoke(this, EventArgs.Empty);
		}

		/// <inheritdoc />
		public void ClearSelectedElements()
		{
			// 1. Clear selection corresponding items.
			foreach (IDataGridSynchronizationItem item in Collection)
			{
				// Only the item flags are cleared here; deselecting the visuals is left to
				// handlers of the request event.
				item.IsSelected = false;
			}
			
			// 2. Request to deselct entity visuals. 
			ClearDataGridSelectedItemsRequested?.Invoke(this, EventArgs.Empty);
		}

		/// <inheritdoc />
		public void ToggleSelection(IList<Entity> entities)
		{
			// 1. Invert selection on corresponding items and their visuals, if any.
			foreach (ElementExplorerBaseItem item in Collection.Cast<ElementExplorerBaseItem>())
			{
				if (entities.Any(e => e.PersistentId == item.Visual.Entity.PersistentId))
				{
					item.IsSelected = !item.IsSelected;
					// The visual copies the item's new state, so the two agree after the toggle
					// even if they differed before.
					item.Visual.IsVirtuallySelected = item.IsSelected;
				}
			}
			
			// 2. Render even if nothing has changed.
			Editor.Canvas.Render();

			// 3. Request updating data grid.
			SynchronizeDataGridSelectedItemsRequested?.Invoke(this, EventArgs.Empty);
		}

		/// <inheritdoc />
		public void Synchronize()
		{
			// Just request updating data grid.
			SynchronizeDataGridSelectedItemsRequested?.Invoke(this, EventArgs.Empty);
		}

		#endregion

		#region Commands.

		#region SelectionChanged.

		/// <summary>
		/// Occurs when selection is changed.
		/// </summary>
		public event EventHandler VirtualSelectionChanged;

		/// <summary>
		/// Removals are handled before additions, so a visual that is both deselected and re-added
		/// in the same change, for example a group member, ends up selected.
		/// </summary>
		private void SelectionChanged(SelectionChangedEventArgs e)
		{
			// 1. Toggle off .
			foreach (ElementExplorerBaseItem item in e.RemovedItems.Cast<ElementExplorerBaseItem>())
			{
				item.Visual.IsVirtuallySelected = false;
			}

			foreach (ElementExplorerBaseItem item in e.AddedItems.Cast<ElementExplorerBaseItem>())
			{
				// 2. Toggle on.
				item.Visual.IsVirtuallySelected = true;

				// 3. Select all entities from the same group.
				foreach (Entity member in SelectEntity.GetEntitiesFromSameGroup(Editor, item.Visual.Entity))
				{
					// Group members get virtual selection on the canvas even if they are not in
					// the grid, and their grid items' IsSelected is not changed.
					Editor.EntityVisuals[member].IsVirtuallySelected = true;
				}
			}
			
			// 4. Render even if nothing has changed.
			Editor.Canvas.Render();
			
			// 5. Notify about changed virtual selection.
			VirtualSelectionChanged?.Invoke(this, EventArgs.Empty);
			
			// 6. Update commands.
			RaisePropertyChanged(() => SelectAllVisibility);
			RaisePropertyChanged(() => InvertSelectionVisibility);
			
			// The visibility properties and command states depend on the Can methods, and WPF does
			// not re-query them by itself, so they are raised here explicitly.
			SelectAllCommand.RaiseCanExecuteChanged();
			InvertSelectionCommand.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// Gets the command providing the ability to handle selection changes from outside.
		/// </summary>
		public RelayCommand<SelectionChangedEventArgs> SelectionChangedCommand => _selectionChangedCommand ?? (_selectionChangedCommand = new RelayCommand<SelectionChangedEventArgs>(SelectionChanged));

		#endregion

		/// <summary>
		/// The separator is shown only when at least one of the two selection entries is offered.
		/// </summary>
		public Visibility SelectionContextMenuSeparatorVisibility
		{
			get
			{
				if (CanSelectAll() || CanInvertSelection()) { return Visibility.Visible; }
				return Visibility.Collapsed;
			}
		}

		private void SelectAll()
		{
			// 1. Select all entities.
			Editor.EntityVisuals.Interactive.ForEach(e => Editor.EntityVisuals[e].IsVirtuallySelected = true);
			
			// 2. Render even if nothing has changed.
			Editor.Canvas.Render();
			
			// 3. Notify about changed virtual selection.
			VirtualSelectionChanged?.Invoke(this, EventArgs.Empty);
			
			// 4. Update commands.
			RaisePropertyChanged(() => InvertSelectionVisibility);
			
			SelectAllCommand.RaiseCanExecuteChanged();
			InvertSelectionCommand.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// Returns false when there are no interactive visuals, which disables Select All.
		/// </summary>
		private bool CanSelectAll() => Editor.EntityVisuals.Interactive.Any(e => !Editor.EntityVisuals[e].IsVirtuallySelected);

		/// <summary>
		/// Gets the command invoking select all.
		/// </summary>
		public RelayCommand SelectAllCommand => _selectAllCommand ?? (_selectAllCommand = new RelayCommand(SelectAll, CanSelectAll));

		public Visibility SelectAllVisibility => CanSelectAll() ? Visibility.Visible : Visibility.Collapsed;
		
		private void InvertSelection()
		{
			// 1. Toggle the selection of all entities.
			Editor.EntityVisuals.Interactive.ForEach(e => Editor.EntityVisuals[e].IsVirtuallySelected = !Editor.EntityVisuals[e].IsVirtuallySelected);
			
			// 2. Render even if nothing has changed.
			Editor.Canvas.Render();
			
			// 3. Notify about changed virtual selection.
			VirtualSelectionChanged?.Invoke(this, EventArgs.Empty);
			
			// 4. Update commands.
			RaisePropertyChanged(() => InvertSelectionVisibility);
			
			SelectAllCommand.RaiseCanExecuteChanged();
			InvertSelectionCommand.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// Inverting is offered only when at least one interactive visual is selected.
		/// </summary>
		private bool CanInvertSelection() => Editor.EntityVisuals.Interactive.Any(e => Editor.EntityVisuals[e].IsVirtuallySelected);

		/// <summary>
		/// Gets the command invoking invert selection.
		/// </summary>
		public RelayCommand InvertSelectionCommand => _invertSelectionCommand ?? (_invertSelectionCommand = new RelayCommand(InvertSelection, CanInvertSelection));

		public Visibility InvertSelectionVisibility => CanInvertSelection() ? Visibility.Visible : Visibility.Collapsed;

		private void RemoveSelected()
		{
			// 1. Get entities to remove.
			List<Entity> toRemove = Collection.Cast<ElementExplorerBaseItem>().Where(i => i.Visual.IsVirtuallySelected).Select(i => i.Visual.Entity).ToList();
			if (!toRemove.Any()) { return; }

			// 2. Remove entities.
			Editor.RemoveEntities(toRemove, new RemoveEntitiesReport(toRemove));
		}

		/// <summary>
		/// Gets the command invoking remove selected.
		/// </summary>
		public RelayCommand RemoveSelectedCommand => _removeSelectedCommand ?? (_removeSelectedCommand = new RelayCommand(RemoveSelected));

		/// <summary>
		/// Gets the flag whether it should scroll.
		/// </summary>
		public bool IsScrollingEnabled => false;  

		private void SortItems()
		{
			// 1. Get sort values.
			IEditorSettings settings = Editor.EditingSource.SettingsSource.PatternEditorSettings;
			string sortName = settings.ElementExplorerSortName;
			ListSortDirection sortDirection = settings.ElementExplorerSortDirection;

			// 2. Update view and sort collection.
			using (CollectionView.DeferRefresh())
			{
				// Check whether sorting needs to be done at all.
				if (string.CompareOrdinal(sortName, None) != 0)
				{
					// Just set sorting in one go to avoid redundant item position updates.
					CollectionView.CustomSort = new NaturalSortComparer(sortName, sortDirection);
				}
				else
				{
					CollectionView.CustomSort = null;
				}
			}
			
			// 3. Update flags.
			RaisePropertyChanged(() => IsSortingByNone);
			RaisePropertyChanged(() => IsSortingByElement);
			RaisePropertyChanged(() => IsSortingByTool);
			// All five flags are raised, because one change can flip two of them; going from None
			// to Name, for example, changes both IsSortingByNone and IsSortingByElement.
			RaisePropertyChanged(() => IsSortAscending);
			RaisePropertyChanged(() => IsSortDescending);
		}

		private void SortByNone()
		{
			// 1. Check whether it can even execute.
			if (!CanSortByNone()) { return; }

			// 2. Store the setting.
			Editor.EditingSource.SettingsSource.PatternEditorSettings.ElementExplorerSortName = None;

			// 3. Sort items.
			SortItems();
		}

		/// <summary>
		/// The same check guards SortByNone itself, so a direct call while already in that state
		/// does nothing.
		/// </summary>
		private bool CanSortByNone() => string.CompareOrdinal(Editor.EditingSource.SettingsSource.PatternEditorSettings.ElementExplorerSortName, None) != 0;

		/// <summary>
		/// Gets the command invoking sort by none.
		/// </summary>
		public RelayCommand SortByNoneCommand => _sortByNoneCommand ?? (_sortByNoneCommand = new RelayCommand(SortByNone, CanSortByNone));

		/// <summary>
		/// Gets the flag whether element explorer is sorting by none.
		/// </summary>
		public bool IsSortingByNone => string.CompareOrdinal(Editor.EditingSource.SettingsSource.PatternEditorSettings.ElementExplorerSortName, None) == 0;

		private void SortByElement()
		{
			// 1. Check whether it can even execute.
			if (!CanSortByElement()) { return; }

			// 2. Store the setting.
			Editor.EditingSource.SettingsSource.PatternEditorSettings.ElementExplorerSortName = "Name";

			// 3. Sort items.
			SortItems();
		}

		private bool CanSortByElement() => string.CompareOrdinal(Editor.EditingSource.SettingsSource.PatternEditorSettings.ElementExplorerSortName, 
		                                                         "Name") != 0;

		/// <summary>
		/// Gets the command invoking sort by element.
		/// </summary>
		public RelayCommand SortByElementCommand => _sortByElementCommand ?? (_sortByElementCommand = new RelayCommand(SortByElement, CanSortByElement));

		/// <summary>
		/// Gets the flag whether element explorer is sorting by element.
		/// </summary>
		public bool IsSortingByElement => 
			string.CompareOrdinal(Editor.EditingSource.SettingsSource.PatternEditorSettings.ElementExplorerSortName, 
			                      "Name") == 0;

		private void SortByTool()
		{
			// 1. Check whether it can even execute.
			if (!CanSortByTool()) { return; }

			// 2. Store the setting.
			Editor.EditingSource.SettingsSource.PatternEditorSettings.ElementExplorerSortName = "ToolName";

			// 3. Sort items.
			SortItems();
		}

		private bool CanSortByTool() => string.CompareOrdinal(Editor.EditingSource.SettingsSource.PatternEditorSettings.ElementExplorerSortName, 
		                                                      "ToolName") != 0;

		/// <summary>
		/// Gets the command invoking sort by tool.
		/// </summary>
		public RelayCommand SortByToolCommand => _sortByToolCommand ?? (_sortByToolCommand = new RelayCommand(SortByTool, CanSortByTool));

		/// <summary>
		/// Gets the flag whether element explorer is sorting by tool.
		/// </summary>
		public bool IsSortingByTool => 
			string.CompareOrdinal(Editor.EditingSource.SettingsSource.PatternEditorSettings.ElementExplorerSortName, 
				"ToolName") == 0;

		private void SortAscending()
		{
			// 1. Check whether it can even execute.
			if (!CanSortAscending()) { return; }

			// 2. Store the setting.
			Editor.EditingSource.SettingsSource.PatternEditorSettings.ElementExplorerSortDirection = ListSortDirection.Ascending;

			// 3. Sort items.
			SortItems();
		}

		private bool CanSortAscending() => Editor.EditingSource.SettingsSource.PatternEditorSettings.ElementExplorerSortDirection != ListSortDirection.Ascending;

		/// <summary>
		/// Gets the command invoking sort ascending.
		/// </summary>
		public RelayCommand SortAscendingCommand => _sortAscendingCommand ?? (_sortAscendingCommand = new RelayCommand(SortAscending, CanSortAscending));

		/// <summary>
		/// Gets the flag whether element explorer is sorting ascending.
		/// </summary>
		public bool IsSortAscending => Editor.EditingSource.SettingsSource.PatternEditorSettings.ElementExplorerSortDirection == ListSortDirection.Ascending;

		private void SortDescending()
		{
			// 1. Check whether it can even execute.
			if (!CanSortDescending()) { return; }

			// 2. Store the setting.
			Editor.EditingSource.SettingsSource.PatternEditorSettings.ElementExplorerSortDirection = ListSortDirection.Descending;

			// 3. Sort items.
			SortItems();
		}

		private bool CanSortDescending() => Editor.EditingSource.SettingsSource.PatternEditorSettings.ElementExplorerSortDirection != ListSortDirection.Descending;

		/// <summary>
		/// Gets the command invoking sort descending.
		/// </summary>
		public RelayCommand SortDescendingCommand => _sortDescendingCommand ?? (_sortDescendingCommand = new RelayCommand(SortDescending, CanSortDescending));

		/// <summary>
		/// Gets the flag whether element explorer is sorting descending.
		/// </summary>
		public bool IsSortDescending => Editor.EditingSource.SettingsSource.PatternEditorSettings.ElementExplorerSortDirection == ListSortDirection.Descending;

		private void KeyDown(KeyEventArgs e)
		{
			switch (e.Key)
			{
				// Escape returns focus to the editor view, if there is one, and clears the entity
				// selection. Other keys are ignored.
				case Key.Escape:
					Editor.View?.Focus();
					Editor.DeselectAllEntities();
					break;
			}
		}

		/// <summary>
		/// Gets the command handling key down.
		/// </summary>
		public RelayCommand<KeyEventArgs> KeyDownCommand => _keyDownCommand ?? (_keyDownCommand = new RelayCommand<KeyEventArgs>(KeyDown));
        
		/// <summary>
		/// Every item must be an ElementExplorerBaseItem for the cast below. The entity type name
		/// and the tool name are always searched; the other columns are searched only while they
		/// are visible.
		/// </summary>
		private bool FilterCollectionFunction(object obj)
		{
			// Always include if there is no search query.
			if (string.IsNullOrWhiteSpace(SearchString))
			{
				return true;
			}

			// Otherwise evaluate using the lower-cased search query.
			string query = SearchString.ToLower();
			ElementExplorerBaseItem item = (ElementExplorerBaseItem)obj;
			// For example, the query "arc" matches an ArcEntity through its type name.
			if (item.Visual.Entity.GetType().Name.ToLower().Contains(query))
			{
				return true;
			}

			if (item.ToolName.ToLower().Contains(query))
			{
				return true;
			}

			if (Settings.IsShowingDetailsColumn && item.Details.ToLower().Contains(query))
			{
				return true;
			}

			if (Settings.IsShowingSeamToolColumn && item.SeamToolName.ToLower().Contains(query))
			{
				return true;
			}

			if (Settings.IsShowingSeamWidthColumn && item.SeamWidth.Contains(query))
			{
				return true;
			}

			if (Settings.IsShowingNotchesColumn && item.Notches.Contains(query))
			{
				return true;
			}

			if (Settings.IsShowingAnchorsColumn && item.Anchors.Contains(query))
			{
				return true;
			}

			if (Settings.IsShowingAlignmentColumn && item.Alignment.Contains(query))
			{
				return true;
			}

			if (Settings.IsShowingPriorityColumn && item.Priority.Contains(query))
			{
				return true;
			}

			if (Settings.IsShowingPerimeterExcludeColumn && item.PerimeterExclude.Contains(query))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Adds every entity not yet listed in one pass, skipping any without a visual, and then
		/// marks population as complete.
		/// </summary>
		private void PopulateRemaining()
		{
			if (_currentPopulation >= Entities.Count)
			{
				return;
			}

			// 2. Populate next items.
			foreach (Entity entity in Entities.Skip(_currentPopulation).Take(Entities.Count - _currentPopulation))
			{
				// 2.1. Try to get corresponding wrapper.
				if (Editor.EntityVisuals.TryGetValue(entity, out EntityVisual visual))
				{
					// 2.2. Add to collection.
					Collection.Add(BuildExplorerItem(visual));
				}
			}

			// Setting the counter to Entities.Count makes any later PopulateBatch call return
			// false straight away.
			_currentPopulation = Entities.Count;
		}

		public string SearchString
		{
			get { return _searchString; }
			set
			{
				Set(() => SearchString, ref _searchString, value);
				// The whole pattern is loaded before the view is refreshed, so a search also
				// covers entities that batch population has not reached yet, and the refresh then
				// filters the new items too.
				PopulateRemaining();
				CollectionView.Refresh();
			}
		}
		
		private void ClearSearch() => SearchString = string.Empty;

		/// <summary>
		/// A search of only whitespace counts as empty, matching the filter, which then lets every
		/// item through.
		/// </summary>
		private bool CanClearSearch() => !string.IsNullOrWhiteSpace(SearchString);

		/// <summary>
		/// Gets the command invoking clear search string.
		/// </summary>
		public RelayCommand ClearSearchCommand => _clearSearchCommand ?? (_clearSearchCommand = new RelayCommand(ClearSearch, CanClearSearch));

		#endregion
	}
}
