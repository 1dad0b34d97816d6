/*
 * Backs the editor window's ribbon with bindable state and commands. Each tool toggle reads
 * whether its editing tool (or that tool's group) is active and writes through
 * ActivateEditingToolInGroup, so two-way bound ribbon buttons both show and switch the current
 * tool. Plotting-tool assignment starts from PlottingToolItems or a ToolReference and then either
 * retargets the active creation tool or replaces the selected entities with copies on another
 * layer through PatternEditor.ReplaceEntities. Renaming replaces the pattern in the editor first,
 * then swaps a new item into PatternCollectionManager. The open/close and smooth/rough commands
 * check the idle state and selection before running a feature type through
 * PatternEditor.ActivateFeatureCommand.
 */
#region Using Directives

using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Core;
using Quaneren.Core.ExtendedProperties;
using Quaneren.Core.Geometry;
using Quaneren.Core.Entities;
using Quaneren.Core.Imaging;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting;
using Quaneren.Core.Slicer;
using Quaneren.PatternSmith.Properties;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Imaging;
using Quaneren.Presentation.Pattern;
using Quaneren.Presentation.Pattern.Features;
using Quaneren.Presentation.Pattern.Reports;
using Quaneren.Presentation.Pattern.Tools;
using Quaneren.Presentation.Pattern.Tools.Actions;
using Quaneren.Presentation.Pattern.Tools.Creating;
using Quaneren.Presentation.Pattern.Tools.Editing;
using Quaneren.Presentation.Pattern.Tools.Guides;
using Quaneren.Presentation.Pattern.Tools.Optimizing;
using Quaneren.Presentation.Pattern.Tools.Replacing;
using Quaneren.Presentation.Pattern.Tools.Tracing;
using Quaneren.Presentation.Plotting;
using Quaneren.Presentation.Project;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ExtendTrimTool = Quaneren.Presentation.Pattern.Tools.Editing.ExtendTrimTool;

#endregion

