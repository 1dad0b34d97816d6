/*
 * Holds the material trees that arrive from processed orders, lets the user send them to
 * configured destination folders, and turns each one into a saved project file there. Dropping
 * trees on a destination takes them off the pending list, wraps them in a ProcessMaterialOperation
 * and starts a background task that merges compressible trees, may show the nesting options
 * dialog, then starts one task per merged tree. Pattern-based trees are laid out in columns on a
 * roll whose length comes from the destination's plotter; with autonesting on they wait in a
 * shared FIFO so only the head key is autonested at a time. Nest-based trees get one extra nest
 * per quantity. Each finished tree is written on the UI dispatcher and added to the destination,
 * while cancellation or failure puts the trees back on the pending list.
 */
using Quaneren.Conversion.Project;
using Quaneren.Core;
using Quaneren.Core.ExtendedProperties;
using Quaneren.Core.Geometry;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Grades;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Nesting.SimpleNester;
using Quaneren.Core.PatternBuilding;
using Quaneren.Core.Plotting;
using Quaneren.Core.Slicer;
using static Quaneren.Nesting.AutoNest;
using Quaneren.Nesting.Forge;
using Quaneren.Plotting;
using Quaneren.Plotting.Plotters;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using System.Xml.Linq;
using Unity;
using Workflow.Composition;
using Workflow.Data.Configuration;
using Workflow.Data.FileSource;
using Workflow.Data.Product;
using Workflow.Orders;
using Workflow.Orders.History;
using Workflow.ProductPackaging.Grouping;
using Workflow.ProductPackaging.Interfaces;
using Workflow.ProductPackaging.Nesting;
using Workflow.ProductPackaging.Processing;
using Workflow.Properties;
using Workflow.Utilities;
using Status = Quaneren.Nesting.Forge.CNS.Status;

namespace Workflow.ProductPackaging
{
	using Resources = global::Workflow.Properties.Resources;

