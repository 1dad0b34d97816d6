/*
 * Drives one tool entry in a toolbox group, where the entry can be renamed, have its properties
 * edited in a dialog, be remapped to another tool, or be removed. Every edit builds a new Tool
 * (WithName, WithRemap or MakeTool) and swaps it into the shared tool collection. Any tools
 * remapped to the old instance are then rewritten to point at the new one, the toolbox groups are
 * refreshed, and each open project document's editor receives the old and new tool. The view must
 * hand over its "ToolControl" element through InterfaceWithView so the remap popup has something
 * to be placed against.
 */
namespace Quaneren.PatternSmith.Toolbox
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls.Primitives;
	using System.Windows.Input;
	using GalaSoft.MvvmLight.CommandWpf;
	using Quaneren.Core;
	using Quaneren.Core.Plotting;
	using Quaneren.Presentation.Core;
	using Quaneren.Presentation.Core.Data;
	using Quaneren.Presentation.Core.Documents;
	using Quaneren.PatternSmith.Toolbox.Properties;
	using Quaneren.PatternSmith.ProjectEditing;
	using Quaneren.PatternSmith.ToolPriority;
	using Resources = Quaneren.PatternSmith.Properties.Resources;
	public class ProcessTool : ObservableObject, IViewObtainer
	{
		public ProcessTool(DocumentManager documentManager, IToolCollectionSource collectionSource, ToolboxGroups toolboxGroups, ProcessGroup processGroup, Tool tool)
		{
			DocumentManager = documentManager ?? throw new ArgumentNullException(nameof(documentManager));
			CollectionSource = collectionSource ?? throw new ArgumentNullException(nameof(collectionSource));
			_toolboxGroups = toolboxGroups ?? throw new ArgumentNullException(nameof(toolboxGroups));
			_processGroup = processGroup ?? throw new ArgumentNullException(nameof(processGroup));
			_tool = tool ?? throw new ArgumentNullException(nameof(tool));
		}
		#region IViewObtainer Implementation
		/// <summary>
		/// Only the "ToolControl" name is kept, and any other name is ignored; an instance that is
		/// not a UIElement throws InvalidCastException from the cast.
		/// </summary>
		public void InterfaceWithView(string name, object instance)
		{
			if (name == "ToolControl")
				_toolControl = (UIElement)instance;
		}
		#endregion

		/// <summary>
		/// Finds every tool whose Remap references sourceTool and replaces it with a copy remapped
		/// to destinationTool, which is null when called from Remove. It returns true when at least
		/// one tool was rewritten. ToList takes a snapshot first, so Replace does not change the
		/// collection while the Where query is still reading it.
		/// </summary>
		private bool RecursiveRemap(Tool sourceTool, Tool destinationTool)
		{
			var remappable = CollectionSource.GetToolCollection().Where(t => t.Remap.References(sourceTool)).ToList();
			foreach (var mappingTool in remappable)
			{
				var replacementTool = mappingTool.WithRemap(destinationTool);
				CollectionSource.Replace(mappingTool, replacementTool);
			}
			return remappable.Count > 0;
		}

		public void ReplaceWith(Tool tool)
		{
			// If the collection refuses the swap, nothing else changes, including the cached
			// _tool.
			if (!CollectionSource.Replace(_tool, tool))
				return;
			var oldTool = _tool;
			var needsInvalidate = RecursiveRemap(_tool, tool);
			// When no other tool changed, only this entry needs its Tool property updated and
			// announced. Otherwise the whole set of groups is invalidated, because other entries
			// now hold stale tools.
			if (!needsInvalidate)
				Set(() => Tool, ref _tool, tool);
			else
				_toolboxGroups.Invalidate();
			_toolboxGroups.RaisePropertiesAndCommands();
			// _tool may already hold the new tool when Set ran above, so the old tool captured
			// earlier is passed here.
			foreach (var projectDocument in DocumentManager.Documents.OfType<ProjectDocument>())
				projectDocument.ProjectEditor.ReplacePlottingTool(oldTool, tool, CollectionSource);
		}

		public DocumentManager DocumentManager { get; }

		public IToolCollectionSource CollectionSource { get; }

		public Tool Tool => _tool;

		public string Name
		{
			get => _tool.Name;
			set
			{
				// An empty name is ignored; any other value, whitespace included, goes through
				// ReplaceWith so a rename spreads like any other edit.
				if (value.Length == 0)
					return;
				ReplaceWith(_tool.WithName(value));
			}
		}

		public Visibility RemapVisibility => _tool.IsRemapped ? Visibility.Visible : Visibility.Collapsed;

		/// <summary>
		/// Each candidate filter drops tools that reference this tool and tools that are already
		/// remapped, so the popup never offers a tool that itself points elsewhere. A Mark tool may
		/// map to Mark, Inkjet or Print tools.
		/// </summary>
		private IEnumerable<Tool> GetMarkRemappableTools() => CollectionSource.GetToolCollection()
			.Where(t =>
				(t.ProcessType == ProcessType.Mark || t.ProcessType == ProcessType.Inkjet || t.ProcessType == ProcessType.Print) && !t.References(_tool) &&
				!t.IsRemapped);

		/// <summary>
		/// A Print tool may only map to other Print tools.
		/// </summary>
		private IEnumerable<Tool> GetPrintRemappableTools() => CollectionSource.GetToolCollection()
			.Where(t => (t.ProcessType == ProcessType.Print) && !t.References(_tool) && !t.IsRemapped);
		
		private IEnumerable<Tool> GetInkjetRemappableTools() => CollectionSource.GetToolCollection()
			.Where(t =>
				(t.ProcessType == ProcessType.Mark || t.ProcessType == ProcessType.Inkjet || t.ProcessType == ProcessType.Print) && !t.References(_tool) &&
				!t.IsRemapped);

		/// <summary>
		/// A Cut tool may map to Mark, Inkjet or Cut tools.
		/// </summary>
		private IEnumerable<Tool> GetCutRemappableTools() => CollectionSource.GetToolCollection()
			.Where(t =>
				(t.ProcessType == ProcessType.Mark || t.ProcessType == ProcessType.Inkjet || t.ProcessType == ProcessType.Cut) && !t.References(_tool) &&
				!t.IsRemapped);

		/// <summary>
		/// Drill and Punch share the same candidate set: Mark, Inkjet, Drill and Punch.
		/// </summary>
		private IEnumerable<Tool> GetDrillRemappableTools() => CollectionSource.GetToolCollection()
			.Where(t =>
				(t.ProcessType == ProcessType.Mark || t.ProcessType == ProcessType.Inkjet || t.ProcessType == ProcessType.Drill || t.ProcessType == ProcessType.Punch) && !t.References(_tool) && !t.IsRemapped);

		/// <summary>
		/// A Notch tool may map to Mark, Inkjet, Cut or Notch tools.
		/// </summary>
		private IEnumerable<Tool> GetNotchRemappableTools() => CollectionSource.GetToolCollection()
			.Where(t =>
				(t.ProcessType == ProcessType.Mark || t.ProcessType == ProcessType.Inkjet || t.ProcessType == ProcessType.Cut || t.ProcessType == ProcessType.Notch) && !t.References(_tool) && !t.IsRemapped);

		/// <summary>
		/// A Crease tool may map to Mark, Inkjet or Crease tools.
		/// </summary>
		private IEnumerable<Tool> GetCreaseRemappableTools() => CollectionSource.GetToolCollection()
			.Where(t =>
				(t.ProcessType == ProcessType.Mark || t.ProcessType == ProcessType.Inkjet || t.ProcessType == ProcessType.Crease) && !t.References(_tool) &&
				!t.IsRemapped);

		private IEnumerable<Tool> GetPunchRemappableTools() => CollectionSource.GetToolCollection()
			.Where(t =>
				(t.ProcessType == ProcessType.Mark || t.ProcessType == ProcessType.Inkjet || t.ProcessType == ProcessType.Drill || t.ProcessType == ProcessType.Punch) && !t.References(_tool) && !t.IsRemapped);

		/// <summary>
		/// Picks the candidate filter by this tool's process type and throws for any type not
		/// listed. The returned query is deferred, so it reads the collection as it stands when it
		/// is enumerated.
		/// </summary>
		private IEnumerable<Tool> GetRemappableTools()
		{
			switch (_tool.ProcessType)
			{
				case ProcessType.Mark:
					return GetMarkRemappableTools();
				case ProcessType.Inkjet:
					return GetInkjetRemappableTools();
				case ProcessType.Print:
					return GetPrintRemappableTools();
				case ProcessType.Cut:
					return GetCutRemappableTools();
				case ProcessType.Drill:
					return GetDrillRemappableTools();
				case ProcessType.Notch:
					return GetNotchRemappableTools();
				case ProcessType.Crease:
					return GetCreaseRemappableTools();
				case ProcessType.Punch:
					return GetPunchRemappableTools();
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Follows the same steps as ReplaceWith, but the new tool is the current one with its
		/// Remap set to the given tool; RemoveRemap passes null here.
		/// </summary>
		private void RemapTo(Tool tool)
		{
			var discreteTool = _tool.WithRemap(tool);
			if (!CollectionSource.Replace(_tool, discreteTool))
				return;
			var oldTool = _tool;
			var needsInvalidate = RecursiveRemap(_tool, discreteTool);
			if (!needsInvalidate)
				Set(() => Tool, ref _tool, discreteTool);
			else
				_toolboxGroups.Invalidate();
			_toolboxGroups.RaisePropertiesAndCommands();
			foreach (var projectDocument in DocumentManager.Documents.OfType<ProjectDocument>())
				projectDocument.ProjectEditor.ReplacePlottingTool(oldTool, discreteTool, CollectionSource);
		}

		private void ShowRemapPopup()
		{
			// IsOpen is set in the initializer, so the popup opens at once, placed relative to
			// _toolControl. StaysOpen false lets a click elsewhere close it without any remap.
			var toolRemapViewModel = new ProcessToolRemap(_tool, GetRemappableTools());
			var remapPopup = new Popup
			{
				AllowsTransparency = true,
				Child = new ProcessToolRemapView {DataContext = toolRemapViewModel},
				SnapsToDevicePixels = true,
				StaysOpen = false,
				PlacementTarget = _toolControl,
				Placement = PlacementMode.Relative,
				VerticalOffset = -2,
				HorizontalOffset = -4,
				PopupAnimation = PopupAnimation.Fade,
				IsOpen = true
			};
			// Choosing a target closes the popup and applies the remap straight away; there is no
			// separate confirm step.
			toolRemapViewModel.SelectedRemapChanged += (s, e) =>
			{
				remapPopup.IsOpen = false;
				RemapTo(toolRemapViewModel.SelectedRemap);
			};
		}

		/// <summary>
		/// True when any tool's Remap references this one. Such a tool cannot open the remap popup,
		/// per CanShowRemapPopup.
		/// </summary>
		public bool IsUsedAsRemap => CollectionSource.GetToolCollection().Any(t => t.Remap.References(_tool));

		private bool CanShowRemapPopup() => !IsUsedAsRemap;

		public RelayCommand ShowRemapPopupCommand =>
			_showRemapPopupCommand ?? (_showRemapPopupCommand = new RelayCommand(ShowRemapPopup, CanShowRemapPopup));

		private delegate CommonToolProperties PropertiesBuilder(Tool tool);

		/// <summary>
		/// Keyed by exact runtime type, so a tool whose concrete type is not listed here gets no
		/// properties dialog.
		/// </summary>
		private static readonly Dictionary<Type, PropertiesBuilder> PropertiesBuilders = new Dictionary<Type, PropertiesBuilder>
		{
			{typeof(CuttingTool), tool => new CutToolProperties((CuttingTool) tool)},
			{typeof(MarkingTool), tool => new MarkToolProperties((MarkingTool) tool)},
			{typeof(DrillTool), tool => new DrillToolProperties((DrillTool) tool)},
			{typeof(NotchTool), tool => new NotchToolProperties((NotchTool) tool)},
			{typeof(PunchTool), tool => new PunchToolProperties((PunchTool) tool)},
			{typeof(InkjetTool), tool => new InkjetToolProperties((InkjetTool) tool)},
			{typeof(PrintTool), tool => new PrintToolProperties((PrintTool) tool)},
			{typeof(CreasingTool), tool => new CreaseToolProperties((CreasingTool) tool)}
		};

		private void ShowPropertiesDialog(MouseButtonEventArgs e)
		{
			// A null argument opens the dialog directly; a mouse event opens it only on a double
			// or later click (ClickCount of 2 or more).
			if (e != null && e.ClickCount < 2)
				return;
			var toolType = Tool.GetType();
			if (!PropertiesBuilders.ContainsKey(toolType))
				return;
			var toolProperties = PropertiesBuilders[toolType].Invoke(Tool);
			if (toolProperties == null)
				return;
			var propertiesWindow = new ProcessToolPropertiesWindow
			{
				Owner = Application.Current.MainWindow,
				WindowStartupLocation = WindowStartupLocation.CenterOwner,
				Title = Resources.ToolPropertiesTitle,
				DataContext = toolProperties
			};
			// ShowDialog returns false or null on cancel or close, and neither of these applies
			// the edits.
			if (propertiesWindow.ShowDialog() != true)
				return;
			// The edited values become a new tool, which then follows the normal replace path.
			ReplaceWith(toolProperties.MakeTool());
		}

		public RelayCommand<MouseButtonEventArgs> ShowPropertiesDialogCommand =>
			_showPropertiesDialogCommand ?? (_showPropertiesDialogCommand = new RelayCommand<MouseButtonEventArgs>(ShowPropertiesDialog));

		private void Remove()
		{
			// Only an explicit No aborts; any other result carries on with the removal.
			if (UniformMessageBox.ShowConfirmation(string.Format(Resources.RemoveToolConfirmation, Name)) == MessageBoxResult.No)
				return;
			// Tools remapped to this one get a null remap before removal, so none is left pointing
			// at a tool that is gone.
			var needsInvalidate = RecursiveRemap(_tool, null);
			// The reference is read while the tool is still in the collection. After removal it
			// resolves to whatever tool the collection now returns for it, which is passed to
			// project editors as the replacement.
			var reference = CollectionSource.GetToolCollection().GetToolReference(_tool);
			if (!CollectionSource.Remove(_tool))
				return;
			var replacement = CollectionSource.GetToolCollection().GetTool(reference);
			if (!needsInvalidate)
			{
				_processGroup.InvalidateTools();
				_toolboxGroups.RaisePropertiesAndCommands();
			}
			else
				_toolboxGroups.Invalidate();
			foreach (var projectDocument in DocumentManager.Documents.OfType<ProjectDocument>())
				projectDocument.ProjectEditor.RemovePlottingTool(_tool, replacement, CollectionSource);
			// _tool is cleared only after the project editors have used it; from then on Tool is
			// null, which GetRemoveVisibility turns into Hidden.
			_tool = null;
		}

		public RelayCommand RemoveCommand => _removeCommand ?? (_removeCommand = new RelayCommand(Remove));

		/// <summary>
		/// Each entry gives the number of tools of that process type the group must keep, and
		/// removal shows only when the group holds more. For example, Cut maps to 2: with three Cut
		/// tools 3 &gt; 2 gives Visible, and with two it gives Hidden. Types that are not listed
		/// always give Visible.
		/// </summary>
		private Visibility GetRemoveVisibility(Dictionary<ProcessType, int> processTypeCounts)
		{
			if (Tool == null)
				return Visibility.Hidden;
			foreach (var item in processTypeCounts)
			{
				if (Tool.ProcessType != item.Key)
					continue;
				return _processGroup.Tools.Count(t => t.Tool.ProcessType == item.Key) > item.Value ? Visibility.Visible : Visibility.Hidden;
			}
			return Visibility.Visible;
		}

		/// <summary>
		/// Computed on first read and cached; nothing in this class resets the cache, so it
		/// reflects the group's counts at that first read.
		/// </summary>
		public Visibility RemoveVisibility
		{
			get
			{
				if (_removeVisibility.HasValue)
					return _removeVisibility.Value;
				_removeVisibility = GetRemoveVisibility(new Dictionary<ProcessType, int>
				{
					{ProcessType.Mark, 1},
					{ProcessType.Cut, 2},
					{ProcessType.Notch, 1},
					{ProcessType.Drill, 1},
					{ProcessType.Punch, 1}
				});
				return _removeVisibility.Value;
			}
		}

		private void RemoveRemap() => RemapTo(null);

		public RelayCommand RemoveRemapCommand => _removeRemapCommand ?? (_removeRemapCommand = new RelayCommand(RemoveRemap));

		public void RaisePropertiesAndCommands()
		{
			RaisePropertyChanged();
			// Remap eligibility depends on other tools through IsUsedAsRemap, so the command's
			// state is checked again whenever the group refreshes.
			ShowRemapPopupCommand.RaiseCanExecuteChanged();
		}

		private readonly ToolboxGroups _toolboxGroups;
		private readonly ProcessGroup _processGroup;

		private Tool _tool;

		/// <summary>
		/// Null until the view calls InterfaceWithView.
		/// </summary>
		private UIElement _toolControl;

		private RelayCommand _showRemapPopupCommand;

		private RelayCommand<MouseButtonEventArgs> _showPropertiesDialogCommand;

		private RelayCommand _removeCommand;
		private Visibility? _removeVisibility;
		private RelayCommand _removeRemapCommand;
	}
}
