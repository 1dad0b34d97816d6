/*
 * Holds the dependency-property wrappers and change callbacks of the nest editor control, plus its
 * operations. The callbacks forward new values to the Canvas or to the nest graphics. Actions and
 * features are kept in maps keyed by their runtime type, and each action's input profiles are
 * wired to its Execute. Selection changes go through UndoRedoManager with apply methods that set
 * each copy visual's state without rendering, render the canvas once and then raise the selection
 * events. Nest bounds come from the hide perimeter, the material, or the nesting length reported
 * by NestDataQuerySource.
 */
namespace Quaneren.Presentation.Nesting
{
    #region Using
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ComponentModel;
    using System.Collections.ObjectModel;

    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using Quaneren.Core.Nesting;
    using Quaneren.Core.Nesting.Pattern;
    using Quaneren.Presentation.Core;
    using Quaneren.Presentation.Core.Data;
    using Quaneren.Presentation.Core.Inputs;
    using Quaneren.Presentation.Core.UndoRedo;
    using Quaneren.Presentation.Core.Controls;
    using Quaneren.Presentation.Core.Editors;
    using Quaneren.Presentation.Core.Rendering;
    using Quaneren.Presentation.Nesting.Visuals;
    using Quaneren.Presentation.Nesting.Actions;
    using Quaneren.Presentation.Core.Rendering.Elements;

    using SharpDX;
    using System.Threading;
    using Core.Rendering.Extensions;
    using Presentation.Core.ExtensionMethods;
    using Rect = System.Windows.Rect;
    using Point = System.Windows.Point;
    using Size = System.Windows.Size;
    using Quaneren.Core.Geometry;
    using Quaneren.Core.Mathematics;
    using Quaneren.Presentation.Core.Editors.Parameters;
    using Core.MarkupExtensions;

    #endregion

    public partial class NestEditor : Control, IEditor, INestEditor, IProjectBasedEditor, IResourceLifetimeManager, IView, IZoomableView
    {
        #region Dependency Properties

        /// <summary>
        /// Any change of IsNestle calls SetFocusState(true), so it also gives the view keyboard
        /// focus and sets FocusMode to FocusedNestle or Focused depending on the new value.
        /// </summary>
        static void OnIsNestlePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((NestEditor)sender).SetFocusState(true);
        }
        public bool IsNestle
        {
            get { return (bool)GetValue(IsNestleProperty); }
            set { SetValue(IsNestleProperty, value); }
        }

