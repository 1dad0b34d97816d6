/*
 * Provides the base of a WPF editor that draws a bitmap background and a set of elements on a
 * rendering canvas, and routes each add, remove, replace and selection change through an undo/redo
 * manager. Each public change method snapshots its inputs into a helper or read-only list and
 * gives the manager an action together with its inverse. Those actions update the Elements
 * dictionary, push render descriptions to Canvas in one batch, rebuild the spatial grid and raise
 * change events. Coordinate helpers convert between view, canvas and image space; canvas space has
 * its origin at the image centre with Y pointing up. Canvas, View, Elements, the undo manager and
 * the element visuals come from subclasses and must exist before these methods run.
 */
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Imaging;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Overlays;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Rendering.Parameters;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Imaging.Actions.Reports;
using Quaneren.Presentation.Imaging.Helpers;
using SharpDX;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Point = System.Windows.Point;

#nullable enable

namespace Quaneren.Presentation.Imaging {
    public abstract class BackgroundImageEditor : Control, IEditor, IResourceLifetimeManager, IZoomableView, IView {
        protected CancellationTokenSource _factoryCts = null!;

        /// <summary>
        /// Identifies the <see cref="ZoomFactor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomFactorProperty =
            DependencyProperty.Register(
                nameof(ZoomFactor),
                typeof(float),
                typeof(BackgroundImageEditor),
                new PropertyMetadata(1.5f, OnZoomFactorPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="InvertZoomDirection"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty InvertZoomDirectionProperty =
            DependencyProperty.Register(
                nameof(InvertZoomDirection),
                typeof(bool),
                typeof(BackgroundImageEditor),
                new PropertyMetadata(false, OnInvertZoomDirectionPropertyChanged));

        /// <summary>
        /// Visual for the background bitmap, set by BuildBackgroundVisual; CleanupBackground does
        /// nothing while it is null.
        /// </summary>
        protected BackgroundVisual _background = null!;

        private CanvasStatistics? _canvasStatistics;
        /// <summary>
        /// Starts in the None state, so CurrentState has a value before any state is assigned.
        /// </summary>
        private State? _currentState = new Core.Editors.States.None();
        private string? _status;
        private SpatialGrid<IHitTestableVisual>? _spatialGrid;

        /// <summary>
        /// The hit tester and selection marquee are bound to this editor here, so they exist before
        /// Canvas or View are assigned.
        /// </summary>
        protected BackgroundImageEditor(Quaneren.Core.Plotting.ToolMap toolMap) {
            ToolMap = toolMap;
            HitTester = new VisualHitTester(this);
            SelectionMarquee = new RectangularSelectionMarquee(this);
        }

        /// <summary>
        /// Applied on top of the canvas-to-image mapping by the transformed-point helpers, and read
        /// by GetTransformedImageBounds.
        /// </summary>
        public Matrix3x2 BackgroundImageTransform { get; set; } = Matrix3x2.Identity;

        /// <summary>
        /// Gets a value indicating whether the editor has focus.
        /// </summary>
        public bool HasFocus => View?.IsFocused ?? false;

        public int Ppi => 96;

        public int StickyDragInterval => 50;

        /// <summary>
        /// Gets or sets the <see cref="Grid"/> that contains all of the editor elements.
        /// </summary>
        public Grid View { get; protected set; } = null!;

        /// <summary>
        /// Maps each element to its visual; the add, remove and replace actions keep it in step
        /// with the render descriptions held by Canvas.
        /// </summary>
        public SelectableVisualDictionary<Element, Element, ElementVisual> Elements { get; protected set; } = null!;

        public event EventHandler? ElementCollectionChanged;

        /// <summary>
        /// The change marker is not passed on: handlers get null event args, while overrides
        /// receive elementChanges.
        /// </summary>
        protected virtual void OnElementCollectionChanged(object? elementChanges) {
            ElementCollectionChanged?.Invoke(this, null);
        }

        /// <summary>
        /// Forwards the new zoom factor to the canvas; a change made while Canvas is still null is
        /// not carried over to it here.
        /// </summary>
        private void OnZoomFactorPropertyChanged(float zoomFactor) {
            if (Canvas is not null) {
                Canvas.ZoomFactorConstant = zoomFactor;
            }
        }

        /// <summary>
        /// Static dependency-property callback that routes the change to the instance handler of
        /// the editor that owns it.
        /// </summary>
        private static void OnZoomFactorPropertyChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e) {
            ((BackgroundImageEditor)d).OnZoomFactorPropertyChanged((float)e.NewValue);
        }

        public float ZoomFactor {
            get => (float)GetValue(ZoomFactorProperty);
            set => SetValue(ZoomFactorProperty, value);
        }

        /// <summary>
        /// Forwards the setting to the canvas only when one exists, just as the zoom factor handler
        /// does.
        /// </summary>
        private void OnInvertZoomDirectionPropertyChanged(bool invertZoomDirection) {
            if (Canvas is not null) {
                Canvas.InvertZoomDirection = invertZoomDirection;
            }
        }

        private static void OnInvertZoomDirectionPropertyChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e) {
            ((BackgroundImageEditor)d).OnInvertZoomDirectionPropertyChanged((bool)e.NewValue);
        }

