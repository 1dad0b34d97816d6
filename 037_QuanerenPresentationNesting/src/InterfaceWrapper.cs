/*
 * Forwards the IEditor surface to an inner editor given at construction, so a derived class
 * exposes the inner editor's behaviour and can add its own members next to it. Getters return the
 * inner editor's values, setters write through, and methods pass their arguments on unchanged. The
 * event accessors attach handlers straight to the inner editor's events, and the On... methods ask
 * the inner editor to raise them. Nest, copy, selection and undo state therefore live in the inner
 * editor, and a change made through the wrapper or through Editor is seen by both.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Imaging;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Overlays;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Visuals;
using Canvas = Quaneren.Presentation.Core.Rendering.Canvas;
using Point = Quaneren.Core.Geometry.Point2d;
using RectangularBounds = Quaneren.Core.Geometry.RectangularBounds;

namespace Quaneren.Presentation.Nesting
{
	/// <summary>
	/// Helps when we need to wrap editors to provide a few extra features.
	/// </summary>
	public abstract class InterfaceWrapper : IEditor
	{
		/// <summary>
		/// The null check runs before any derived constructor body, so every forwarding member can
		/// use Editor without checking it; passing null throws ArgumentNullException naming the
		/// editor parameter.
		/// </summary>
		protected InterfaceWrapper(IEditor editor)
		{
			Editor = editor ?? throw new ArgumentNullException(nameof(editor));
		}

		/// <summary>
		/// Set once in the constructor and never replaced, so all calls made over the wrapper's
		/// lifetime reach the same inner editor; it is public so callers can also reach that editor
		/// directly.
		/// </summary>
		public IEditor Editor { get; }

		#region INestEditor

		public InputEventManager InputEventManager => Editor.InputEventManager;

		/// <summary>
		/// The setter stores nothing locally: a value assigned here is read back the same way
		/// through the wrapper or through Editor.
		/// </summary>
		public IResourceLifetimeManager ResourceLifetimeManager
		{
			get => Editor.ResourceLifetimeManager;
			set => Editor.ResourceLifetimeManager = value;
		}

		public Border View => Editor.View;
		public bool HasFocus => Editor.HasFocus;
		public Canvas Canvas => Editor.Canvas;

		public CanvasStatistics CanvasStatistics
		{
			get => Editor.CanvasStatistics;
			set => Editor.CanvasStatistics = value;
		}

		public IPresentationSettingsSource PresentationSettingsSource
		{
			get => Editor.PresentationSettingsSource;
			set => Editor.PresentationSettingsSource = value;
		}

		public System.Windows.Controls.Canvas Overlay => Editor.Overlay;

		public Quaneren.Presentation.Core.Controls.UniformRuler VerticalRuler => Editor.VerticalRuler;

		public Quaneren.Presentation.Core.Controls.UniformRuler HorizontalRuler => Editor.HorizontalRuler;

		public ProjectBrushes Brushes => Editor.Brushes;
		public void RebuildBrushes() => Editor.RebuildBrushes();

		public IProjectEditor ProjectEditor => Editor.ProjectEditor;
		public ProjectDefinition ProjectDefinition => Editor.ProjectDefinition;

		/// <summary>
		/// Read-only here; the current nest changes through ChangeCurrentNest, NextNest or
		/// PreviousNest, which reach the inner editor too.
		/// </summary>
		public Nest CurrentNest => Editor.CurrentNest;

		public Copy SelectedCopy
		{
			get => Editor.SelectedCopy;
			set => Editor.SelectedCopy = value;
		}

		public AlignmentManager AlignmentManager => Editor.AlignmentManager;

		public void UpdateSelectedCopyAlignment() => Editor.UpdateSelectedCopyAlignment();

		/// <summary>
		/// Assigning a manager replaces the inner editor's own manager, so undo and redo history is
		/// shared with every other user of that editor.
		/// </summary>
		public Manager UndoRedoManager
		{
			get => Editor.UndoRedoManager;
			set => Editor.UndoRedoManager = value;
		}

		/// <summary>
		/// Reads and writes the inner editor's state directly; CurrentStateChanged below subscribes
		/// on the same editor, so handlers added through the wrapper see changes made through
		/// either path.
		/// </summary>
		public State CurrentState
		{
			get => Editor.CurrentState;
			set => Editor.CurrentState = value;
		}

		/// <summary>
		/// Custom add and remove accessors keep no delegate list in the wrapper; a handler added
		/// here can be removed through Editor as well, because both touch the same event.
		/// </summary>
		public event EventHandler<StateEventArgs> CurrentStateChanged
		{
			add => Editor.CurrentStateChanged += value;
			remove => Editor.CurrentStateChanged -= value;
		}

		public bool IsIdle => Editor.IsIdle;
		public bool IsBusy => Editor.IsBusy;

		public ISelectionMarquee SelectionMarquee => Editor.SelectionMarquee;

		public ICommand EditPatternCommand
		{
			get => Editor.EditPatternCommand;
			set => Editor.EditPatternCommand = value;
		}

		/// <summary>
		/// These commands come from the inner editor, so executing them acts on the inner editor's
		/// nests.
		/// </summary>
		public ICommand NextNestCommand => Editor.NextNestCommand;
		public ICommand PreviousNestCommand => Editor.PreviousNestCommand;

		public bool CanNestPatterns
		{
			get => Editor.CanNestPatterns;
			set => Editor.CanNestPatterns = value;
		}

		public bool CanChangeNestProperties
		{
			get => Editor.CanChangeNestProperties;
			set => Editor.CanChangeNestProperties = value;
		}

		public bool CanChangeCopyProperties
		{
			get => Editor.CanChangeCopyProperties;
			set => Editor.CanChangeCopyProperties = value;
		}

		public bool IsNestle
		{
			get => Editor.IsNestle;
			set => Editor.IsNestle = value;
		}

		public bool ShowBiteLine
		{
			get => Editor.ShowBiteLine;
			set => Editor.ShowBiteLine = value;
		}

		public bool SnapCopiesToMaterialPatternHorizontal
		{
			get => Editor.SnapCopiesToMaterialPatternHorizontal;
			set => Editor.SnapCopiesToMaterialPatternHorizontal = value;
		}

		public bool SnapCopiesToMaterialPatternVertical
		{
			get => Editor.SnapCopiesToMaterialPatternVertical;
			set => Editor.SnapCopiesToMaterialPatternVertical = value;
		}

		public bool ShowPlacementGroups
		{
			get => Editor.ShowPlacementGroups;
			set => Editor.ShowPlacementGroups = value;
		}

		public bool ShowCopyInfoTip
		{
			get => Editor.ShowCopyInfoTip;
			set => Editor.ShowCopyInfoTip = value;
		}

		public bool ShowVerticalNestedLine
		{
			get => Editor.ShowVerticalNestedLine;
			set => Editor.ShowVerticalNestedLine = value;
		}

		public bool ShowHorizontalNestedLine
		{
			get => Editor.ShowHorizontalNestedLine;
			set => Editor.ShowHorizontalNestedLine = value;
		}

		public Size CentermarkSize => Editor.CentermarkSize;
		public System.Windows.Point CopyInfoTipOffset => Editor.CopyInfoTipOffset;
		public NestMaterialVisualDictionary Materials => Editor.Materials;
		public NestCopyVisualDictionary Copies => Editor.Copies;
		public NestFlawVisualDictionary Flaws => Editor.Flaws;
		public CopyVisualDictionary CurrentCopies => Editor.CurrentCopies;
		public NestedBorderGraphic NestedBorderGraphic => Editor.NestedBorderGraphic;
		public BiteLineGraphic BiteLineGraphic => Editor.BiteLineGraphic;
		public HidePerimeterGraphic HidePerimeterGraphic => Editor.HidePerimeterGraphic;
		public NestSpatialGridDictionary SpatialGrids => Editor.SpatialGrids;
		public CopyHitTester HitTester => Editor.HitTester;
		public CopyInfoTipView CopyInfoTipView => Editor.CopyInfoTipView;
		public PlacementGroups PlacementGroups => Editor.PlacementGroups;
		public DragDropEventManager DragDropEventManager => Editor.DragDropEventManager;

		public INestImageProvider NestImageProvider => Editor.NestImageProvider;

		public NestEditorFocusMode FocusMode => Editor.FocusMode;

		public NestEditorViewMode ViewMode
		{
			get => Editor.ViewMode;
			set => Editor.ViewMode = value;
		}

		public INestDataQuerySource NestDataQuerySource
		{
			get => Editor.NestDataQuerySource;
			set => Editor.NestDataQuerySource = value;
		}

		/// <summary>
		/// The dependencies and the rebuild both come from the inner editor, so visuals it builds
		/// use its canvas, brushes and settings.
		/// </summary>
		public VisualBuildingDependencies GetVisualBuildingDependencies() => Editor.GetVisualBuildingDependencies();
		public void RebuildCanvas() => Editor.RebuildCanvas();
		public Cursor GetCursor(string name) => Editor.GetCursor(name);
		public void SetCursor(object cursor) => Editor.SetCursor(cursor);
		public void CaptureMouse(object cursor) => Editor.CaptureMouse(cursor);
		/// <summary>
		/// A default value is fixed at compile time from the caller's static type: calling through
		/// this class supplies null, while a call through an IEditor reference uses that
		/// interface's default.
		/// </summary>
		public void ReleaseMouseCapture(object cursor = null) => Editor.ReleaseMouseCapture(cursor);
		/// <summary>
		/// The generic constraint repeats the one on the inner method; data defaults to null and is
		/// passed on as given.
		/// </summary>
		public void Run<T>(ProfileData data = null) where T : class => Editor.Run<T>(data);
		/// <summary>
		/// Lookup happens in the inner editor, so features added with AddFeatures through either
		/// path are found here.
		/// </summary>
		public T GetFeature<T>() where T : class => Editor.GetFeature<T>();
		public void QueueVisualBuildError(string error) => Editor.QueueVisualBuildError(error);
		public void WriteVisualBuildErrorsToLogFile(string fileName) => Editor.WriteVisualBuildErrorsToLogFile(fileName);
		public VisualSnapshot GetVisualSnapshot() => Editor.GetVisualSnapshot();
		public void SetFocusState(bool isFocused) => Editor.SetFocusState(isFocused);

		/// <summary>
		/// One overload selects by canvas rectangle, the other by an explicit set of copies; C#
		/// picks one from the argument type, and each forwards to the matching inner overload.
		/// </summary>
		public void SelectCopies(System.Windows.Rect rect, OperationReport report, bool isTogglingSelection) =>
			Editor.SelectCopies(rect, report, isTogglingSelection);

		public void ToggleCopySelectionState(IEnumerable<Copy> copies, OperationReport report) =>
			Editor.ToggleCopySelectionState(copies, report);

		public void SelectCopies(IEnumerable<Copy> copies, OperationReport report) =>
			Editor.SelectCopies(copies, report);

		public void DeselectAllCopies() => Editor.DeselectAllCopies();
		public void InvertCurrentCopySelection() => Editor.InvertCurrentCopySelection();

		public event EventHandler SelectedChanged
		{
			add => Editor.SelectedChanged += value;
			remove => Editor.SelectedChanged -= value;
		}

		/// <summary>
		/// The event is raised on the inner editor, so handlers subscribed through the wrapper or
		/// directly on Editor are notified together.
		/// </summary>
		public void OnSelectedChanged() => Editor.OnSelectedChanged();

		public event EventHandler SelectedLocationChanged
		{
			add => Editor.SelectedLocationChanged += value;
			remove => Editor.SelectedLocationChanged -= value;
		}

		public void OnSelectedLocationsChanged() => Editor.OnSelectedLocationsChanged();

		public event EventHandler SelectedRotationChanged
		{
			add => Editor.SelectedRotationChanged += value;
			remove => Editor.SelectedRotationChanged -= value;
		}

		public void OnSelectedRotationChanged() => Editor.OnSelectedRotationChanged();

		public event EventHandler CurrentNestChanged
		{
			add => Editor.CurrentNestChanged += value;
			remove => Editor.CurrentNestChanged -= value;
		}

		/// <summary>
		/// Bounds are computed by the inner editor for the nest given, which need not be the
		/// current nest.
		/// </summary>
		public RectangularBounds GetNestBounds(Nest nest) => Editor.GetNestBounds(nest);
		public RectangularBounds GetNestBoundsWithEdgeSpacing() => Editor.GetNestBoundsWithEdgeSpacing();

		public void AddCustomBrushes(ReadOnlyCollection<Quaneren.Core.Pattern> patterns) =>
			Editor.AddCustomBrushes(patterns);

		public void AddGroupBrushes(ReadOnlyCollection<Group> groups) => Editor.AddGroupBrushes(groups);

		public void NestleCopies(IEnumerable<Copy> copies, Point displacement, OperationReport report) =>
			Editor.NestleCopies(copies, displacement, report);

		public void NestleAndCompactCopies(IEnumerable<Copy> copies, Point displacement, OperationReport report) =>
			Editor.NestleAndCompactCopies(copies, displacement, report);

		/// <summary>
		/// The returned dictionary is whatever object the inner editor returns; unlike NestleCopies
		/// it takes no report, so the call just returns a result.
		/// </summary>
		public System.Collections.Generic.Dictionary<Copy, Copy> GetNestledAndCompactedCopies(
			IEnumerable<Copy> copies, Point displacement) => Editor.GetNestledAndCompactedCopies(copies, displacement);

		public event EventHandler<ChangesCompletedEventArgs> ChangesCompleted
		{
			add => Editor.ChangesCompleted += value;
			remove => Editor.ChangesCompleted -= value;
		}

		/// <summary>
		/// As with ReleaseMouseCapture, SelectNew applies only when the call is made through this
		/// class; through IEditor the interface's declared default is used.
		/// </summary>
		public void AddCopies(ReadOnlyCollection<Copy> copies, OperationReport report,
			NewItemSelectionAction selectionAction = NewItemSelectionAction.SelectNew) =>
			Editor.AddCopies(copies, report, selectionAction);

		/// <summary>
		/// The report is passed through so the inner editor can record the removal in the same
		/// operation as any other changes made with it.
		/// </summary>
		public void RemoveCopies(ReadOnlyCollection<Copy> copies, OperationReport report) =>
			Editor.RemoveCopies(copies, report);

		public void RemoveAllPatternCopies(System.Collections.Generic.IReadOnlyCollection<Quaneren.Core.Pattern> patterns,
			OperationReport report) => Editor.RemoveAllPatternCopies(patterns, report);

		public void ReplaceCopies(ReadOnlyCollection<Copy> oldCopies, ReadOnlyCollection<Copy> newCopies,
			OperationReport report) => Editor.ReplaceCopies(oldCopies, newCopies, report);

		/// <summary>
		/// The isCurrentNest flag is passed on unchanged; whether the new nest becomes current is
		/// decided by the inner editor.
		/// </summary>
		public void AddNest(Nest nest, bool isCurrentNest, OperationReport report) =>
			Editor.AddNest(nest, isCurrentNest, report);

		public void AddEmptyNest(string name) => Editor.AddEmptyNest(name);
		public void RemoveNest(Nest nest, OperationReport report) => Editor.RemoveNest(nest, report);

		public void RemoveAllNestsOnCurrentMaterial(OperationReport report) =>
			Editor.RemoveAllNestsOnCurrentMaterial(report);

		public void RemoveAllEmptyNestsOnCurrentMaterial(OperationReport report) =>
			Editor.RemoveAllEmptyNestsOnCurrentMaterial(report);

		public void ReplaceAllNests(System.Collections.Generic.IReadOnlyList<Nest> oldNests,
			System.Collections.Generic.IReadOnlyList<Nest> newNests, OperationReport report) =>
			Editor.ReplaceAllNests(oldNests, newNests, report);

		public void ReplaceAllMaterialNests(System.Collections.Generic.IReadOnlyList<Nest> oldNests,
			System.Collections.Generic.IReadOnlyList<Nest> newNests, OperationReport report) =>
			Editor.ReplaceAllMaterialNests(oldNests, newNests, report);

		public void ReplaceNest(Nest oldNest, Nest newNest, OperationReport report) =>
			Editor.ReplaceNest(oldNest, newNest, report);

		/// <summary>
		/// The copy list and the selection action go to the inner editor together, so it sees which
		/// copies changed within the nest swap.
		/// </summary>
		public void ReplaceNestWithMixedChanges(Nest oldNest, Nest newNest, ReadOnlyCollection<Copy> changedCopies,
			OperationReport report, NewItemSelectionAction selectionAction = NewItemSelectionAction.SelectNew) =>
			Editor.ReplaceNestWithMixedChanges(oldNest, newNest, changedCopies, report, selectionAction);

		/// <summary>
		/// This multi-nest form takes a map from old nest to new nest plus one shared collection of
		/// changed copies, all passed through in a single call.
		/// </summary>
		public void ReplaceNestsWithMixedChanges(
			System.Collections.Generic.IReadOnlyDictionary<Nest, Nest> nests,
			System.Collections.Generic.IReadOnlyCollection<Copy> changedCopies, OperationReport report,
			NewItemSelectionAction selectionAction = NewItemSelectionAction.SelectNew) =>
			Editor.ReplaceNestsWithMixedChanges(nests, changedCopies, report, selectionAction);

		public void ReplaceFlaws(Nest oldNest, Nest newNest, OperationReport report) =>
			Editor.ReplaceFlaws(oldNest, newNest, report);

		/// <summary>
		/// Both image calls act on the nest given, not on CurrentNest.
		/// </summary>
		public void AddImage(Nest nest, OperationReport report) => Editor.AddImage(nest, report);
		public void ReplaceImage(Nest oldNest, Nest newNest, OperationReport report) => Editor.ReplaceImage(oldNest, newNest, report);
		public void ChangeCurrentVisuals(Nest nest) => Editor.ChangeCurrentVisuals(nest);
		public void ChangeCurrentNest(Nest nest) => Editor.ChangeCurrentNest(nest);
		public void NextNest() => Editor.NextNest();
		public void PreviousNest() => Editor.PreviousNest();
		/// <summary>
		/// The change set goes whole to the inner editor, which applies it to its own visuals.
		/// </summary>
		public void SynchronizePatternChanges(ReplacePatternChanges changes) => Editor.SynchronizePatternChanges(changes);
		/// <summary>
		/// Each zoom command has a matching Can... query that is answered by the same inner editor,
		/// so the two stay consistent.
		/// </summary>
		public void ZoomAll() => Editor.ZoomAll();
		public bool CanZoomAll() => Editor.CanZoomAll();
		public void ZoomSelected() => Editor.ZoomSelected();
		public bool CanZoomSelected() => Editor.CanZoomSelected();
		public void ZoomToPattern() => Editor.ZoomToPattern();
		public bool CanZoomToPattern() => Editor.CanZoomToPattern();
		public void ZoomToCopiesOf(Quaneren.Core.Pattern pattern) => Editor.ZoomToCopiesOf(pattern);
		public void ScrollCanvasLeft() => Editor.ScrollCanvasLeft();
		public void ScrollCanvasRight() => Editor.ScrollCanvasRight();
		public bool IsCheckingBounds { get; }

		/// <summary>
		/// The list returned is the inner editor's result for the given nest and copies.
		/// </summary>
		public System.Collections.Generic.List<Obstruction> GetNestingObstructions(Nest currentNest,
			System.Collections.Generic.IEnumerable<Copy> obstructingCopies) =>
			Editor.GetNestingObstructions(currentNest, obstructingCopies);

		/// <summary>
		/// The operation is handed to the inner editor, which decides when it runs relative to its
		/// own builds.
		/// </summary>
		public void ExecuteAfterBuildEvents(IPostBuildEventOperation operation) =>
			Editor.ExecuteAfterBuildEvents(operation);

		#endregion

		#region IEditor

		/// <summary>
		/// The params array is passed on as one array, so a call with no arguments sends the inner
		/// editor an empty array rather than null.
		/// </summary>
		public void AddActions(params Action[] actions) => Editor.AddActions(actions);
		public void RemoveActions(params Action[] actions) => Editor.RemoveActions(actions);
		public void RemoveAllActions() => Editor.RemoveAllActions();
		/// <summary>
		/// Features and actions are registered on the inner editor, so GetFeature through either
		/// path finds them.
		/// </summary>
		public void AddFeatures(params Feature[] features) => Editor.AddFeatures(features);
		public void RemoveFeatures(params Feature[] features) => Editor.RemoveFeatures(features);
		public void RemoveAllFeatures() => Editor.RemoveAllFeatures();

		public event EventHandler VirtuallySelectedCleared
		{
			add => Editor.VirtuallySelectedCleared += value;
			remove => Editor.VirtuallySelectedCleared -= value;
		} 
		/// <summary>
		/// Raises VirtuallySelectedCleared on the inner editor, where handlers added through the
		/// accessors above are attached.
		/// </summary>
		public void OnVirtuallySelectedCleared() => Editor.OnVirtuallySelectedCleared();

		#endregion
	}
}