        /// <summary>
        /// The new value is not read here: BiteLineGraphic.Build receives the current building
        /// dependencies, and only when it returns true are its render descriptions added to the
        /// canvas and a render requested.
        /// </summary>
        static void OnShowBiteLinePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (NestEditor)d;
            if (editor.BiteLineGraphic.Build(editor.GetVisualBuildingDependencies()))
            {
                editor.Canvas.AddRenderDescriptions(editor.BiteLineGraphic.RenderDescriptions);
                editor.Canvas.Render();
            }
        }
        public bool ShowBiteLine
        {
            get { return (bool)GetValue(ShowBiteLineProperty); }
            set { SetValue(ShowBiteLineProperty, value); }
        }
        /// <summary>
        /// Only flips the visibility of a horizontal description that already exists, without
        /// rebuilding it. If none has been built yet, the change is dropped by this callback.
        /// </summary>
        static void OnShowHorizontalNestedLinePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (NestEditor)d;

            if (editor.NestedBorderGraphic.HorizontalRenderDescription == null)
            {
                return;
            }
            editor.NestedBorderGraphic.HorizontalRenderDescription.IsVisible = (bool)e.NewValue;
            editor.Canvas.Render();
        }
        public bool ShowHorizontalNestedLine
        {
            get { return (bool)GetValue(ShowHorizontalNestedLineProperty); }
            set { SetValue(ShowHorizontalNestedLineProperty, value); }
        }
        /// <summary>
        /// Mirrors the horizontal case. A missing vertical description means the change is dropped
        /// by this callback, otherwise only visibility changes and the canvas re-renders.
        /// </summary>
        static void OnShowVerticalNestedLinePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (NestEditor)d;

            if (editor.NestedBorderGraphic.VerticalRenderDescription == null)
            {
                return;
            }
            editor.NestedBorderGraphic.VerticalRenderDescription.IsVisible = (bool)e.NewValue;
            editor.Canvas.Render();
        }
        public bool ShowVerticalNestedLine
        {
            get { return (bool)GetValue(ShowVerticalNestedLineProperty); }
            set { SetValue(ShowVerticalNestedLineProperty, value); }
        }
        public bool SnapCopiesToMaterialPatternHorizontal
        {
            get { return (bool)GetValue(SnapCopiesToMaterialPatternHorizontalProperty); }
            set { SetValue(SnapCopiesToMaterialPatternHorizontalProperty, value); }
        }
        public bool SnapCopiesToMaterialPatternVertical
        {
            get { return (bool)GetValue(SnapCopiesToMaterialPatternVerticalProperty); }
            set { SetValue(SnapCopiesToMaterialPatternVerticalProperty, value); }
        }
        /// <summary>
        /// The "as" cast with "?." makes a sender that is not a NestEditor a no-op instead of an
        /// exception.
        /// </summary>
        static void OnShowPlacementGroupsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as NestEditor)?.OnShowPlacementGroupsChanged((bool)e.NewValue);
        }
        /// <summary>
        /// Adds or removes the placement-groups rendering group. With no Canvas, nothing happens
        /// and the value is not replayed later by this method.
        /// </summary>
        void OnShowPlacementGroupsChanged(bool newValue)
        {
            if (newValue)
            {
                Canvas?.AddRenderingGroup(ProjectRenderingGroups.PlacementGroups);
            }
            else
            {
                Canvas?.RemoveRenderingGroup(ProjectRenderingGroups.PlacementGroups);
            }
        }
        public bool ShowPlacementGroups
        {
            get { return (bool)GetValue(ShowPlacementGroupsProperty); }
            set { SetValue(ShowPlacementGroupsProperty, value); }
        }
        public bool ShowCopyInfoTip
        {
            get { return (bool)GetValue(ShowCopyInfoTipProperty); }
            set { SetValue(ShowCopyInfoTipProperty, value); }
        }
        /// <summary>
        /// Returns a new fixed point (16, 18) on every read. It is not a dependency property, so it
        /// cannot be bound or restyled.
        /// </summary>
        public Point CopyInfoTipOffset { get { return new Point(16, 18); } }
        public CopyInfoTipView CopyInfoTipView { get; private set; }


        public PlacementGroups PlacementGroups { get; private set; }

        /// <summary>
        /// Scales a 6 by 6 base by the current DPI factors, for example 9 by 9 at a scale of 1.5 on
        /// both axes.
        /// </summary>
        public Size CentermarkSize
        {
            get
            {
                return new Size(
                    6 * WindowScaleManager.CurrentDpiScale.DpiScaleX,
                    6 * WindowScaleManager.CurrentDpiScale.DpiScaleY);
            }
        }

        /// <summary>
        /// With no current nest, or no entry for it in Copies, a new empty dictionary is returned
        /// on each read. Anything written into that instance is not kept.
        /// </summary>
        public CopyVisualDictionary CurrentCopies => CurrentNest != null && Copies.ContainsKey(CurrentNest)
                    ? Copies[CurrentNest]
                    : new CopyVisualDictionary(null);

        public AlignmentManager AlignmentManager { get; private set; }

        /// <summary>
        /// For each selected copy, looks up an entity for its source on the current alignment
        /// layer. If one exists, it records a replacement copy rotated to the alignment rotation
        /// for the current direction. Copies without such an entity keep their rotation and are not
        /// replaced.
        /// </summary>
        public void UpdateSelectedCopyAlignment()
        {
            var replacements = new Dictionary<Copy, Copy>();
            foreach (var target in CurrentCopies.Selected)
            {
                var entityFromAlignmentLayer =
                    AlignmentManager.GetAlignmentEntity(target.Source, AlignmentManager.CurrentAlignmentLayer);
                if (entityFromAlignmentLayer != null)
                {
                    replacements.Add(target,
                        target.WithRotation(
                            AlignmentManager.GetAlignmentRotation(entityFromAlignmentLayer,
                                AlignmentManager.AlignmentDirection)));
                }
            }

            // When nothing is replaced, ChangesCompleted is still raised so listeners finish, but
            // no replacement or undo step is made.
            if (!replacements.Any())
            {
                ChangesCompleted?.Invoke(this, new ChangesCompletedEventArgs());
                return;
            }

            var report = new AlignmentChangedReport(replacements.Keys, AlignmentManager.CurrentAlignmentLayer,
                AlignmentManager.AlignmentDirection);

            // Dictionary Keys and Values enumerate in the same order, so each old copy stays
            // paired with its rotated replacement.
            ReplaceCopies(replacements.Keys.ToReadOnly(), replacements.Values.ToReadOnly(), report);
        }

        public NestedBorderGraphic NestedBorderGraphic { get; }

        public BiteLineGraphic BiteLineGraphic { get; }
        public HidePerimeterGraphic HidePerimeterGraphic { get; }

        public CopyHitTester HitTester { get; }

        public DragDropEventManager DragDropEventManager { get; }

        /// <summary>
        /// Written in this file only by SetFocusState, from the focus flag and IsNestle.
        /// </summary>
        public NestEditorFocusMode FocusMode
        {
            get { return (NestEditorFocusMode)GetValue(FocusModeProperty); }
            private set { SetValue(FocusModeProperty, value); }
        }

        /// <summary>
        /// Builds the border graphic, then the bite line, then the hide perimeter. The hide
        /// perimeter receives only the current nest.
        /// </summary>
        private void BuildAdditionalNestVisuals(VisualBuildingDependencies buildingDependencies)
        {
            NestedBorderGraphic.Build(buildingDependencies);
            BiteLineGraphic.Build(buildingDependencies);
            HidePerimeterGraphic.Build(buildingDependencies.CurrentNest);
        }

        /// <summary>
        /// Zoomable mode clips both rulers, gives them full borders (the horizontal one has no
        /// bottom edge) and edge spacing 8. Scrollable mode draws only the vertical ruler's right
        /// edge and the horizontal ruler's top edge, with spacing 0 and the vertical ruler
        /// unclipped. A null ruler is skipped, and an undefined enum value throws.
        /// </summary>
        private void AdjustBorderForRulers()
        {
            switch (ViewMode)
            {
                case NestEditorViewMode.Zoomable:
                    if (VerticalRuler != null)
                    {
                        VerticalRuler.ClipToBounds = true;
                        VerticalRuler.BorderThickness = new Thickness(1, 1, 1, 1);
                        VerticalRuler.EdgeSpacing = 8;
                    }
                    if (HorizontalRuler != null)
                    {
                        HorizontalRuler.ClipToBounds = true;
                        HorizontalRuler.BorderThickness = new Thickness(1, 1, 1, 0);
                        HorizontalRuler.EdgeSpacing = 8;
                    }
                    break;
                case NestEditorViewMode.Scrollable:
                    if (VerticalRuler != null)
                    {
                        VerticalRuler.ClipToBounds = false;
                        VerticalRuler.BorderThickness = new Thickness(0, 0, 1, 0);
                        VerticalRuler.EdgeSpacing = 0;
                    }
                    if (HorizontalRuler != null)
                    {
                        HorizontalRuler.ClipToBounds = true;
                        HorizontalRuler.BorderThickness = new Thickness(0, 1, 0, 0);
                        HorizontalRuler.EdgeSpacing = 0;
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// ZoomAll is queued at Background priority, below layout and render, so it runs only after
        /// the ruler and layout changes have been processed.
        /// </summary>
        private void OnViewModeChanged()
        {
            AdjustBorderForRulers();

            Dispatcher.BeginInvoke(new System.Action(ZoomAll), System.Windows.Threading.DispatcherPriority.Background);
        }

        static void OnViewModeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((NestEditor)sender).OnViewModeChanged();
        }

        /// <summary>
        /// Each change re-styles the rulers and schedules a ZoomAll through OnViewModeChanged.
        /// </summary>
        [Bindable(true)]
        public NestEditorViewMode ViewMode
        {
            get { return (NestEditorViewMode)GetValue(ViewModeProperty); }
            set { SetValue(ViewModeProperty, value); }
        }

        /// <summary>
        /// Read by GetNestBounds and GetNestBoundsWithEdgeSpacing. A null source makes
        /// GetNestBounds fall back to the material bounds.
        /// </summary>
        public INestDataQuerySource NestDataQuerySource
        {
            get { return (INestDataQuerySource)GetValue(NestDataQuerySourceProperty); }
            set { SetValue(NestDataQuerySourceProperty, value); }
        }

        /// <summary>
        /// Applied only while a Canvas exists. A Canvas created later does not receive the value
        /// from this callback.
        /// </summary>
        private void OnZoomFactorPropertyChanged(float zoomFactor)
        {
            if (Canvas != null)
            {
                Canvas.ZoomFactorConstant = zoomFactor;
            }
        }
        static void OnZoomFactorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NestEditor)d).OnZoomFactorPropertyChanged((float)e.NewValue);
        }
        public float ZoomFactor
        {
            get { return (float)GetValue(ZoomFactorProperty); }
            set { SetValue(ZoomFactorProperty, value); }
        }

        /// <summary>
        /// Like the zoom factor, applied only to an existing Canvas.
        /// </summary>
        private void OnInvertZoomDirectionPropertyChanged(bool invertZoomDirection)
        {
            if (Canvas != null)
            {
                Canvas.InvertZoomDirection = invertZoomDirection;
            }
        }
        static void OnInvertZoomDirectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NestEditor)d).OnInvertZoomDirectionPropertyChanged((bool)e.NewValue);
        }
        public bool InvertZoomDirection
        {
            get { return (bool)GetValue(InvertZoomDirectionProperty); }
            set { SetValue(InvertZoomDirectionProperty, value); }
        }

        public IProjectMaterialSource ProjectMaterialSource
        {
            get { return (IProjectMaterialSource)GetValue(ProjectMaterialSourceProperty); }
            set { SetValue(ProjectMaterialSourceProperty, value); }
        }

        #endregion

        #region Operations

        #region IEditor Methods

        /// <summary>
        /// One instance per runtime type. A duplicate type throws InvalidOperationException, and
        /// actions already processed in the same call stay installed. Each action's profiles are
        /// registered with the profile manager to run its Execute.
        /// </summary>
        public void AddActions(params Action[] actions)
        {
            foreach (var action in actions)
            {
                var actionType = action.GetType();

                if (_actions.ContainsKey(actionType))
                {
                    throw new InvalidOperationException("Action has already been installed.");
                }

                _actions.Add(actionType, action);
                InputEventManager.ProfileManager.AddProfiles(action.Profiles, action.Execute);
            }
        }
        /// <summary>
        /// Removes by runtime type. The profiles removed are those of the instance passed in, and
        /// an unknown type is silently ignored by Dictionary.Remove.
        /// </summary>
        public void RemoveActions(params Action[] actions)
        {
            foreach (var action in actions)
            {
                var actionType = action.GetType();
                _actions.Remove(actionType);
                InputEventManager.ProfileManager.RemoveProfiles(action.Profiles);
            }
        }
        /// <summary>
        /// Clears the action map and every profile held by the profile manager.
        /// </summary>
        public void RemoveAllActions()
        {
            _actions.Clear();
            InputEventManager.ProfileManager.Clear();
        }
        /// <summary>
        /// Dictionary.Add throws ArgumentException for a second feature of the same type, and
        /// features added before it in the same call remain.
        /// </summary>
        public void AddFeatures(params Feature[] features)
        {
            foreach (var feature in features)
            {
                _features.Add(feature.GetType(), feature);
            }
        }
        public void RemoveFeatures(params Feature[] features)
        {
            foreach (var feature in features)
            {
                _features.Remove(feature.GetType());
            }
        }
        public void RemoveAllFeatures()
        {
            _features.Clear();
        }

        /// <summary>
        /// The lookup result is cast to Cursor, so a resource of another type throws
        /// InvalidCastException, while null passes through.
        /// </summary>
        public Cursor GetCursor(string name)
        {
            return (Cursor)BindCursorExtension.Get(name, null);
        }
        /// <summary>
        /// A Cursor is set directly. A string is looked up, and a null, empty or whitespace string
        /// clears the cursor. Null or any other type matches no case and leaves the cursor
        /// unchanged.
        /// </summary>
        public void SetCursor(object cursor)
        {
            if (View == null) return;
            switch (cursor)
            {
                case Cursor c:
                    View.Cursor = c;
                    break;
                case string c:
                    View.Cursor = string.IsNullOrWhiteSpace(c) ? null : GetCursor(c);
                    break;
            }
        }
        /// <summary>
        /// The cursor is set before capture, and capture is requested only if the view does not
        /// already hold it.
        /// </summary>
        public void CaptureMouse(object cursor)
        {
            if (View == null) return;
            SetCursor(cursor);
            if (!View.IsMouseCaptured) View.CaptureMouse();
        }

        /// <summary>
        /// Releases capture first and then sets the cursor, the reverse of CaptureMouse.
        /// </summary>
        public void ReleaseMouseCapture(object cursor)
        {
            if (View == null) return;
            if (View.IsMouseCaptured) View.ReleaseMouseCapture();
            SetCursor(cursor);
        }

        /// <summary>
        /// Matches the exact registered type only, so a base or derived type of an installed action
        /// does nothing. An absent action is silently skipped.
        /// </summary>
        public void Run<T>(ProfileData data = null) where T : class
        {
            var actionType = typeof(T);
            if (_actions.ContainsKey(actionType))
            {
                _actions[actionType].Execute(data);
            }
        }
        /// <summary>
        /// Returns null both when no feature of type T is registered and when the stored one is not
        /// a T.
        /// </summary>
        public T GetFeature<T>() where T : class
        {
            var featureType = typeof(T);
            if (!_features.ContainsKey(featureType)) return null;
            return _features[featureType] as T;
        }


        /// <summary>
        /// Only the focused branch moves keyboard focus to the view. Unfocusing just changes
        /// FocusMode, choosing the nestle variant while IsNestle is true.
        /// </summary>
        public void SetFocusState(bool isFocused)
        {
            if (isFocused)
            {
                View?.Focus();
                FocusMode = IsNestle ? NestEditorFocusMode.FocusedNestle : NestEditorFocusMode.Focused;
                return;
            }

            FocusMode = IsNestle ? NestEditorFocusMode.UnfocusedNestle : NestEditorFocusMode.Unfocused;
        }

        #endregion

        #region INestEditor Methods

        #region Selection

        /// <summary>
        /// Flips each copy without rendering, then renders once and raises the virtual-clear,
        /// selected, location and rotation events in that order. Applying it twice to the same
        /// collection restores every copy's state.
        /// </summary>
        private void ToggleSelection(ReadOnlyCollection<Copy> copies)
        {
            foreach (var copy in copies)
            {
                CurrentCopies[copy].ToggleSelectionState(SelectionStateRenderOption.DoNotRender);
            }
            Canvas.Render();

            OnVirtuallySelectedCleared();
            OnSelectedChanged();
            OnSelectedLocationsChanged();
            OnSelectedRotationChanged();
        }

        /// <summary>
        /// Projects the copy's model bounds into view coordinates and tests them against the
        /// view-space rectangle. Any exception on the way counts as outside.
        /// </summary>
        private bool IsInViewRectangle (CopyVisual visual, Rect rect)
        {
            try
            {

                var boundingRect = visual.Copy.GetBounds().ToRectangleF();
                var visibleRect = Canvas.Viewer.GetViewRectangle(boundingRect).ToRect();
                return visibleRect.IntersectsWith(rect);
            }
            catch
            {
                return false;
            }

        }
        /// <summary>
        /// A drag smaller than 1 in both width and height is ignored, while 0.5 by 3 still
        /// proceeds. Without toggling, old and new selections are concatenated and all toggled. For
        /// example, old {A,B} and rect hitting {B,C} gives [B,C,A,B]: A turns off, B toggles twice
        /// and stays on, C turns on. The result is exactly the copies in the rect.
        /// </summary>
        public void SelectCopies(Rect rect, OperationReport report, bool isTogglingSelection)
        {
            if (rect.Width < 1 && rect.Height < 1) return;
            var oldSelectedCopies = CurrentCopies.Selected.ToList();

            var newSelectedCopies = CurrentCopies.Where(c => IsInViewRectangle(c.Value, rect))
                .Select(c => c.Key).ToList();

            var copyIntersection = isTogglingSelection
                ? newSelectedCopies
                : newSelectedCopies.Concat(oldSelectedCopies).ToList();

            // An empty list returns without an undo step. When the rect hits nothing but an old
            // selection exists, the caller's report is replaced by a deselect-all report.
            if (copyIntersection.Count == 0) return;
            if (newSelectedCopies.Count == 0 && !isTogglingSelection) report = new DeselectAllCopiesReport(copyIntersection);
            else report = report.WithDetails(newSelectedCopies);

            UndoRedoManager.Transition(
                copyIntersection.AsReadOnly(), ToggleSelection,
                report);
        }
        /// <summary>
        /// The copies are materialized once, so a lazy sequence is not re-enumerated by the undo
        /// manager.
        /// </summary>
        public void ToggleCopySelectionState(IEnumerable<Copy> copies, OperationReport report)
        {
            var copyCollection = copies.ToReadOnly();
            UndoRedoManager.Transition(copyCollection, ToggleSelection, report);
        }

        /// <summary>
        /// Deselects first and selects second, so a copy present in both collections ends selected.
        /// A single render and the same four events follow, as in ToggleSelection.
        /// </summary>
        private void ChangeSelectedCopies(ReadOnlyCollection<Copy> deselectCopies, ReadOnlyCollection<Copy> selectCopies)
        {
            foreach (var copy in deselectCopies)
            {
                CurrentCopies[copy].SetSelectionState(false, SelectionStateRenderOption.DoNotRender);
            }
            foreach (var copy in selectCopies)
            {
                CurrentCopies[copy].SetSelectionState(true, SelectionStateRenderOption.DoNotRender);
            }
            Canvas.Render();

            OnVirtuallySelectedCleared();
            OnSelectedChanged();
            OnSelectedLocationsChanged();
            OnSelectedRotationChanged();
        }
        /// <summary>
        /// Hands the current and requested selections to SingleAction with ChangeSelectedCopies,
        /// which deselects its first collection and selects its second.
        /// </summary>
        public void SelectCopies(IEnumerable<Copy> copies, OperationReport report)
        {
            var oldCopySelection = CurrentCopies.Selected.ToReadOnly();
            var newCopySelection = copies.ToReadOnly();
            UndoRedoManager.SingleAction(oldCopySelection, newCopySelection, ChangeSelectedCopies, report);
        }
        /// <summary>
        /// A real selection is cleared through the undo manager. Otherwise only the virtual
        /// selection flags are reset, directly, with no undo step, render or events.
        /// </summary>
        public void DeselectAllCopies()
        {
            if (CurrentCopies.Selected.Any())
            {
                ToggleCopySelectionState(CurrentCopies.Selected, new DeselectAllCopiesReport(CurrentCopies.Selected));
            }
            else if (CurrentCopies.VirtuallySelected.Any())
            {
                CurrentCopies.VirtuallySelected.ForEach(c => CurrentCopies[c].IsVirtuallySelected = false);
            }
        }
        /// <summary>
        /// Toggles every copy of the current nest, so selected and unselected swap. An empty nest
        /// records nothing.
        /// </summary>
        public void InvertCurrentCopySelection()
        {
            var copies = CurrentCopies.Keys.ToList();
            if (!copies.Any()) return;
            ToggleCopySelectionState(copies, new InvertCopySelectionReport(copies));
        }
        /// <summary>
        /// Raised by ToggleSelection and ChangeSelectedCopies after the canvas render.
        /// BoundsCheckingChanged is not raised by any code in this file.
        /// </summary>
        public event EventHandler SelectedChanged;
        public void OnSelectedChanged()
        {
            SelectedChanged?.Invoke(this, EventArgs.Empty);
        }
        public event EventHandler BoundsCheckingChanged;
        public void OnBoundsCheckingChanged()
        {
            BoundsCheckingChanged?.Invoke(this, EventArgs.Empty);
        }
        public event EventHandler SelectedLocationChanged;
        public void OnSelectedLocationsChanged()
        {
            SelectedLocationChanged?.Invoke(this, EventArgs.Empty);
        }
        public event EventHandler SelectedRotationChanged;
        public void OnSelectedRotationChanged()
        {
            SelectedRotationChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        public event EventHandler CurrentNestChanged;

        /// <summary>
        /// The brushes are not created here. Canvas.RequestChanges receives the parameter with the
        /// custom brush sets, after UndoRedoManager.PreventExecutionFrom(this) has been called.
        /// </summary>
        public void AddCustomBrushes(ReadOnlyCollection<Quaneren.Core.Pattern> patterns)
        {
            var action = new AddCustomBrushesParameter(patterns, Brushes.Custom, Brushes.StripedCustom);
            UndoRedoManager.PreventExecutionFrom(this);
            Canvas.RequestChanges(action);
        }

        public void AddGroupBrushes(ReadOnlyCollection<Quaneren.Core.Group> groups)
        {
            var action = new AddGroupBrushesParameter(groups, Brushes.Groups, Brushes.StripedGroups);
            UndoRedoManager.PreventExecutionFrom(this);
            Canvas.RequestChanges(action);
        }

        /// <summary>
        /// Order of precedence: hide perimeter bounds, then plain material bounds when no query
        /// source is set, then a rectangle anchored at the origin. For example, material height
        /// 1200 and nesting length 3000 give (0,0) to (3000,1200), ignoring the material's own
        /// origin and width.
        /// </summary>
        public RectangularBounds GetNestBounds(Nest nest)
        {
            if (nest.HidePerimeter != null) return nest.HidePerimeter.GetBounds();

            var materialBounds = nest.Material.GetBounds();

            // A dependency property can only be read on the dispatcher thread, so other threads
            // fetch it through a synchronous Dispatcher.Invoke that blocks until the UI thread
            // answers.
            var nestDataQuerySource = Thread.CurrentThread.Equals(Dispatcher.Thread)
                ? NestDataQuerySource
                : Dispatcher.Invoke(() => NestDataQuerySource);

            if (nestDataQuerySource == null)
            {
                return materialBounds;
            }

            var length = nestDataQuerySource.GetMaterialNestingLength(nest);
            var height = materialBounds.Height;
            return new RectangularBounds(new Point2d(0, 0), new Point2d(length, height));
        }


        /// <summary>
        /// Unlike GetNestBounds, this reads NestDataQuerySource directly with no null check and no
        /// dispatcher handoff, so it needs the UI thread and a set source. It passes the negated
        /// edge spacing for both axes to Inflate.
        /// </summary>
        public RectangularBounds GetNestBoundsWithEdgeSpacing()
        {
            var materialBounds = GetNestBounds(Project.CurrentNest);
            NonnegativeDouble edgeSpacing = NestDataQuerySource.GetEdgeSpacing();
            return materialBounds.Inflate(new Point2d(-(double)edgeSpacing, -(double)edgeSpacing));
        }
        #endregion

        #endregion
    }
}