        public bool InvertZoomDirection {
            get => (bool)GetValue(InvertZoomDirectionProperty);
            set => SetValue(InvertZoomDirectionProperty, value);
        }

        public Core.Rendering.Canvas Canvas { get; protected set; } = null!;

        public VisualHitTester HitTester { get; }

        public bool UseSpatialGridForHitTesting { get; set; }

        public EditorBrushes Brushes { get; private set; } = null!;

        public System.Windows.Controls.Canvas Overlay { get; protected set; } = null!;

        public Quaneren.Core.Plotting.ToolMap ToolMap { get; }

        public Bitmap? BackgroundImage { get; set; }

        public ISelectionMarquee SelectionMarquee { get; }

        public CanvasStatistics? CanvasStatistics {
            get => _canvasStatistics;
            // The value is kept even while Canvas is null, and mirrored to the canvas whenever one
            // is present.
            set {
                _canvasStatistics = value;

                if (Canvas is not null) {
                    Canvas.Statistics = value;
                }
            }
        }

        public InputEventManager InputEventManager { get; } = new InputEventManager();

        /// <summary>
        /// Each action's input profiles are registered with its Execute method as the handler.
        /// </summary>
        public void AddActions(params Actions.Action[] actions) {
            foreach (var action in actions) {
                InputEventManager.ProfileManager.AddProfiles(
                    action.GetProfiles(),
                    action.Execute);
            }
        }

        /// <summary>
        /// Profiles are removed using the same GetProfiles result that AddActions registered.
        /// </summary>
        public void RemoveActions(params Actions.Action[] actions) {
            foreach (var profile in actions) {
                InputEventManager.ProfileManager.RemoveProfiles(profile.GetProfiles());
            }
        }

        /// <summary>
        /// Clears every profile in the profile manager at once.
        /// </summary>
        public void RemoveAllActions() {
            InputEventManager.ProfileManager.Clear();
        }

        /// <summary>
        /// Occurs when an action has complete and can not be undone.
        /// </summary>
        public event EventHandler? Completed;