namespace Quaneren.PatternSmith.PatternEditing
	{
	/// <summary>
	/// Represents the context of the main editor window.
	/// </summary>
	public partial class EditorWindowContext
		{

		#region Geometry Tab

		public bool IsCreatePolygonsActive
			{
			// The getter asks IsEditingToolGroupActive about the group of the given tool type, and
			// the setter passes the checked state to ActivateEditingToolInGroup; every group
			// toggle below repeats this pair with a different tool type.
			get { return IsEditingToolGroupActive<RectangleCreationTool>(); }
			set { ActivateEditingToolInGroup<RectangleCreationTool>(value); }
			}

		public ImageSource CreatePolygonsImageSource
			{
			// The icon is built on first read at 32x32 and cached in the backing field; because of
			// the `as` cast, a result that is not an ImageSource stays null and is fetched again
			// on the next read. The setter raises change notification so a different icon can be
			// swapped in.
			get { return _createPolygonsImageSource ?? (_createPolygonsImageSource = BindImageExtension.Get("Rectangle", 32, 32, this) as ImageSource); }
			set { Set(() => CreatePolygonsImageSource, ref _createPolygonsImageSource, value); }
			}

		public bool IsCreateNotchesActive
			{
			get { return IsEditingToolGroupActive<SingleNotchCreationTool>(); }
			set { ActivateEditingToolInGroup<SingleNotchCreationTool>(value); }
			}

		public ImageSource CreateNotchesImageSource
			{
			get { return _createNotchesImageSource ?? (_createNotchesImageSource = BindImageExtension.Get("Notch", 32, 32, this) as ImageSource); }
			set { Set(() => CreateNotchesImageSource, ref _createNotchesImageSource, value); }
			}

		public bool IsCreateAnchorActive
			{
			get { return IsEditingToolGroupActive<AnchorCreationTool>(); }
			set { ActivateEditingToolInGroup<AnchorCreationTool>(value); }
			}

		public bool IsEditBreakActive
			{
			get { return IsEditingToolGroupActive<BreakTool>(); }
			set { ActivateEditingToolInGroup<BreakTool>(value); }
			}

		public bool IsEditPointsActive
			{
			get { return IsEditingToolGroupActive<AddRemovePointsTool>(); }
			set { ActivateEditingToolInGroup<AddRemovePointsTool>(value); }
			}

		public ImageSource EditPointsImageSource
			{
			get { return _editPointsImageSource ?? (_editPointsImageSource = BindImageExtension.Get("EditPoints", 32, 32, this) as ImageSource); }
			set { Set(() => EditPointsImageSource, ref _editPointsImageSource, value); }
			}

		public bool IsEditAlignActive
			{
			get { return IsEditingToolGroupActive<AlignTool>(); }
			set { ActivateEditingToolInGroup<AlignTool>(value); }
			}

		public ImageSource EditAlignImageSource
			{
			get { return _editAlignImageSource ?? (_editAlignImageSource = BindImageExtension.Get("AlignHorizontal", 32, 32, this) as ImageSource); }
			set { Set(() => EditAlignImageSource, ref _editAlignImageSource, value); }
			}

		public bool IsEditLengthActive
			{
			get { return IsEditingToolGroupActive<LengthTool>(); }
			set { ActivateEditingToolInGroup<LengthTool>(value); }
			}

		public bool IsEditExtendTrimActive
			{
			get { return IsEditingToolGroupActive<ExtendTrimTool>(); }
			set { ActivateEditingToolInGroup<ExtendTrimTool>(value); }
			}

		public bool IsEditMirrorActive
			{
			get { return IsEditingToolGroupActive<MirrorTool>(); }
			set { ActivateEditingToolInGroup<MirrorTool>(value); }
			}

		public bool IsActionMergeActive
			{
			get { return IsEditingToolGroupActive<MergeTool>(); }
			set { ActivateEditingToolInGroup<MergeTool>(value); }
			}

		public bool IsActionMoveActive
			{
			get { return IsEditingToolGroupActive<MoveTool>(); }
			set { ActivateEditingToolInGroup<MoveTool>(value); }
			}

		public bool IsActionRotateActive
			{
			get { return IsEditingToolGroupActive<RotateTool>(); }
			set { ActivateEditingToolInGroup<RotateTool>(value); }
			}

		public bool IsActionScaleActive
			{
			get { return IsEditingToolGroupActive<ScaleTool>(); }
			set { ActivateEditingToolInGroup<ScaleTool>(value); }
			}

		public bool IsActionThinActive
			{
			get { return IsEditingToolGroupActive<ThinTool>(); }
			set { ActivateEditingToolInGroup<ThinTool>(value); }
			}

		public bool IsActionCircleToPointActive
			{
			get { return IsEditingToolGroupActive<CircleToPointTool>(); }
			set { ActivateEditingToolInGroup<CircleToPointTool>(value); }
			}

		public bool IsActionDuplicateActive
			{
			get { return IsEditingToolGroupActive<DuplicateDeltaTool>(); }
			set { ActivateEditingToolInGroup<DuplicateDeltaTool>(value); }
			}

		public ImageSource ActionDuplicateImageSource
			{
			get { return _actionDuplicateImageSource ?? (_actionDuplicateImageSource = BindImageExtension.Get("DuplicateDelta", 32, 32, this) as ImageSource); }
			set { Set(() => ActionDuplicateImageSource, ref _actionDuplicateImageSource, value); }
			}

		public bool IsConvertToSplineActive
			{
			get { return IsEditingToolGroupActive<ConvertToSplineTool>(); }
			set { ActivateEditingToolInGroup<ConvertToSplineTool>(value); }
			}

		public bool IsArcFitActive
			{
			get { return IsEditingToolGroupActive<ArcFitTool>(); }
			set { ActivateEditingToolInGroup<ArcFitTool>(value); }
			}

		public bool IsArcOffsetActive
			{
			get { return IsEditingToolGroupActive<ArcOffsetTool>(); }
			set { ActivateEditingToolInGroup<ArcOffsetTool>(value); }
			}

		public bool IsConvertToBezierActive
			{
			get { return IsEditingToolGroupActive<ConvertToBezierTool>(); }
			set { ActivateEditingToolInGroup<ConvertToBezierTool>(value); }
			}

		public bool IsBezierFitActive
			{
			get { return IsEditingToolGroupActive<BezierFitTool>(); }
			set { ActivateEditingToolInGroup<BezierFitTool>(value); }
			}

		public bool IsFilletActive
			{
			get { return IsEditingToolGroupActive<ArcFilletTool>(); }
			set { ActivateEditingToolInGroup<ArcFilletTool>(value); }
			}

		public ImageSource FilletImageSource
			{
			get { return _filletImageSource ?? (_filletImageSource = BindImageExtension.Get("ArcFillet", 32, 32, this) as ImageSource); }
			set { Set(() => FilletImageSource, ref _filletImageSource, value); }
			}

		public bool IsNormalConstructionGuideActive
			{
			// Unlike the group toggles above, the guide toggles check IsActiveEditingTool, so the
			// button shows checked only for this exact tool, while activation still goes through
			// the group method.
			get { return IsActiveEditingTool<NormalGuideTool>(); }
			set { ActivateEditingToolInGroup<NormalGuideTool>(value); }
			}

		public bool IsAngleConstructionGuideActive
			{
			get { return IsActiveEditingTool<AngleGuideTool>(); }
			set { ActivateEditingToolInGroup<AngleGuideTool>(value); }
			}

		public bool IsTangentConstructionGuideActive
			{
			get { return IsActiveEditingTool<TangentGuideTool>(); }
			set { ActivateEditingToolInGroup<TangentGuideTool>(value); }
			}

		public bool IsDistanceConstructionGuideActive
			{
			get { return IsActiveEditingTool<DistanceGuideTool>(); }
			set { ActivateEditingToolInGroup<DistanceGuideTool>(value); }
			}

		public bool IsFlipActive
			{
			// Read-only and recomputed on every read from whether the FlipHorizontal feature can
			// execute now.
			get { return PatternEditor.GetFeature<FlipHorizontal>().CanExecute(); }
			}

		#endregion

		#region PenCheck Group

		public bool IsPerimeterStartSelectionToolActive
			{
			// The pen-check toggles also test the exact active tool rather than its group.
			get { return IsActiveEditingTool<PerimeterStartSelectionTool>(); }
			set { ActivateEditingToolInGroup<PerimeterStartSelectionTool>(value); }
			}

		public bool IsPlotPriorityToolActive
			{
			get { return IsActiveEditingTool<PlotPriorityTool>(); }
			set { ActivateEditingToolInGroup<PlotPriorityTool>(value); }
			}

		#endregion

		#region Tracing Context Ribbon Tab

		public bool IsBackgroundPhotoMarkerPlacementToolChecked
			{
			// Uses the group check, like the geometry toggles.
			get { return IsEditingToolGroupActive<BackgroundPhotoMarkerPlacementTool>(); }
			set { ActivateEditingToolInGroup<BackgroundPhotoMarkerPlacementTool>(value); }
			}

		#endregion

		#region PanelContent Property
		/// <summary>
		/// Gets or sets the panel content.
		/// </summary>
		public object PanelContent
			{
			get
				{
				return _panelContent;
				}
			// Setting null first makes Set raise a change even when the same object is assigned
			// again, so bound views reload it. A non-null value also selects the panel; assigning
			// null leaves IsPanelContentSelected unchanged.
			set
				{
				// ReSharper disable once ExplicitCallerInfoArgument
				Set(() => PanelContent, ref _panelContent, null);
				// ReSharper disable once ExplicitCallerInfoArgument
				Set(() => PanelContent, ref _panelContent, value);
				if (value != null)
					IsPanelContentSelected = true;
				}
			}
		#endregion

		/// <summary>
		/// Gets/Sets whether the content is selected
		/// </summary>
		public bool IsPanelContentSelected
			{
			get { return _isPanelContentSelected; }
			set { Set(() => IsPanelContentSelected, ref _isPanelContentSelected, value); }
			}

		#region Plotting Tool Group

		/// <summary>
		/// The setter is private, so this part of the class only reads the list and flips each
		/// item's enabled and selected state.
		/// </summary>
		public ReadOnlyCollection<PlottingToolItem> PlottingToolItems { get; private set; }

		public Visibility PlottingToolVisibility
			{
			get
				{
				// Counts virtual selection too, which matches the entity source used by
				// AssignPlottingTool and RefreshPlottingToolSelection.
				if (!HasSelectedOrVirtuallySelected)
					return Visibility.Collapsed;
				return Visibility.Visible;
				}
			}

		/// <summary>
		/// Assigns a plotting tool to selected entities.
		/// </summary>
		/// <param name="item">
		/// Plotting tool source.
		/// </param>
		public void AssignPlottingTool(PlottingToolItem item)
			{
			// If the clicked item is null, use ReferenceLayer and ReferenceTool.
			Layer layer = item == null ? ReferenceLayer : item.Layer;
			// A null item means "use the reference layer and tool".
			Tool tool = item == null ? ReferenceTool : item.Tool;

			CreationTool creationTool;
			// While a creation tool is active, the choice only changes that tool's selected
			// plotting tool, and only when the tool offers it; no existing entities are edited.
			if ((creationTool = EditingTool as CreationTool) != null)
				{
				if (creationTool.AvailablePlottingTools.Contains(tool))
					creationTool.SelectedPlottingTool = tool;
				}
			else
				{
				// Entities already on the target layer are left out so they are not replaced with
				// identical copies; ToList takes a snapshot of the selection at this moment.
				ReadOnlyCollection<Entity> originalEntities = PatternEditor.EntityVisuals.GetRealOrVirtualSelectedInteractive().Where(e => !e.Layer.Equals(layer)).ToList().AsReadOnly();
				// Each edited entity is a copy of the original at the same index with only the
				// layer changed, so the two lists form matching pairs for ReplaceEntities.
				ReadOnlyCollection<Entity> editedEntities = originalEntities.Select(e => e.With(layer: layer)).ToList().AsReadOnly();
				// With nothing to move, no replacement or report is made. When a replacement
				// happens, the report records the original entities and the chosen tool, and
				// duplicate ids are checked.
				if (editedEntities.Count > 0)
					PatternEditor.ReplaceEntities(originalEntities, editedEntities, new ChangeEntityToolLayerReport(originalEntities, tool), checkDuplicateIds: true);
				}
			}

		/// <summary>
		/// Assigns a layer/tool based on <see cref="ToolReference"/>.
		/// </summary>
		/// <param name="toolReference">
		/// Tool reference.
		/// </param>
		public void AssignPlottingTool(ToolReference toolReference)
			{
			// Without a tool map, a tool reference cannot be resolved to a layer, so the call does
			// nothing.
			if (ToolMap == null)
				return;
			Tool tool = SettingsSource.ToolCollection.GetTool(toolReference);
			Layer layer = ToolMap.GetLayer(tool);
			if (layer == null)
				return;
			// Only an enabled item counts, so a tool whose process type is not shared by the whole
			// selection is ignored.
			PlottingToolItem item = PlottingToolItems.FirstOrDefault(i => i.Layer == layer && i.IsEnabled);
			if (item == null)
				return;
			AssignPlottingTool(item);
			}

		/// <summary>
		/// Marks as selected the item on selectedLayer, or none when it is null, and enables each
		/// item whose tool's process type is supported by every selected entity.
		/// </summary>
		private void EnablePlottingToolsBasedOnSelectedEntities(Layer selectedLayer = null)
			{
			// Resolve intersection of tools based on the types
			List<Entity> entities = PatternEditor.EntityVisuals.GetRealOrVirtualSelectedInteractive();
			// Keeps a process type only if it occurs once per entity. For example, with 3 selected
			// entities, a type returned for all 3 has a count of 3 and is kept, while one returned
			// for only 2 is dropped. With an empty selection there are no groups, so every item is
			// disabled.
			List<ProcessType> processTypes = entities
				.SelectMany(e => ProcessTypeUtilities.GetProcessTypesByEntityType(e.GetType()))
				.GroupBy(p => p)
				.Where(g => g.Count() == entities.Count)
				.Select(g => g.Key)
				.ToList();
			PlottingToolItems.ForEach(i =>
				{
				if (selectedLayer != null && i.Layer == selectedLayer)
					i.SetSelectedStateOnly(true);
				else
					i.SetSelectedStateOnly(false);
				// Enablement is recomputed for all items each time, not only for the selected one.
				i.IsEnabled = processTypes.Contains(i.Tool.ProcessType);
				});
			}

		public void RefreshPlottingToolSelection()
			{
			// Groups the real or virtual selection by layer. With 0 groups the items keep their
			// state. With 1, that layer's item is marked selected. With 2 or more, no item is
			// marked, but enablement is still recomputed.
			List<IGrouping<Layer, Entity>> layerGroups = PatternEditor.EntityVisuals.GetRealOrVirtualSelectedInteractive().GroupBy(ent => ent.Layer).ToList();
			switch (layerGroups.Count)
				{
				case 0:
					return;
				case 1:
					EnablePlottingToolsBasedOnSelectedEntities(layerGroups[0].First().Layer);
					break;
				default:
					EnablePlottingToolsBasedOnSelectedEntities();
					break;
				}
			}

		#endregion

		#region Rename Dialog
		/// <summary>
		/// Does nothing when EditablePattern has no collection item. Otherwise it replaces the
		/// pattern in the editor with a renamed copy and a RenamePatternReport, then swaps in a new
		/// collection item marked as changed and scrolls to the selected pattern.
		/// </summary>
		private void RenamePattern(string name)
			{
			var patternItem = PatternCollectionManager.GetItem(EditablePattern);
			if (patternItem == null)
				return;
			// The old pattern is kept so that the replacement and its report both refer to the
			// unrenamed instance.
			var oldPattern = EditablePattern;
			var newPattern = EditablePattern.With(name: name);
			var operationReport = new RenamePatternReport(oldPattern, name);
			PatternEditor.ReplacePattern(oldPattern, newPattern, operationReport);
			// ReSharper disable once RedundantArgumentDefaultValue
			var newPatternCollectionItem = new PatternCollectionItem(PatternCollectionManager, this, newPattern, patternItem.IsNewPattern, true) { HasChanges = true };
			PatternCollectionManager.ReplaceItem(patternItem, newPatternCollectionItem);
			ScrollToSelectedPattern();
			}

		public void RenamePattern(Core.Pattern pattern)
			{
			// The given pattern only supplies the dialog's starting name and the comparison; the
			// private overload applies the new name to EditablePattern.
			string newName = RenamePatternDialog.ShowDialog(Resources.RenamePattern, pattern.Name);

			// A null result (dialog cancelled) or an ordinally equal name stops here. A case-only
			// change such as "Front" to "front" compares as different and is applied.
			if (newName == null || string.CompareOrdinal(newName, pattern.Name) == 0)
				return;

			RenamePattern(newName);
			}
		#endregion

		#region Open Close Geometry Split Button

		/// <summary>
		/// Gets if open close geometry is enabled
		/// </summary>
		public bool IsOpenCloseGeometryEnabled
			{
			get
				{
				// Disabled while the editor is busy. Otherwise it is enabled when at least one
				// selected interactive poly or spline entity exists; virtual selection is not
				// considered here.
				if (!IsPatternEditorIdle)
					return false;

				return PatternEditor.EntityVisuals.SelectedInteractive.Any(e => e is PolyEntity || e is SplineEntity);
				}
			}

		/// <summary>
		/// Toggle open or cloes geometry
		/// </summary>
		private void OpenCloseGeometry()
			{
			if (!CanOpenCloseGeometry())
				return;

			// When CloseGeometry reports the selection as closed, the toggle opens it; in every
			// other case it closes it.
			Type featureType = PatternEditor.GetFeature<CloseGeometry>().IsSelectedEntitiesClosed
									   ? typeof(OpenGeometry)
				                       : typeof(CloseGeometry);

			// The feature command has its own can-execute check, which may refuse even when the
			// selection check above passed.
			if (!PatternEditor.ActivateFeatureCommand.CanExecute(featureType))
				return;

			PatternEditor.ActivateFeatureCommand.Execute(featureType);
			}
		
		/// <summary>
		/// Gets if open close geometry can execute
		/// </summary>
		private bool CanOpenCloseGeometry()
			{
			return IsOpenCloseGeometryEnabled;
			}

		/// <summary>
		/// Gets the open close geometry command
		/// </summary>
		public RelayCommand OpenCloseGeometryCommand
			{
			get
				{
				// Created once and cached, so every binding shares one command whose can-execute
				// is IsOpenCloseGeometryEnabled.
				return _openCloseGeometryCommand ??
				       (_openCloseGeometryCommand = new RelayCommand(OpenCloseGeometry, CanOpenCloseGeometry));
				}
			}

		/// <summary>
		/// Same guards as the toggle, but always applies OpenGeometry whatever the current state.
		/// </summary>
		private void OpenGeometry()
			{
			if (!CanOpenCloseGeometry())
				return;

			Type featureType = typeof(OpenGeometry);

			if (!PatternEditor.ActivateFeatureCommand.CanExecute(featureType))
				return;

			PatternEditor.ActivateFeatureCommand.Execute(featureType);
			}

		public RelayCommand OpenGeometryCommand
			{
			get
				{
				return _openGeometryCommand ??
				       (_openGeometryCommand = new RelayCommand(OpenGeometry, CanOpenCloseGeometry));
				}
			}

		/// <summary>
		/// Same guards as the toggle, but always applies CloseGeometry.
		/// </summary>
		private void CloseGeometry()
			{
			if (!CanOpenCloseGeometry())
				return;

			Type featureType = typeof(CloseGeometry);

			if (!PatternEditor.ActivateFeatureCommand.CanExecute(featureType))
				return;

			PatternEditor.ActivateFeatureCommand.Execute(featureType);
			}

		public RelayCommand CloseGeometryCommand
			{
			get
				{
				return _closeGeometryCommand ??
				       (_closeGeometryCommand = new RelayCommand(CloseGeometry, CanOpenCloseGeometry));
				}
			}

		/// <summary>
		/// Maps the three selection states to icon names; any other enum value throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		private static string GetOpenCloseImageName(ElementSelectionResult result)
			{
			switch (result)
				{
				case ElementSelectionResult.True:
					return "ClosedPoly";

				case ElementSelectionResult.False:
					return "OpenPoly";

				case ElementSelectionResult.Mixed:
					return "MixedPoly";

				default:
					throw new ArgumentOutOfRangeException();
				}
			}

		/// <summary>
		/// Gets the image source for Open/Close Geometry split button.
		/// </summary>
		public ImageSource OpenCloseGeometryImageSource
			{
			get
				{
				// Not cached: every read rebuilds a 24x24 icon from the current closed state of
				// the selection, so the button matches the selection whenever this property is
				// re-read.
				return BindImageExtension.Get(GetOpenCloseImageName(PatternEditor.GetFeature<CloseGeometry>()
					.GetElementSelectionResult()),
				                              24, 24, this) as ImageSource;
				}
			}

		#endregion

		#region Smooth Rough Geometry Split Button

		/// <summary>
		/// Gets if smooth/rough geometry is enabled
		/// </summary>
		public bool IsSmoothRoughGeometryEnabled
			{
			get
				{
				// Uses the same idle and poly-or-spline test as open/close geometry.
				if (!IsPatternEditorIdle)
					return false;

				return PatternEditor.EntityVisuals.SelectedInteractive.Any(e => e is PolyEntity || e is SplineEntity);
				}
			}

		/// <summary>
		/// Toggle smooth or rough geometry
		/// </summary>
		private void SmoothRoughGeometry()
			{
			if (!CanSmoothRoughGeometry())
				return;

			// A selection that ConvertToPoly reports as smooth is converted to poly; any other
			// selection is converted to spline.
			Type featureType = PatternEditor.GetFeature<ConvertToPoly>().IsSelectedEntitiesSmooth
									? typeof(ConvertToPoly)
									: typeof(ConvertToSpline);

			if (!PatternEditor.ActivateFeatureCommand.CanExecute(featureType))
				return;

			PatternEditor.ActivateFeatureCommand.Execute(featureType);
			}

		/// <summary>
		/// Gets if smooth/rough geometry can execute
		/// </summary>
		private bool CanSmoothRoughGeometry()
			{
			return IsSmoothRoughGeometryEnabled;
			}

		/// <summary>
		/// Gets the smooth rough geometry command
		/// </summary>
		public RelayCommand SmoothRoughGeometryCommand
			{
			get
				{
				// Cached like the other commands; can-execute is IsSmoothRoughGeometryEnabled.
				return _smoothRoughGeometryCommand ??
					   (_smoothRoughGeometryCommand = new RelayCommand(SmoothRoughGeometry, CanSmoothRoughGeometry));
				}
			}

		#endregion
		}
	}