	/// <summary>
	/// View model for the packaging pane: pending trees live in MaterialTrees, trees sent out live
	/// in each PackageDestination, and running sends live in Operations.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public class Package : ObservableObject, IPackageMaterialTreeParent
	{
		/// <summary>
		/// nameof makes the value the literal text "PackageDragDropName".
		/// </summary>
		public static readonly string PackageDragDropName = nameof(PackageDragDropName);
		/// <summary>
		/// Horizontal gap between product columns is the widest group width times 0.15, e.g. a
		/// widest group of 200 gives a gap of 30.
		/// </summary>
		private const double PatternGroupSpacingScalar = 0.15;
		/// <summary>
		/// Label text height is the tallest group height times 0.05, e.g. 400 gives 20.
		/// </summary>
		private const double ProductLabelTextHeightScalar = 0.05;
		/// <summary>
		/// Vertical gap between the label and the y it is placed at; with y = 400 the gap is 20.
		/// </summary>
		private const double ProductLabelSpacingScalar = 0.05;
		private readonly ConfigFileSource _config;
		private readonly History _history;
		private readonly PlotterCollection _plotters;
		/// <summary>
		/// Raw selection from the view; may be null, and its items are cast to PackageMaterialTree
		/// when read.
		/// </summary>
		private IList _selectedList;
		private PackageDestination _selectedDestination;
		private RelayCommand _emptySpaceClickedCommand;
		private RelayCommand _moveSelectedToDestinationCommand;
		private RelayCommand _moveAllToDestinationCommand;
		private RelayCommand _removeAllMaterialTreesCommand;
		private RelayCommand _removeAllFilesCommand;
		private RelayCommand _recallAllMaterialTreesCommand;
		/// <summary>
		/// Serialises GetNestingLength so the parallel tree tasks of one operation compute and
		/// cache the roll length once.
		/// </summary>
		private readonly object _nestingLengthLock = new object();

		/// <summary>
		/// Guards _autoNestingTasks; every read or change of the queue takes this lock.
		/// </summary>
		private readonly object _autoNestLock = new object();
		/// <summary>
		/// One key per pattern-based tree waiting to autonest; only the key at the head may run,
		/// and it is dequeued when its forge finishes.
		/// </summary>
		private readonly Queue<Guid> _autoNestingTasks = new Queue<Guid>();

		public ObservableCollection<PackageDestination> Destinations { get; } = new ObservableCollection<PackageDestination>();
		/// <summary>
		/// Change it through AddOperation and RemoveOperation so OperationsTitle and
		/// HasCurrentOperationsChanged follow.
		/// </summary>
		public ObservableCollection<ProcessMaterialOperation> Operations { get; } = new ObservableCollection<ProcessMaterialOperation>();

		/// <summary>
		/// Handlers are attached before destinations exist; the first configured destination, if
		/// any, starts selected.
		/// </summary>
		public Package(ConfigFileSource config, Orders.Orders orders, History history)
		{
			orders.OrderProcessed += OrdersProcessed;

			_config = config;
			_history = history;
			_config.DestinationChanged += Config_DestinationsChanged;
			_config.ConfigurationChanged += Config_DestinationsChanged;
			MaterialTrees = new ObservableCollection<PackageMaterialTree>();
			// Default view over MaterialTrees; OrdersProcessed refreshes it after adding trees.
			MaterialTreesView = CollectionViewSource.GetDefaultView(MaterialTrees);
			// Device pool is read once here; GetNestingLength looks plotters up in it by id.
			_plotters = PlotterFactory.LoadDevicePool();
			CreatePackageDestinations();
			if (Destinations.Any())
				SelectedDestination = Destinations[0];
		}

		/// <summary>
		/// Builds a new list on every read; empty when nothing is selected, and Cast throws
		/// InvalidCastException if an item is not a PackageMaterialTree.
		/// </summary>
		public PackageMaterialTreeList SelectedMaterialTrees => _selectedList != null
			? new PackageMaterialTreeList(_selectedList.Cast<PackageMaterialTree>())
			: new PackageMaterialTreeList();

		/// <summary>
		/// The setter notifies the properties derived from the selection rather than SelectedList
		/// itself.
		/// </summary>
		public IList SelectedList
		{
			get { return _selectedList; }
			set
			{
				_selectedList = value;
				RaisePropertyChanged(() => SelectedMaterialTrees);
				RaisePropertyChanged(() => SelectedItem);
				RaisePropertyChanged(() => HasSelectedItem);
			}
		}

		/// <summary>
		/// Non-null only for a single selection; zero or several selected items give null.
		/// </summary>
		public PackageMaterialTree SelectedItem
		{
			get
			{
				if (_selectedList != null && _selectedList.Count == 1)
					return _selectedList[0] as PackageMaterialTree;

				return null;
			}
		}

		public bool HasSelectedItem => SelectedItem != null;

		public PackageDestination SelectedDestination
		{
			get { return _selectedDestination; }
			set
			{
				// Assigning the current instance again raises no notifications.
				if (value != _selectedDestination)
				{
					_selectedDestination = value;
					RaisePropertyChanged(() => SelectedDestination);
					RaisePropertyChanged(() => DestinationVisible);
				}
			}
		}

		/// <summary>
		/// True only when a destination is selected and it holds at least one tree.
		/// </summary>
		public bool DestinationVisible => _selectedDestination != null && _selectedDestination.MaterialTrees.Count > 0;

		public ObservableCollection<PackageMaterialTree> MaterialTrees { get; }
		public ICollectionView MaterialTreesView { get; }

		/// <summary>
		/// Each command is created on first read and reused afterwards.
		/// </summary>
		public RelayCommand EmptySpaceClickedCommand => _emptySpaceClickedCommand ?? (_emptySpaceClickedCommand = new RelayCommand(EmptySpaceClicked));
		private void EmptySpaceClicked()
		{
			// Loops over a new list built from the selection at call time, so deselecting items
			// does not change the sequence being enumerated.
			foreach (PackageMaterialTree materialTree in SelectedMaterialTrees)
			{
				materialTree.IsSelected = false;
			}
		}

		public RelayCommand MoveSelectedToDestinationCommand => _moveSelectedToDestinationCommand ?? (_moveSelectedToDestinationCommand = new RelayCommand(MoveSelectedToDestination, CanMoveSelectedToDestination));
		private void MoveSelectedToDestination()
		{
			// The selection is read once; an empty selection does nothing.
			PackageMaterialTreeList selected = SelectedMaterialTrees;
			if (selected.Any())
				MaterialTreesDropped(SelectedDestination, selected);
		}

		private bool CanMoveSelectedToDestination()
		{
			return _selectedList != null && _selectedList.Count > 0;
		}

		public RelayCommand MoveAllToDestinationCommand => _moveAllToDestinationCommand ?? (_moveAllToDestinationCommand = new RelayCommand(MoveAllToDestination, CanMoveAllToDestination));
		private void MoveAllToDestination()
		{
			// Rechecked here because OrdersProcessed calls this directly; MaterialTreesDropped
			// copies MaterialTrees before removing from it.
			if (CanMoveAllToDestination())
				MaterialTreesDropped(SelectedDestination, MaterialTrees);
		}

		private bool CanMoveAllToDestination()
		{
			return MaterialTrees.Any();
		}

		public RelayCommand RemoveAllMaterialTreesCommand => _removeAllMaterialTreesCommand ?? (_removeAllMaterialTreesCommand = new RelayCommand(RemoveAllMaterialTrees, CanRemoveAllMaterialTrees));
		private void RemoveAllMaterialTrees()
		{
			// The "do not show again" choice is saved even when the user answers No.
			if (AppSettings.Default.ShowRemoveAllMaterialTreesConfirmation)
			{
				var result = UniformMessageBox.ShowConfirmation(ApplicationContainer.MainWindow,
					Resources.RemoveAllMaterialTreesConfirmation,
					out var doNotShowAgain);

				AppSettings.Default.ShowRemoveAllMaterialTreesConfirmation = !doNotShowAgain;

				if (result != MessageBoxResult.Yes)
					return;
			}

			// Only the pending list is cleared; trees already at a destination and their files are
			// left as they are.
			MaterialTrees.Clear();
		}

		private bool CanRemoveAllMaterialTrees()
		{
			return MaterialTrees.Any();
		}

		/// <summary>
		/// Handles the DestinationChanged event of the config control. When a
		/// change is made this will save off the selected destination name,
		/// generate the new destinations, and select the previously used
		/// destination again if it exists.
		/// </summary>
		private void Config_DestinationsChanged(object sender, EventArgs e)
		{
			// After config change, may have modified ctx
			Application.Current.Dispatcher.Invoke(() =>
			{
				// Workaround: first, deselect ctx and desinations (to let
				// datagrid recover)...
				PackageDestination temp = _selectedDestination;
				// SelectedDestination is set to null while the destinations are rebuilt.
				SelectedDestination = null;

				// ... then create destinations
				CreatePackageDestinations();

				// ... Finally restore selection
				if (temp != null)
				{
					// The destinations are new objects, so the old one is matched by name and
					// path; if none matches the first one is used, or null when there are none.
					SelectedDestination =
						Destinations.FirstOrDefault(d => d.Name == temp.Name && d.Path == temp.Path) ??
						Destinations.FirstOrDefault();
				}
				else
				{
					SelectedDestination = Destinations.FirstOrDefault();
				}
			});
		}

		/// <summary>
		/// Every new PackageDestination gets MaterialTreesDropped as its drop callback, so all
		/// destinations use the same send pipeline; references to the previous destination objects
		/// no longer appear in Destinations.
		/// </summary>
		private void CreatePackageDestinations()
		{
			Destinations.Clear();
			foreach (Data.Configuration.Destination destination in _config.GetConfig().Destinations)
			{
				Destinations.Add(new PackageDestination(destination, MaterialTreesDropped));
			}
		}

		/// <summary>
		/// Builds a three-line label (product name, product id, order id) whose left edge is at x
		/// and whose lower edge is at y plus 5% of y. For x = 100, y = 400 and text 60 by 30 the
		/// padding is 20 and the centre is (130, 435), so the text spans x 100 to 160 and y 420 to
		/// 450.
		/// </summary>
		private static Pattern CreateProductLabelPattern(PropertyListPatternBuilder builder, MaterialTree materialTree, double x, double y)
		{
			var pl = new Dictionary<string, string>
			{
				{ Resources.ProductName + ":", materialTree.ProductName },
				{ Resources.ProductID + ":", materialTree.ProductId },
				{ Resources.OrderID + ":", materialTree.OrderId }
			};

			Pattern infoTextPattern = builder.BuildPattern(pl);

			RectangularBounds textBounds = infoTextPattern.GetBounds();
			double textPadding = y * ProductLabelSpacingScalar;
			var centerPoint = new Point2d(
				x + textBounds.Width / 2,
				y + textPadding + textBounds.Height / 2);

			return infoTextPattern.With(location: centerPoint);
		}

		/// <summary>
		/// Groups the patterns contained within a material tree, spacing those
		/// patterns according to the PatternGroupSpacingScalar.
		/// </summary>
		private static IEnumerable<Pattern> GroupPatterns(PackageMaterialTree materialTree, double customStackHeight, out Dictionary<Guid, Group> groups)
		{
			// One ProductPatternGroup per inner MaterialTree; groupIds gives trees that share a
			// grouping key the same group Guid.
			var patternGroups = new List<ProductPatternGroup>();
			var groupIds = new Dictionary<object, Guid>();

			foreach (MaterialTree mt in materialTree.MaterialTrees)
			{
				object groupKey;
				// Default gives every tree its own group; BinId maps a null bin to the empty
				// string so trees without a bin share one group; the other options group trees
				// with equal values, with boxed quantities compared by value.
				switch (AppSettings.Default.SelectedGroupColumnType)
				{
					case GroupColumnType.Default:
						groupKey = Guid.NewGuid();
						break;
					case GroupColumnType.BinId:
						groupKey = mt.Bin ?? string.Empty;
						break;
					case GroupColumnType.OrderId:
						groupKey = mt.OrderId;
						break;
					case GroupColumnType.Quantity:
						groupKey = mt.Quantity;
						break;
					case GroupColumnType.ProductId:
						groupKey = mt.ProductId;
						break;
					default:
						throw new ArgumentOutOfRangeException(nameof(AppSettings.Default.SelectedGroupColumnType),
							$"Group column type {AppSettings.Default.SelectedGroupColumnType} not supported.");
				}

				if (!groupIds.ContainsKey(groupKey))
				{
					groupIds[groupKey] = Guid.NewGuid();
				}

				Guid groupId = groupIds[groupKey];
				RectangularBounds productGroupBounds;
				IReadOnlyList<Pattern> patterns;

				// Keeps each project file's patterns in their relative positions and places the
				// projects left to right. Each project's bounds are moved to start at (offset + 1,
				// 1): for bounds 0 to 50 by 0 to 20 (centre 25,10) and offset 0, a pattern at
				// (10,5) goes to (11,6), and offset then becomes 50.
				if (AppSettings.Default.PlacePatternsByProjectLocation)
				{
					var mtpatterns = new List<Pattern>();
					double offset = 0;

					// Group by project...
					foreach (var group in 
						from p in mt.Patterns
						group p by p.ProjectFileName)
					{
						var groupBounds = new RectangularBounds(group.Select(p => p.Pattern.GetPresentationBounds()));

						mtpatterns.AddRange(group.Select(p => p.Pattern.With(
							location: p.Pattern.Location - groupBounds.Center + new Point2d(offset + groupBounds.Width * 0.5 + 1, groupBounds.Height * 0.5 + 1),
							group: groupId)));

						offset += groupBounds.Width;
					}

					productGroupBounds = new RectangularBounds(mtpatterns.Select(p => p.GetPresentationBounds()));
					patterns = mtpatterns;
				}
				else
				{
					// Otherwise the simple nester packs the patterns with 1 unit spacing and
					// stacks them up to customStackHeight, tagging them with the group Guid.
					var nestablePatterns = mt.Patterns.Select(p => new NestablePattern(p.Pattern));
					var result = SimpleNester<Pattern>.Run(new SimpleNesterOptions<Pattern>(
						nestablePatterns,
						groupId,
						applyMinimumSpacing: true,
						horizontalMinimumSpacing: 1,
						verticalMinimumSpacing: 1,
						stackingOption: SimpleNesterStackOption.UseCustomHeight,
						maxStack: customStackHeight));
					productGroupBounds = result.Bounds;
					patterns = result.Results.Values.Select(p => p.Value).ToList();
				}

				patternGroups.Add(new ProductPatternGroup(mt, patterns, productGroupBounds));
			}

			// Column gap is shared by all columns and derives from the widest group.
			double maximumPatternWidth =
				patternGroups.Max(g => g.Bounds.Width) * PatternGroupSpacingScalar;

			double columnPosition = 0;

			// The tallest group sets both the label text height and the y at which every label is
			// placed.
			double maximumPatternFeatureSize = patternGroups.Max(g => g.Bounds.Height);

			var groupedAndSpacedPatterns = new List<Pattern>();

			// Find a layer we can use for labels.
			Layer labelLayer = materialTree.ToolReferenceMap
				.FirstOrDefault(p => p.Value.ProcessType == ProcessType.Mark)
				.Key;

			if (labelLayer == null)
				labelLayer = materialTree.ToolReferenceMap.First().Key;

			var builder = new PropertyListPatternBuilder(new PropertyListPatternBuilderOptions(
				labelLayer, maximumPatternFeatureSize * ProductLabelTextHeightScalar, 0.4));

			// Keyed by group Guid; when several trees share a Guid, the Group comes from the first
			// of them reached in column order.
			groups = new Dictionary<Guid, Group>();

			int iCol = 0;
			// Colours are assigned per new group; when the palette runs out each colour is
			// lightened with alpha 192 and the index restarts, so later rounds are paler than
			// earlier ones.
			var groupColors = PackageGroupColors.GetColorsWithAlpha(255);
			// Columns are laid out in the order given by GetGroupOrderKey; trees with no patterns
			// take no column and no colour.
			foreach (ProductPatternGroup patternGroup in patternGroups.OrderBy(g => g.GetGroupOrderKey()))
			{
				if (patternGroup.Patterns.Any())
				{
					// Re-create patterns (change GUID) so NestingForge does not take old ones for patterns filtering...
					List<Pattern> patternCopies = patternGroup.Patterns.Select(p => p.With(
						// new GUID!
						Guid.NewGuid(),
						null, null, null, null, null, null,
						// apply offset
						p.Location + new Point2d(columnPosition, 0),
						null, null, null, null,
						PatternFillColorStyle.Group, null, null,
						PatternFillColorStyle.Group, null, true,
						CopyFillColorStyle.Group)).ToList();

					// The group Guid is read from the first pattern of the tree.
					Guid groupKey = patternGroup.Patterns[0].Group;
					if (!groups.TryGetValue(groupKey, out Group g))
					{
						// The palette index advances only when a new Group is created, so trees
						// sharing a group share its colour.
						HSLColor color = (HSLColor)groupColors[iCol];
						iCol++;
						if (iCol >= groupColors.Count)
						{
							groupColors = groupColors.Select(c => PastelColors.LightenColorWithAlpha(c, (byte)192)).ToList().AsReadOnly();
							iCol = 0;
						}
						g = new Group(
							groupKey,
							patternGroup.GetGroupName(),
							patternGroup.GetGroupProjectionLabel(),
							color,
							patternGroup.Patterns.Select(p => p.PersistentId).ToList());
						groups.Add(g.Id, g);
					}

					groupedAndSpacedPatterns.AddRange(patternCopies);

					// The column advance is the wider of the group and its label plus the shared
					// gap. With a widest group of 200 (gap 30), a group 120 wide and a label 140
					// wide, the next column starts 170 further right.
					double patternWidth = patternGroup.Bounds.Width;

					if (AppSettings.Default.CreateProductLabelPattern)
					{
						// product label above group
						Pattern p = CreateProductLabelPattern(builder, patternGroup.MaterialTree, columnPosition, maximumPatternFeatureSize);
						groupedAndSpacedPatterns.Add(p);
						patternWidth = Math.Max(patternWidth, p.GetBounds().Width);
					}

					columnPosition += patternWidth + maximumPatternWidth;
				}
			}
			return groupedAndSpacedPatterns;
		}

		#region Processing Methods

		/// <summary>
		/// True while any send is running; OperationsTitle adds the count, e.g. "Operations (2)".
		/// </summary>
		public bool HasCurrentOperations => Operations.Any();
		public event EventHandler HasCurrentOperationsChanged;

		private void OnHasCurrentOperationsChanged()
		{
			HasCurrentOperationsChanged?.Invoke(this, EventArgs.Empty);
			RaisePropertyChanged(() => OperationsTitle);
		}

		public string OperationsTitle
		{
			get
			{
				if (!HasCurrentOperations)
					return Resources.Operations;
				return $"{Resources.Operations} ({Operations.Count})";
			}
		}

		/// <summary>
		/// Every added operation must later go through RemoveOperation so the count and title drop
		/// again.
		/// </summary>
		public void AddOperation(ProcessMaterialOperation operation)
		{
			Operations.Add(operation);
			OnHasCurrentOperationsChanged();
		}

		private void RemoveOperation(ProcessMaterialOperation operation)
		{
			// HasBeenRemoved lets DropMaterialTaskCanceled skip an operation that has already been
			// taken out, so its trees are not recalled twice.
			Operations.Remove(operation);
			operation.HasBeenRemoved = true;

			// Stop waiting if there are no operations
			if (!HasCurrentOperations)
			{
				lock (_autoNestLock)
				{
					_autoNestingTasks.Clear();
				}
			}

			OnHasCurrentOperationsChanged();
		}

		/// <summary>
		/// Entry point for all sends. A null destination does nothing; with no destinations or a
		/// missing folder an error is shown and the trees stay pending.
		/// </summary>
		private void MaterialTreesDropped(PackageDestination destination, IEnumerable<PackageMaterialTree> materialTrees)
		{
			if (destination == null)
				return;

			if (Destinations.Count == 0 || !Directory.Exists(destination.Path))
			{
				UniformMessageBox.ShowError(ApplicationContainer.MainWindow, Resources.DestinationPathNotFoundError);
				return;
			}

			// Copied first because the source may be MaterialTrees itself (MoveAllToDestination),
			// and removing from a collection while enumerating it throws.
			var selectedMaterialTrees = materialTrees.ToList();

			foreach (PackageMaterialTree item in selectedMaterialTrees)
				MaterialTrees.Remove(item);

			// One token source per operation; passing its token to StartNew keeps the task from
			// starting if the token is cancelled before it is scheduled.
			var cancelSource = new CancellationTokenSource();
			var operation = new ProcessMaterialOperation(
				selectedMaterialTrees,
				destination,
				cancelSource,
				DropMaterialTaskCompleted);

			AddOperation(operation);
			Task.Factory.StartNew(DropMaterialTreesTask, operation, cancelSource.Token);
		}

		/// <summary>
		/// Background part of a send. Each pass takes the first remaining tree as parent and lets
		/// it absorb later trees, scanning from the end so RemoveAt does not shift unvisited
		/// indices. Example: A, B, C where A absorbs C gives compressed [A, B], ProcessedMaterials
		/// 3 and TotalFiles 2, one output file per compressed tree.
		/// </summary>
		private void DropMaterialTreesTask(object e)
		{
			var operation = (ProcessMaterialOperation)e;
			try
			{
				FileNaming fileTags = _config.GetConfig().FileTags;
				var uncompressedTrees = new List<PackageMaterialTree>(operation.MaterialTrees);
				var compressedTrees = new List<PackageMaterialTree>();
				while (uncompressedTrees.Count > 0)
				{
					PackageMaterialTree parent = uncompressedTrees[0];
					if (parent.CanCompress)
					{
						for (int i = uncompressedTrees.Count - 1; i >= 1; i--)
						{
							if (parent.CompressMaterialTree(uncompressedTrees[i]))
							{
								uncompressedTrees.RemoveAt(i);
								operation.ProcessedMaterials++;
							}
						}
					}

					uncompressedTrees.RemoveAt(0);
					operation.ProcessedMaterials++;
					operation.TotalFiles++;
					compressedTrees.Add(parent);
				}

				// Set before the cancellation check so a cancel from here on recalls the
				// compressed trees (which uncompress) instead of the raw list.
				operation.CompressedMaterialTrees = compressedTrees;

				if (operation.CancelToken.IsCancellationRequested)
				{
					DropMaterialTaskCanceled(operation);
					return;
				}

				// If the setting is enabled, open the nesting options
				// dialog to adjust nesting settings.
				if (AppSettings.Default.EnableAutonesting && AppSettings.Default.ShowNestingOptions)
				{
					ShowNestingOptions(operation, compressedTrees);
				}

				// The compressed trees are processed in parallel, one task each, all sharing the
				// operation's token.
				foreach (PackageMaterialTree materialTree in compressedTrees)
				{
					Task.Factory.StartNew(() =>
					{
						ProcessMaterialTreeTask(operation, materialTree, fileTags);
					}, operation.CancelToken.Token);
				}
			}
			catch (OperationCanceledException)
			{
				Debugger.Break();
			}
			catch (Exception ex)
			{
				// Each inner exception of an AggregateException is logged on its own.
				if (ex is AggregateException aggregateException)
				{
					foreach (Exception inner in aggregateException.InnerExceptions)
					{
						Logger.LogException(inner);
					}
				}
				else
				{
					Logger.LogException(ex);
				}

				DropMaterialTaskFailed(operation);
			}
		}

		/// <summary>
		/// Builds a project for one compressed tree and hands it to autonesting or straight to
		/// MaterialTreeCompleted; any exception ends the whole operation.
		/// </summary>
		private void ProcessMaterialTreeTask(ProcessMaterialOperation operation, PackageMaterialTree materialTree, FileNaming fileTags)
		{
			try
			{
				switch (materialTree.ProductType)
				{
					case ProductType.PatternBased:
					{
						// Create roll instance.
						var material = new RollInstance(
							materialTree.MaterialTemplate,
							GetNestingLength(operation),
							new FlawCollection());

						// Create material collection.
						var materialTemplateCollection = new MaterialTemplateCollection(
							new List<MaterialTemplate>(new[] { materialTree.MaterialTemplate }));

						var materialCollection = new MaterialCollection(
							materialTemplateCollection,
							new MaterialInstanceCollection(new List<MaterialInstance>(new[] { material })));

						// Create nest collection.
						var nest = new Nest(material, new List<Copy>(), materialTree.NestName);
						// Stacking is limited to one unit less than the nest width.
						IEnumerable<Pattern> patterns = GroupPatterns(materialTree, nest.Width - 1, out Dictionary<Guid, Group> groups);

						var project = new PresentationProject(
							patterns,
							materialCollection,
							new NestCollection(new[] { nest }),
							groups,
							new ReadOnlyDictionary<Layer, ToolReference>(materialTree.ToolReferenceMap),
							Quaneren.Core.Project.SavedState.NotPersisted,
							nest,
							nest.Material.Template);

						// The key is queued before AutoNestPatterns starts waiting, so queue order
						// decides which tree autonests first.
						if (AppSettings.Default.EnableAutonesting)
						{
							var pk = Guid.NewGuid();
							lock (_autoNestLock)
								_autoNestingTasks.Enqueue(pk);

							AutoNestPatterns(operation, project, materialTree, fileTags, pk);
						}
						else
						{
							if (operation.CancelToken.IsCancellationRequested)
							{
								DropMaterialTaskCanceled(operation);
							}
							else
							{
								MaterialTreeCompleted(operation, project, materialTree, fileTags);
							}
						}

						break;
					}
					case ProductType.NestBased:
						// A nest-based tree with no nests falls through to the throw below, which
						// the catch turns into a failed operation.
						if (materialTree.Nests.Any())
						{
							// Create Pattern and Nest collections
							var properties = new List<ExtendedPatternProperty>
							{
								new ProductIdProperty(materialTree.ProductId),
								new ProductQuantityProperty(materialTree.Quantity),
								new OrderIdProperty(materialTree.OrderId),
							};
							if (!string.IsNullOrWhiteSpace(materialTree.Bin))
							{
								properties.Add(new BinProperty(materialTree.Bin));
							}
							var extendedProperties = new ExtendedPropertyCollection(properties);

							// Maps each original pattern to a copy with a new persisted id and the
							// order properties; ReplacePatterns applies the map once the project
							// exists.
							var patternLookup = new Dictionary<Pattern, Pattern>();
							foreach (Pattern p in materialTree.Patterns)
							{
								patternLookup.Add(p, p.With(
									persistedId: Guid.NewGuid(),
									extendedPatternProperties: extendedProperties));
							}

							var nests = new List<Nest>();
							var templates = new List<MaterialTemplate>(new[] { materialTree.MaterialTemplate });
							var instances = new List<MaterialInstance>();
							foreach (Nest nest in materialTree.Nests)
							{
								nests.Add(nest);
								instances.Add(nest.Material);
								// Adds quantity minus one copies of each nest; for quantity 3 and
								// nest "N1" the nests are N1, N1_2 and N1_3, all on the same
								// material instance with cloned copies. A quantity of 1 or less
								// adds none.
								for (int i = 2; i <= materialTree.Quantity; i++)
								{
									string copyNestName = $"{nest.Name}_{i}";
									var copyNest = new Nest(
										nest.Material,
										new CopyCollection(nest.Copies).Clone(),
										copyNestName,
										nest.TargetBiteSize,
										hidePerimeter: null,
										qualityZones: null);

									nests.Add(copyNest);
									instances.Add(copyNest.Material);
								}
							}
							var materialCollection = new MaterialCollection(
							new MaterialTemplateCollection(templates),
							new MaterialInstanceCollection(instances));

							// Create project from collections
							// Replace nesting GUIDS from the inserted material tree on the project
							var project = new PresentationProject(
								materialTree.Patterns,
								materialCollection,
								new NestCollection(nests),
								new ReadOnlyDictionary<Layer, ToolReference>(materialTree.ToolReferenceMap),
								Quaneren.Core.Project.SavedState.NotPersisted);
							project.ReplacePatterns(patternLookup);

							if (operation.CancelToken.IsCancellationRequested)
							{
								DropMaterialTaskCanceled(operation);
							}
							else
							{
								MaterialTreeCompleted(operation, project, materialTree, fileTags);
							}

							break;
						}

						throw new ArgumentOutOfRangeException();
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
			catch (Exception ex)
			{
				// Parallel tree tasks share this lock: the first failure cancels the operation,
				// logs and reports once, and later failures see the cancelled token and stay
				// silent.
				lock (operation.OperationLock)
				{
					if (!operation.CancelToken.IsCancellationRequested)
					{
						operation.Cancel();
						Logger.LogException(ex);
						DropMaterialTaskFailed(operation);
					}
				}
			}
		}

		/// <summary>
		/// Polls every 250 ms on this worker thread until its key is at the head of the queue or
		/// the operation is cancelled, then runs the forge; the key leaves the queue when
		/// NestingTaskFinished fires.
		/// </summary>
		private void AutoNestPatterns(ProcessMaterialOperation operation, PresentationProject project, PackageMaterialTree materialTree, FileNaming fileTags, Guid processingKey)
		{
			while (true)
			{
				lock (_autoNestLock)
				{
					if (_autoNestingTasks.Peek() == processingKey || operation.CancelToken.IsCancellationRequested)
						break;
				}

				Thread.Sleep(250);
			}

			if (operation.CancelToken.IsCancellationRequested)
			{
				lock (_autoNestLock)
				{
					// Removes only this key, wherever it sits in the queue, so the order of the
					// other waiting keys is kept.
					List<Guid> remainingKeys = _autoNestingTasks.Where(k => k != processingKey).ToList();
					_autoNestingTasks.Clear();
					foreach (Guid key in remainingKeys)
						_autoNestingTasks.Enqueue(key);
				}

				DropMaterialTaskCanceled(operation);
				return;
			}

			// Only nestable patterns are passed, bounded by the current nest's material;
			// ReplaceProjectNests receives the forge's result.
			var forge = new AutoNestingForge(
				project,
				project.Patterns.Where(p => p.IsNestable).ToList(),
				project.CurrentNest.Material.GetBounds(),
				AppSettings.Default,
				AppSettings.Default.GetAutoNestingSnappingAxes(),
				project.CurrentMaterialTemplate.EdgeSpacing,
				project.CurrentMaterialTemplate.CopySpacing,
				new DefaultNestSettings(),
				AppSettings.Default.AutonestSettings,
				AppSettings.Default.ForgeSettings,
				AppSettings.Default.LengthUnits,
				ReplaceProjectNests,
				() => { });

			// The forge is stored on the operation.
			operation.AutoNester = forge;

			// Add any custom nesting parameters that
			// have been set by the user
			if (operation.NestingData.TryGetValue(materialTree.MaterialId, out NestingDataContainer data))
			{
				foreach (NestPreset preset in data.NestPresets)
				{
					forge.NestPresets.Add(preset);
				}
				forge.DefaultNestWidth = data.DefaultNestWidth;
				forge.DefaultNestHeight = data.DefaultNestHeight;
				forge.AlignmentManager = data.AlignmentManager;
			}

			// The handler detaches itself first so it runs once per forge, and its Dequeue frees
			// the head of the queue for the next waiting tree.
			EventHandler<Status> nestingTaskFinished = null;
			nestingTaskFinished = (sender, status) =>
			{
				forge.NestingTaskFinished -= nestingTaskFinished;

				try
				{
					lock (_autoNestLock)
						_autoNestingTasks.Dequeue();

					// Canceled status or a cancelled token takes the cancel path, Ok writes the
					// file, and any other status fails the operation.
					if (status == Status.Canceled || operation.CancelToken.IsCancellationRequested)
					{
						DropMaterialTaskCanceled(operation);
					}
					else if (status == Status.Ok)
					{
						operation.NestedFiles++;
						MaterialTreeCompleted(operation, project, materialTree, fileTags);
					}
					else
					{
						DropMaterialTaskFailed(operation);
					}
				}
				catch (Exception ex)
				{
					lock (operation.OperationLock)
					{
						if (!operation.CancelToken.IsCancellationRequested)
						{
							operation.Cancel();
							Logger.LogException(ex);
							DropMaterialTaskFailed(operation);
						}
					}
				}
			};
			forge.NestingTaskFinished += nestingTaskFinished;

			forge.StartProcess();
		}

		/// <summary>
		/// The operation lock serialises unique file name selection across parallel trees. Writing,
		/// adding to the destination and counting run on the UI thread; when ProcessedFiles reaches
		/// TotalFiles (e.g. the second of 2) CompletedAction runs.
		/// </summary>
		private void MaterialTreeCompleted(ProcessMaterialOperation operation, PresentationProject project, PackageMaterialTree materialTree, FileNaming fileTags)
		{
			lock (operation.OperationLock)
			{
				string destinationPath = operation.Destination.Path;
				string completePath = Utilities.Utilities.GetUniqueFileName(
					destinationPath,
					fileTags,
					materialTree,
					out bool pathChanged,
					out string fileName);

				materialTree.FileName = fileName;
				materialTree.PathName = completePath;
				materialTree.PathChanged = pathChanged;

				Application.Current.Dispatcher.Invoke(() =>
				{
					WriteProjectArchive(completePath, project);
					operation.Destination.MaterialTrees.Add(materialTree);
					operation.ProcessedFiles++;

					if (operation.ProcessedFiles == operation.TotalFiles)
						operation.CompletedAction(operation);
				});

				// Logged after the UI work, still inside the operation lock.
				ApplicationContainer.OrderLog.LogFile(operation.Destination, materialTree);
			}
		}

		/// <summary>
		/// Runs at most once per operation: RemoveOperation sets HasBeenRemoved inside the
		/// synchronous dispatcher call while the lock is held, and later calls return early. Trees
		/// go back to the pending list, uncompressed when compression had finished.
		/// </summary>
		private void DropMaterialTaskCanceled(ProcessMaterialOperation operation)
		{
			lock (operation.OperationLock)
			{
				if (operation.HasBeenRemoved)
					return;

				RaisePropertyChanged(() => SelectedMaterialTrees);

				Application.Current.Dispatcher.Invoke(() =>
				{
					RemoveOperation(operation);

					if (operation.CompressedMaterialTrees != null)
					{
						foreach (PackageMaterialTree materialTree in operation.CompressedMaterialTrees)
						{
							RecallMaterialTree(materialTree);
						}
					}
					else
					{
						RecallUncompressedMaterialTrees(operation.MaterialTrees);
					}
				});
			}
		}

		/// <summary>
		/// The error box is shown before the cancel path; Monitor locks are reentrant, so the
		/// nested lock in DropMaterialTaskCanceled on this thread does not block.
		/// </summary>
		private void DropMaterialTaskFailed(ProcessMaterialOperation operation)
		{
			lock (operation.OperationLock)
			{
				UniformMessageBox.ShowError(ApplicationContainer.MainWindow, Resources.ErrorSendingFiles);
				DropMaterialTaskCanceled(operation);
			}
		}

		/// <summary>
		/// The order log and history update at once; the one-shot timer removes the operation a
		/// second later, or recalls its trees if it was cancelled meanwhile.
		/// </summary>
		private void DropMaterialTaskCompleted(ProcessMaterialOperation operation)
		{
			RaisePropertyChanged(() => SelectedMaterialTrees);

			var timer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Normal, (sender, e) =>
			{
				((DispatcherTimer)sender).Stop();

				if (operation.CancelToken.IsCancellationRequested)
				{
					DropMaterialTaskCanceled(operation);
					return;
				}

				RemoveOperation(operation);

				// Only after the last running operation, when the setting is on, every existing
				// file of the selected destination is passed quoted in one argument string to the
				// configured executable.
				if (!HasCurrentOperations && AppSettings.Default.OpenCreatedFilesAutomatically)
				{
					try
					{
						var sb = new StringBuilder();
						foreach (string file in SelectedDestination.MaterialTrees.Select(m => m.PathName).Where(File.Exists))
						{
							sb.Append("\"" + file + "\" ");
						}

						Process.Start(ApplicationContainer.PatternSmithPath, sb.ToString());
					}
					catch (Exception ex)
					{
						Logger.LogException(ex);
						UniformMessageBox.ShowError(ApplicationContainer.MainWindow, Resources.ErrorLaunchingPatternSmith);
					}
				}
			}, Application.Current.Dispatcher);

			timer.Start();
			ApplicationContainer.OrderLog.WriteLog();
			_history.GetFiles();
		}

		/// <summary>
		/// Cached on the operation after the first call. No matching rectangular plotter gives the
		/// default length; a conveyor uses the default unless a ConveyorNestLengthOverride element
		/// in the user settings file parses (current culture); any error while reading leaves the
		/// default; other plotters give their Length.
		/// </summary>
		private PositiveDouble GetNestingLength(ProcessMaterialOperation operation)
		{
			lock (_nestingLengthLock)
			{
				if (operation.DestinationNestingLength.HasValue)
					return operation.DestinationNestingLength.Value;

				Data.Configuration.Destination destination = operation.Destination.Destination;
				// Find plotter based on location (min distance as defined per formula), then read length
				var plotter = _plotters.FirstOrDefault(p => p.Id == destination.SelectedPlotterId) as RectangularPlotter;

				double lengthInMeters;
				if (plotter == null)
				{
					// No plotter.
					lengthInMeters = AppSettings.Default.DefaultPlotterLength;
				}
				else if (plotter.IsConveyor)
				{
					// Conveyor...
					lengthInMeters = AppSettings.Default.DefaultPlotterLength;
					try
					{
						string ofile = Path.Combine(Quaneren.Core.Constants.QuanerenPatternSmithDataPath, "user.settings");
						if(File.Exists(ofile))
						{
							using(FileUtilities.OpenStreamResult openResult = FileUtilities.CallabexOpenStream(ofile, FileMode.Open, FileAccess.ReadWrite, FileShare.None, 3, 100, true))
							{
								if(openResult.Success)
								{
									XElement xe = XDocument.Load(openResult.Stream).Descendants().FirstOrDefault(e => e.Name.LocalName == "ConveyorNestLengthOverride");
									if(xe != null)
									{
										if(double.TryParse(xe.Value, out double newval))
											lengthInMeters = newval;
									}
								}
							}
						}
					}
					catch
					{ }
				}
				else
				{
					// Normal plotter.
					lengthInMeters = plotter.Length;
				}

				operation.DestinationNestingLength = new PositiveDouble(lengthInMeters);
				return operation.DestinationNestingLength.Value;
			}
		}

		/// <summary>
		/// Writes the project archive.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <param name="project">The project.</param>
		private static void WriteProjectArchive(string fileName, PresentationProject project)
		{
			// Adds two autonest settings, then saves with a 640 by 400 preview image; failures are
			// logged and shown but not rethrown, so the tree is still counted and added to the
			// destination.
			try
			{
				project.AddAutoNestSettings(new ScaposSettings(enablePlacementGroups: true));
				project.AddAutoNestSettings(AppSettings.Default.ForgeSettings);
				ProjectFileUtility.SaveAsProject(fileName, project, ApplicationContainer.LogHelper, true,
					Quaneren.Presentation.Core.Editors.ProjectUtilities.GetBitmapSource(project, new System.Windows.Size(640, 400), ApplicationContainer.Default.Resolve<IToolCollectionSource>(), new DefaultNestSettings()));
			}
			catch (Exception ex)
			{
				Logger.LogException(ex);
				UniformMessageBox.ShowError(ApplicationContainer.MainWindow, string.Format(Resources.FailedToWriteProjectFile, fileName));
			}
		}

		/// <summary>
		/// Forge callback: replaces all nests of the project with those built from the result and
		/// passes back the yield.
		/// </summary>
		private void ReplaceProjectNests(AutoNestingResult nests, out double yield)
		{
			List<Nest> materialNests = AutoNestingForge.GetReplacedNests(nests, 0, out yield);
			nests.Project.ReplaceAllNests(materialNests);
		}

		/// <summary>
		/// Runs on the background send task; the dialog is shown on the UI thread and this thread
		/// waits for it. A cancelled dialog leaves NestingData empty; TryAdd keeps the first
		/// container per material id.
		/// </summary>
		private void ShowNestingOptions(ProcessMaterialOperation operation, IReadOnlyCollection<PackageMaterialTree> materialTrees)
		{
			var materialLength = GetNestingLength(operation);

			var results = Application.Current.Dispatcher.Invoke(() =>
				NestingOptionsDialog.ShowDialog(materialTrees, materialLength));

			// If user cancels dialog, results will be null.
			if (results == null)
				return;

			foreach (NestingDataContainer container in results)
			{
				operation.NestingData.TryAdd(container.MaterialId, container);
			}
		}

		#endregion Processing Methods

		#region Event Listeners

		/// <summary>
		/// Wraps every tree of every order as pending; with automatic moving on, all pending trees,
		/// not only the new ones, go to the selected destination, and nothing moves when none is
		/// selected.
		/// </summary>
		private void OrdersProcessed(object sender, IEnumerable<Order> orders)
		{
			foreach (Order order in orders)
			{
				foreach (MaterialTree materialTree in order.MaterialTrees)
				{
					MaterialTrees.Add(new PackageMaterialTree(materialTree, this));
				}
			}

			MaterialTreesView.Refresh();

			if (Destinations.Any() && AppSettings.Default.MoveOrdersToDestinationAutomatically)
			{
				MoveAllToDestination();
			}
		}

		#endregion Event Listeners

		#region Private Methods

		/// <summary>
		/// Uncompresses the tree into its originals, removes it from the currently selected
		/// destination, returns the originals to the pending list and records the recall in the
		/// order log.
		/// </summary>
		public void RecallMaterialTree(PackageMaterialTree materialTree)
		{
			List<PackageMaterialTree> trees = materialTree.UncompressMaterialTrees();

			SelectedDestination?.MaterialTrees.Remove(materialTree);

			RecallUncompressedMaterialTrees(trees);

			if (SelectedDestination != null)
			{
				ApplicationContainer.OrderLog.RecallLogFile(SelectedDestination, materialTree);
			}
			RaisePropertyChanged(() => DestinationVisible);
		}

		private void RecallUncompressedMaterialTrees(IEnumerable<PackageMaterialTree> materialTrees)
		{
			foreach (PackageMaterialTree uncompressedTree in materialTrees)
				MaterialTrees.Add(uncompressedTree);
		}

		/// <summary>
		/// Affects only the selected destination's list; the tree does not return to the pending
		/// list.
		/// </summary>
		public void RemoveMaterialTree(PackageMaterialTree materialTree)
		{
			SelectedDestination?.MaterialTrees.Remove(materialTree);
		}

		public RelayCommand RemoveAllFilesCommand => _removeAllFilesCommand ?? (_removeAllFilesCommand = new RelayCommand(RemoveAllFiles, CanRemoveAllFiles));
		private void RemoveAllFiles()
		{
			// Clears only the list; this code touches no files on disk.
			SelectedDestination?.MaterialTrees.Clear();
		}

		private bool CanRemoveAllFiles()
		{
			PackageDestination destination = SelectedDestination;
			return destination != null && destination.MaterialTrees.Any();
		}

		public RelayCommand RecallAllMaterialTreesCommand => _recallAllMaterialTreesCommand ?? (_recallAllMaterialTreesCommand = new RelayCommand(RecallAllMaterialTrees, CanRecallAllMaterialTrees));
		/// <summary>
		/// Iterates a copy so the destination list may change during the loop; &amp;= keeps going
		/// after a failure so every tree is tried and one warning covers all failures.
		/// </summary>
		private void RecallAllMaterialTrees()
		{
			if (SelectedDestination == null)
				return;

			bool successful = true;

			foreach (PackageMaterialTree materialTree in SelectedDestination.MaterialTrees.ToList())
			{
				successful &= materialTree.RecallMaterialTree(false);
			}

			if (!successful)
				UniformMessageBox.ShowWarning(ApplicationContainer.MainWindow, Resources.CouldNotRecallFilesError);
		}

		private bool CanRecallAllMaterialTrees()
		{
			PackageDestination destination = SelectedDestination;
			return destination != null && destination.MaterialTrees.Any();
		}

		#endregion Private Methods
	}
}