        protected void OnCompleted() {
            Completed?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Gets or sets the current state of the editor.
        /// </summary>
        public State? CurrentState {
            get => _currentState;
            set {
                // Cleanup runs on the outgoing state before it is replaced, so assigning the same
                // state again still runs its Cleanup; afterwards listeners are told and the view
                // regains keyboard focus.
                _currentState?.Cleanup();
                _currentState = value;

                OnCurrentStateChanged(_currentState);

                View?.Focus();
            }
        }

        public event EventHandler<State?>? CurrentStateChanged;

        private void OnCurrentStateChanged(State? newState) {
            CurrentStateChanged?.Invoke(this, newState);
        }

        public string DefaultStatus { get; set; } = Core.Properties.Resources.Ready;

        public string? Status {
            // Reading with no status set caches DefaultStatus; setting null makes the next read
            // fall back to and cache DefaultStatus again, so a later change to DefaultStatus is
            // only seen after that.
            get => _status ?? (_status = DefaultStatus);
            set {
                _status = value;
                OnStatusChanged();
            }
        }

        public event EventHandler? StatusChanged;

        private void OnStatusChanged() {
            StatusChanged?.Invoke(this, null);
        }

        public event EventHandler? SelectedChanged;

        protected void OnSelectedChanged() {
            SelectedChanged?.Invoke(this, null);
        }

        public event EventHandler? SelectedLocationChanged;

        protected void OnSelectedLocationChanged() {
            SelectedLocationChanged?.Invoke(this, null);
        }

        /// <summary>
        /// Gets or sets a <see cref="SpatialGrid{T}"/> of <see cref="IHitTestableVisual"/>.
        /// </summary>
        public SpatialGrid<IHitTestableVisual> SpatialGrid {
            // Created lazily on first read, and assigning null swaps in a new empty grid, so this
            // property never returns null.
            get => _spatialGrid ?? (_spatialGrid = new SpatialGrid<IHitTestableVisual>());
            set => _spatialGrid = value ?? new SpatialGrid<IHitTestableVisual>();
        }

        /// <summary>
        /// Every undoable change in this class is recorded through this manager.
        /// </summary>
        public abstract Manager UndoRedoManager { get; set; }

        /// <summary>
        /// Zooms to show entire image.
        /// </summary>
        public virtual void ZoomAll() {
            if (!CanZoomAll()) {
                return;
            }

            Canvas.ZoomAll();
        }

        /// <summary>
        /// Gets whether zoom all can be invoked.
        /// </summary>
        /// <returns><c>true</c> if zoom all can be invoked; otherwise <c>false</c>.</returns>
        public bool CanZoomAll() {
            return Canvas != null;
        }

        public abstract void ZoomSelected();

        public abstract bool CanZoomSelected();

        /// <summary>
        /// Canvas must already be set, because the render descriptions are added to it directly.
        /// The canvas bounds then take the transformed image bounds, and the spatial grid is
        /// rebuilt so hit testing sees the new layout.
        /// </summary>
        protected void BuildBackgroundVisual(BackgroundImageHelper backgroundVisualHelper) {
            _background =
                new BackgroundVisual(
                    backgroundVisualHelper.Bitmap,
                    backgroundVisualHelper.TransformedBounds.ToRectangleF(),
                    this,
                    ImageRenderingZOrders.Background);

            Canvas.AddRenderDescriptions(_background.RenderDescriptions);

            UseBoundsForCanvas(backgroundVisualHelper.TransformedBounds);

            BuildSpatialGrid();
        }

        /// <summary>
        /// Builds the background visual using supplied
        /// </summary>
        public abstract void RebuildBackgroundVisual(Bitmap image, bool cleanupBackground);

        /// <summary>
        /// Converts a view point to an image pixel: the canvas maps it into canvas space, then the
        /// canvas-to-image offset is applied. BackgroundImage must be set.
        /// </summary>
        public Point GetImagePoint(Point point) {
            return GetImagePointFromCanvasPoint(Canvas.GetCanvasPoint(point));
        }

        /// <summary>
        /// Canvas space is centred on the image with Y up, and image space starts at the top-left
        /// with Y down. For a 200 x 100 image, canvas (0, 0) gives image (100, 50), and canvas
        /// (-100, 50) gives image (0, 0).
        /// </summary>
        public Point GetImagePointFromCanvasPoint(Point point) {
            return new Point(
                point.X + (BackgroundImage.Width * 0.5),
                (BackgroundImage.Height * 0.5) - point.Y);
        }

        /// <summary>
        /// Exact inverse of GetImagePointFromCanvasPoint: for a 200 x 100 image, image (0, 0) maps
        /// to canvas (-100, 50).
        /// </summary>
        public Point GetCanvasPointFromImagePoint(Point point) {
            return new Point(
                point.X - (BackgroundImage.Width * 0.5),
                (BackgroundImage.Height * 0.5) - point.Y);
        }

        /// <summary>
        /// Maps an image point into canvas space and then applies BackgroundImageTransform, which
        /// places it on the transformed background.
        /// </summary>
        public Point GetCanvasPointFromTransformedImagePoint(Point point) {
            var origin = GetCanvasPointFromImagePoint(point);

            return Matrix3x2.TransformPoint(
                    BackgroundImageTransform,
                    origin.ToVector2())
                .ToPoint();
        }

        /// <summary>
        /// Reverse of GetCanvasPointFromTransformedImagePoint: the inverted transform is applied
        /// first, then the canvas-to-image offset.
        /// </summary>
        public Point GetTransformedImagePointFromCanvasPoint(Point point) {
            var origin = Matrix3x2.TransformPoint(
                Matrix3x2.Invert(BackgroundImageTransform),
                point.ToVector2());

            return GetImagePointFromCanvasPoint(origin.ToPoint());
        }

        /// <summary>
        /// With an identity transform the plain bitmap bounds are returned. Otherwise only the
        /// translation and scale vectors of the matrix are copied into a Transform2d and applied to
        /// those bounds.
        /// </summary>
        public RectangularBounds GetTransformedImageBounds() {
            if (BackgroundImageTransform == Matrix3x2.Identity) {
                return BackgroundImage.GetBounds();
            }

            var transform = new Transform2d();

            transform.Translate(
                BackgroundImageTransform.TranslationVector.X,
                BackgroundImageTransform.TranslationVector.Y);

            transform.Scale(
                BackgroundImageTransform.ScaleVector.X,
                BackgroundImageTransform.ScaleVector.Y);

            return BackgroundImage.GetBounds().Transform(transform);
        }


        public abstract OperationReport GetOperationReport(
            OperationReportType type,
            object? elementChanges,
            IReadOnlyCollection<Element> elements);

        public abstract void BuildSpatialGrid();

        /// <summary>
        /// Builds the view for the task.
        /// </summary>
        public void BuildView() {
            // Nothing is requested until the canvas has a render target, so an earlier call has no
            // effect.
            if (Canvas?.RenderTarget is not null) {
                Canvas.RequestInitial();
            }
        }

        protected void UseBrushes(EditorBrushes brushes) {
            Brushes = brushes;
        }

        /// <summary>
        /// point is in view coordinates; a point exactly on an edge, such as X equal to
        /// ActualWidth, counts as inside.
        /// </summary>
        public bool IsOutsideView(Point point) {
            return
                point.X < 0 ||
                point.X > View.ActualWidth ||
                point.Y < 0 ||
                point.Y > View.ActualHeight;
        }

        /// <summary>
        /// Immediately invokes the cleanup actions.
        /// </summary>
        public abstract void ExitTool(bool cancel);

        /// <summary>
        /// Sets the <see cref="Canvas"/> bounds to the <paramref name="bounds"/> supplied.
        /// </summary>
        /// <param name="bounds">The <see cref="RectangularBounds"/> to use.</param>
        private void UseBoundsForCanvas(RectangularBounds bounds) {
            if (Canvas == null) {
                return;
            }

            Canvas.Bounds = bounds.ToRectangleF();
        }

        /// <summary>
        /// Both references are copied into locals so the deferred disposal releases these exact
        /// instances even if the fields are reassigned first. Render descriptions are removed now,
        /// while disposal is queued through RequestChanges; neither field is cleared here.
        /// </summary>
        public void CleanupBackground() {
            if (_background == null) {
                return;
            }

            var image = BackgroundImage;
            var background = _background;

            Canvas.RemoveRenderDescriptions(_background.RenderDescriptions, true);

            Canvas.RequestChanges(
                new LocalFunctionParameter(() => {
                    background.Dispose();
                    image?.Dispose();
                }));
        }

        /// <summary>
        /// Selection is decided in view coordinates: each hit-testable element's bounds are mapped
        /// to a view rectangle and tested against rect. A rectangle under 1 in both width and
        /// height counts as a click and is ignored; one that is thin in only one direction is still
        /// used.
        /// </summary>
        public void SelectElements(Rect rect, bool isTogglingSelection, Type? typeToSelect = null) {
            // Ignore if user simply clicked without dragging
            if (rect.Width < 1 && rect.Height < 1) {
                return;
            }

            var currentSelected = Elements.Selected.ToList();

            var newlySelected = new List<Element>();

            // Gather  elements that intersect with selection rect
            foreach (var item in Elements.Where(e => e.Value.IsHitTestable)) {
                var visualBounds =
                    Canvas.Viewer.GetViewRectangle(item.Value.GetHitTestableBounds().ToRectangleF());

                // Because canvas Y points up, a mapped rectangle can come back with a negative
                // height. It is normalised before the test; for example Y 50 and Height -20 become
                // Y 30 and Height 20.
                if (visualBounds.Height < 0) {
                    visualBounds.Y += visualBounds.Height;

                    visualBounds.Height = -visualBounds.Height;
                }

                if (visualBounds.ToRect().IntersectsWith(rect)) {
                    newlySelected.Add(item.Key);
                }
            }

            // Filter by custom type
            IEnumerable<Element> results = newlySelected;

            if (typeToSelect != null) {
                // Matches the exact runtime type only, so subclasses of typeToSelect are excluded.
                results = results.Where(p => p.GetType() == typeToSelect);
            }

            // Outside toggle mode the current selection is appended, so flipping every listed
            // element replaces the selection. With A and B selected and B and C hit, the list is
            // B, C, A, B: B flips twice and stays selected, C is selected and A is deselected.
            // Selected elements outside typeToSelect are appended after the filter and so get
            // deselected.
            if (!isTogglingSelection) {
                results = results.Concat(currentSelected);
            }

            var changedElements = results.ToList();

            // If nothing was hit and nothing is selected, no undo entry is recorded.
            if (changedElements.Count == 0) {
                return;
            }

            OperationReport report;

            // With no hits outside toggle mode, the list holds only the current selection, so
            // every element is deselected. This check uses the hits before the type filter.
            if (newlySelected.Count == 0 && !isTogglingSelection) {
                report = GetOperationReport(
                    OperationReportType.DeselectAll,
                    ElementChanges.ChangeSelection,
                    changedElements);
            } else {
                report = GetOperationReport(
                    OperationReportType.SelectByMarquee,
                    ElementChanges.ChangeSelection,
                    changedElements);
            }

            // Applying ToggleSelection twice to the same list restores the earlier selection.
            UndoRedoManager.Transition(changedElements.AsReadOnly(), ToggleSelection, report);
        }

        /// <summary>
        /// Each flip skips its own render, and a single Canvas.Render follows the whole batch; both
        /// selection events are raised after that.
        /// </summary>
        private void ToggleSelection(ReadOnlyCollection<Element> elements) {
            foreach (var key in elements) {
                Elements[key]
                    .ToggleSelectionState(SelectionStateRenderOption.DoNotRender);
            }

            Canvas.Render();

            OnSelectedChanged();
            OnSelectedLocationChanged();
        }

        public void ToggleElementSelectionState(IEnumerable<Element> elements, OperationReport report) {
            // ToList snapshots the sequence, so later changes to the source do not alter the
            // recorded list.
            var list = elements.ToList().AsReadOnly();

            UndoRedoManager.Transition(
                list,
                ToggleSelection,
                report);
        }

        /// <summary>
        /// An element that is already selected is left alone and nothing is recorded. With nothing
        /// selected, the element is simply toggled on; otherwise the whole selection is replaced by
        /// this one element.
        /// </summary>
        public void SelectElement(Element element) {
            if (element == null) {
                throw new ArgumentNullException(nameof(element));
            }

            if (Elements[element].IsSelected) {
                return;
            }

            var temp = new[] { element };

            var report = GetOperationReport(
                    OperationReportType.Select,
                    ElementChanges.ChangeSelection,
                    temp);

            switch (Elements.Selected.Count) {
                case 0:
                    ToggleElementSelectionState(temp, report);
                    break;
                default:
                    ReplaceElementSelectionState(temp, report);
                    break;
            }
        }

        public void RemoveElements(IEnumerable<Element> elements, object? elementChanges, bool raiseCollectionChangedEvent = true) {
            // The element list is fixed with ToList. DualAction receives the add and remove
            // actions in the opposite order to AddElements, so each of the two calls pairs an
            // action with its inverse under the same helper.
            var list = elements.ToList();

            UndoRedoManager.DualAction(
                new AddElementsHelper(list, elementChanges, raiseCollectionChangedEvent),
                AddElementsAction,
                RemoveElementsAction,
                GetOperationReport(OperationReportType.Remove, elementChanges, list));
        }

        /// <summary>
        /// Adds elements to display surface ( <see cref="Canvas"/> ).
        /// </summary>
        /// <param name="elements">One or more <see cref="Element"/> to add.</param>
        public void AddElements(IEnumerable<Element> elements, object? elementChanges, bool raiseCollectionChangedEvent = true) {
            var list = elements.ToList();

            UndoRedoManager.DualAction(
                new AddElementsHelper(list, elementChanges, raiseCollectionChangedEvent),
                RemoveElementsAction,
                AddElementsAction,
                GetOperationReport(OperationReportType.Add, elementChanges, list));
        }

        /// <summary>
        /// The visuals' render descriptions are gathered and handed to the canvas in one call, and
        /// the spatial grid is then rebuilt so the new elements become hit-testable. The collection
        /// event is raised only when the helper asks for it.
        /// </summary>
        protected void AddElementsAction(AddElementsHelper helper) {
            var renderDescriptions = new List<RenderDescription>();

            foreach (var element in helper.Elements) {
                var visual = CreateElementVisual(element);

                Elements.Add(element, visual);

                renderDescriptions.AddRange(visual.RenderDescriptions);
            }

            Canvas.AddRenderDescriptions(renderDescriptions);

            BuildSpatialGrid();

            if (helper.RaiseCollectionChangedEvent) {
                OnElementCollectionChanged(helper.ElementChanges);
            }
        }

        /// <summary>
        /// Each element's render descriptions are collected before it leaves Elements, because its
        /// visual is only reachable through that dictionary.
        /// </summary>
        protected void RemoveElementsAction(AddElementsHelper helper) {
            var descriptions = new List<RenderDescription>();

            foreach (var element in helper.Elements) {
                descriptions.AddRange(Elements[element].RenderDescriptions);

                Elements.Remove(element);
            }

            Canvas.RemoveRenderDescriptions(descriptions, false);

            BuildSpatialGrid();

            if (helper.RaiseCollectionChangedEvent) {
                OnElementCollectionChanged(helper.ElementChanges);
            }
        }

        /// <summary>
        /// Create the visual for the supplied element.
        /// </summary>
        /// <param name="element">The element to create the visual from.</param>
        /// <returns><see cref="ElementVisual"/></returns>
        protected abstract ElementVisual CreateElementVisual(Element element);

        /// <summary>
        /// Create the visual for the supplied element.
        /// </summary>
        /// <param name="element">The element to create the visual from.</param>
        /// <param name="oldVisual">The visual of the element that is being replaced.</param>
        /// <returns><see cref="ElementVisual"/></returns>
        protected abstract ElementVisual CreateElementVisual(Element element, ElementVisual oldVisual);

        /// <summary>
        /// Invokes an undoable action to replace <see cref="Element"/>.
        /// <para>Only the items in the keys will be undone.</para>
        /// </summary>
        /// <param name="oldElements">This are the elements to be replaced by <paramref name="newElements"/>.</param>
        /// <param name="newElements">These are the replacement items</param>
        /// <param name="elementChanges">
        /// A custom marker to indicate the change method used.
        /// </param>
        /// <param name="report">The report for the undoable action.</param>
        public virtual void ReplaceElements(
            ReadOnlyCollection<Element> oldElements,
            ReadOnlyCollection<Element> newElements,
            object? elementChanges,
            OperationReport report) {
            var helper = new ReplaceElementsHelper(oldElements, newElements, elementChanges);

            UndoRedoManager.DualAction(
                helper,
                UndoReplaceElementsAction,
                ReplaceElementsAction,
                report);
        }

        /// <summary>
        /// Invokes an undoable action to replace <see cref="Element"/>.
        /// <para>Items in the values will be the only ones undone.</para>
        /// </summary>
        public virtual void ReplaceElements(
            IReadOnlyDictionary<Element, Element?> elements,
            object? elementChanges,
            OperationReport report) {
            // Keys are the outgoing elements and values their replacements; a null value means the
            // key is removed with nothing in its place. The pairs stay aligned by index in the
            // dictionary's enumeration order.
            var oldElements = new List<Element>();
            var newElements = new List<Element?>();

            foreach (var e in elements) {
                oldElements.Add(e.Key);
                newElements.Add(e.Value);
            }

            var helper = new ReplaceElementsHelper(
                oldElements.AsReadOnly(),
                newElements.AsReadOnly(),
                elementChanges);

            UndoRedoManager.DualAction(
                helper,
                UndoReplaceElementsAction,
                ReplaceElementsAction,
                report);
        }

        public void ReplaceElementSelectionState(IEnumerable<Element> elements, OperationReport report) {
            // The current selection is snapshotted at call time as the elements to deselect, and
            // elements becomes the new selection; SetElementSelections receives the two lists in
            // that order.
            var oldElements =
                Elements.Selected.ToList().AsReadOnly();
            var newElements =
                elements.ToList().AsReadOnly();

            UndoRedoManager.SingleAction(
                oldElements,
                newElements,
                SetElementSelections,
                report);
        }

        private void SetElementSelections(
            ReadOnlyCollection<Element> deselectElements,
            ReadOnlyCollection<Element> selectElements) {
            // Deselection runs before selection, so an element in both lists ends up selected;
            // only one render happens for the whole change.
            foreach (var element in deselectElements) {
                Elements[element]
                    .SetSelectionState(false, SelectionStateRenderOption.DoNotRender);
            }

            foreach (var element in selectElements) {
                Elements[element]
                    .SetSelectionState(true, SelectionStateRenderOption.DoNotRender);
            }

            Canvas.Render();

            OnSelectedChanged();
            OnSelectedLocationChanged();
        }

        /// <summary>
        /// Cleans up the following members:
        /// <para><see cref="SpatialGrid"/></para>
        /// </summary>
        public virtual void Cleanup() {
            // Dropping the grid means the next read of SpatialGrid creates a fresh, empty one.
            _spatialGrid = null;
        }

        /// <summary>
        /// Pairs are walked by index up to NewElements.Count, so OldElements must be at least as
        /// long. The old element's visual is built from the new element's visual when one exists,
        /// which is why it is added before the new element is removed. For example, a pair of A and
        /// null gives A a fresh visual, while null and B only removes B.
        /// </summary>
        private void UndoReplaceElementsAction(ReplaceElementsHelper helper) {
            var oldDescriptions = new List<RenderDescription>();
            var newDescriptions = new List<RenderDescription>();

            for (var i = 0; i < helper.NewElements.Count; i++) {
                var oldElement = helper.OldElements[i];
                var newElement = helper.NewElements[i];

                if (oldElement != null) {
                    var visual = newElement == null ?
                        CreateElementVisual(oldElement)
                        : CreateElementVisual(oldElement, Elements[newElement]);

                    Elements.Add(oldElement, visual);

                    newDescriptions.AddRange(visual.RenderDescriptions);
                }

                if (newElement != null) {
                    oldDescriptions.AddRange(Elements[newElement].RenderDescriptions);

                    Elements.Remove(newElement);
                }
            }

            // All outgoing and incoming descriptions are swapped in one call, and the collection
            // event is always raised, unlike the add and remove actions.
            Canvas.ReplaceRenderDescriptions(oldDescriptions, newDescriptions);

            BuildSpatialGrid();

            OnElementCollectionChanged(helper.Changes);
        }

        /// <summary>
        /// Mirrors UndoReplaceElementsAction: the new element's visual is built from the old
        /// element's visual while the old one is still in Elements, and only then is the old
        /// element removed. A null old element makes the pair a pure add, and a null new element a
        /// pure removal.
        /// </summary>
        private void ReplaceElementsAction(ReplaceElementsHelper helper) {
            var oldDescriptions = new List<RenderDescription>();
            var newDescriptions = new List<RenderDescription>();

            for (var i = 0; i < helper.NewElements.Count; i++) {
                var oldElement = helper.OldElements[i];
                var newElement = helper.NewElements[i];

                if (newElement != null) {
                    var visual = oldElement == null ?
                        CreateElementVisual(newElement)
                        : CreateElementVisual(newElement, Elements[oldElement]);

                    Elements.Add(newElement, visual);

                    newDescriptions.AddRange(visual.RenderDescriptions);
                }

                if (oldElement != null) {
                    oldDescriptions.AddRange(Elements[oldElement].RenderDescriptions);

                    Elements.Remove(oldElement);
                }
            }

            Canvas.ReplaceRenderDescriptions(oldDescriptions, newDescriptions);

            BuildSpatialGrid();

            OnElementCollectionChanged(helper.Changes);
        }
    }
}
