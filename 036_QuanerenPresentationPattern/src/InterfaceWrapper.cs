/*
 * Forwards the interface members it declares to one wrapped IEditor, so a subclass can be passed
 * wherever that editor's IEditor, IPatternEditor or IPanelContentHost is expected. The wrapped
 * editor is fixed in the constructor and is never null afterwards. Members declared on IEditor are
 * called directly. The rest cast Editor to IPatternEditor, IPanelContentHost or
 * IGeometryCacheSource on every call, so an editor that lacks one of those interfaces is only
 * found out when such a member is first used, as an InvalidCastException. Apart from that
 * reference no state is kept here: reads, writes, calls and event subscriptions all land on the
 * wrapped editor.
 */
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Overlays;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Tools.Tracing;
using Quaneren.Presentation.Pattern.Visuals;
using BackendLayer = Quaneren.Core.Layer;
using GalaSoft.MvvmLight.CommandWpf;
using System.Collections.Generic;
using Quaneren.Core.Entities.Notches;
using System.Windows.Input;
using System.Threading;
using Quaneren.Core.Plotting;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Entities;
using SharpDX.Mathematics.Interop;

namespace Quaneren.Presentation.Pattern
{
    /// <summary>
    /// Abstract, so only subclasses are instantiated. Of its members only SetCursor is virtual, so
    /// that is the one call a subclass can intercept; every other member always reaches the wrapped
    /// editor.
    /// </summary>
    public abstract class InterfaceWrapper : ObservableObject, IEditor, IPatternEditor, IResourceLifetimeManager, IGeometryCacheSource, IPanelContentHost
    {
        /// <summary>
        /// Protected, so only a subclass constructor can supply the editor, and this is the only
        /// place it is set.
        /// </summary>
        protected InterfaceWrapper(IEditor editor)
        {
            // Throwing ArgumentNullException on null lets every forwarding member use Editor
            // without a check. A non-null editor that implements the wrong interfaces still passes
            // here.
            Editor = editor ?? throw new ArgumentNullException(nameof(editor));
        }

        /// <summary>
        /// Get-only and assigned once, so every member of a given instance reaches the same editor.
        /// </summary>
        public IEditor Editor { get; }

        public InputEventManager InputEventManager
        {
            // The cast runs on each access. If Editor does not implement IPatternEditor, this
            // throws InvalidCastException here rather than at construction.
            get => ((IPatternEditor)Editor).InputEventManager;
        }

        public WordGeometryDictionary WordGeometryDictionary
        {
            // The only member that casts to IGeometryCacheSource, so it is the one that fails for
            // an editor missing that interface.
            get => ((IGeometryCacheSource)Editor).WordGeometryDictionary;
        }

        /// <summary>
        /// Custom add and remove accessors keep no handler list here. Subscribing stores the
        /// handler on the wrapped editor, so that editor raises it and keeps it referenced until it
        /// is removed.
        /// </summary>
        public event RoutedEventHandler Loaded
        {
            add => ((IPatternEditor)Editor).Loaded += value;
            // Removal needs the same delegate instance that was added, since it is taken out of
            // the wrapped editor's invocation list.
            remove => ((IPatternEditor)Editor).Loaded -= value;
        }

        public FrameworkElement View
        {
            get => ((IPatternEditor)Editor).View;
        }

        /// <summary>
        /// Fully qualified because System.Windows.Controls is also imported and has its own Canvas,
        /// which is the type Overlay below returns.
        /// </summary>
        public Quaneren.Presentation.Core.Rendering.Canvas Canvas
        {
            get => ((IPatternEditor)Editor).Canvas;
        }

        public CanvasStatistics CanvasStatistics
        {
            get => ((IPatternEditor)Editor).CanvasStatistics;
        }

        public Quaneren.Presentation.Pattern.Visuals.GuideVisualCollection Guides
        {
            // Reached through IEditor with no cast, so unlike the IPatternEditor members it cannot
            // raise a cast exception.
            get => Editor.Guides;
        }

        public System.Windows.Controls.Canvas Overlay
        {
            get => ((IPatternEditor)Editor).Overlay;
        }

        /// <summary>
        /// Fully qualified, since the bare name Brushes would clash with
        /// System.Windows.Media.Brushes, which is imported too.
        /// </summary>
        public Quaneren.Presentation.Core.Editors.PatternBrushes Brushes
        {
            get => ((IPatternEditor)Editor).Brushes;
        }

        public IPatternEditingSource EditingSource
        {
            get => ((IPatternEditor)Editor).EditingSource;
        }

        public EntityGroupResult EntityGroupResult
        {
            get => ((IPatternEditor)Editor).EntityGroupResult;
        }

        public Manager UndoRedoManager
        {
            get => ((IPatternEditor)Editor).UndoRedoManager;
        }

        /// <summary>
        /// The setter writes the state on the wrapped editor. Any CurrentStateChanged notification
        /// comes from that editor, and handlers added through this wrapper are among those it
        /// invokes.
        /// </summary>
        public State CurrentState
        {
            get => ((IPatternEditor)Editor).CurrentState;
            set => ((IPatternEditor)Editor).CurrentState = value;
        }

        public event EventHandler<StateEventArgs> CurrentStateChanged
        {
            add => ((IPatternEditor)Editor).CurrentStateChanged += value;
            remove => ((IPatternEditor)Editor).CurrentStateChanged -= value;
        }

        public ModifierFlags CurrentModifierFlags
        {
            get => ((IPatternEditor)Editor).CurrentModifierFlags;
            set => ((IPatternEditor)Editor).CurrentModifierFlags = value;
        }

        public event EventHandler CurrentModifierFlagsChanged
        {
            add => ((IPatternEditor)Editor).CurrentModifierFlagsChanged += value;
            remove => ((IPatternEditor)Editor).CurrentModifierFlagsChanged -= value;
        }

        /// <summary>
        /// Typed as object, so a reader must cast the value to whatever type the editor stored.
        /// </summary>
        public object InteractiveObjectClicked
        {
            get => ((IPatternEditor)Editor).InteractiveObjectClicked;
            set => ((IPatternEditor)Editor).InteractiveObjectClicked = value;
        }

        public ReadOnlyCollection<string> FontFamilyNames
        {
            get => ((IPatternEditor)Editor).FontFamilyNames;
        }

        public string DefaultFontFamily
        {
            get => ((IPatternEditor)Editor).DefaultFontFamily;
        }

        public float DefaultFontSize
        {
            get => ((IPatternEditor)Editor).DefaultFontSize;
        }

        public float DefaultFontPadding
        {
            get => ((IPatternEditor)Editor).DefaultFontPadding;
        }

        public float GeometryPointSize
        {
            get => ((IPatternEditor)Editor).GeometryPointSize;
        }

        public float InteractivePointInflation
        {
            get => ((IPatternEditor)Editor).InteractivePointInflation;
        }

        public float InteractivePointViewSpaceDisplacementSize
        {
            get => ((IPatternEditor)Editor).InteractivePointViewSpaceDisplacementSize;
        }

        public float GeometryPointSelectionSize
        {
            get => ((IPatternEditor)Editor).GeometryPointSelectionSize;
        }

        public float BrokenPerimeterMarkerSize
        {
            get => ((IPatternEditor)Editor).BrokenPerimeterMarkerSize;
        }

        /// <summary>
        /// Fully qualified to the Direct2D GeometryGroup, because System.Windows.Media, also
        /// imported, has its own GeometryGroup type.
        /// </summary>
        public SharpDX.Direct2D1.GeometryGroup SnapPointGeometryCache
        {
            get => ((IPatternEditor)Editor).SnapPointGeometryCache;
        }

        public float SnapPointSize
        {
            get => ((IPatternEditor)Editor).SnapPointSize;
        }

        public bool IsSnappingToGrid
        {
            get => ((IPatternEditor)Editor).IsSnappingToGrid;
            set => ((IPatternEditor)Editor).IsSnappingToGrid = value;
        }

        public float GuidePointSize
        {
            get => ((IPatternEditor)Editor).GuidePointSize;
        }

        public float DirectionArrowSize
        {
            get => ((IPatternEditor)Editor).DirectionArrowSize;
        }

        public ISelectionMarquee SelectionMarquee
        {
            get => ((IPatternEditor)Editor).SelectionMarquee;
        }

        public DetectionAreaMarquee DetectionAreaMarquee
        {
            get => ((IPatternEditor)Editor).DetectionAreaMarquee;
        }

        public bool IsCursorInformationVisible
        {
            get => ((IPatternEditor)Editor).IsCursorInformationVisible;
            set => ((IPatternEditor)Editor).IsCursorInformationVisible = value;
        }

        /// <summary>
        /// The text and its two offsets are separate forwarded properties, so moving and retexting
        /// the cursor information takes independent writes on the editor.
        /// </summary>
        public string CursorInformationText
        {
            get => ((IPatternEditor)Editor).CursorInformationText;
            set => ((IPatternEditor)Editor).CursorInformationText = value;
        }

        public double CursorInformationOffsetX
        {
            get => ((IPatternEditor)Editor).CursorInformationOffsetX;
            set => ((IPatternEditor)Editor).CursorInformationOffsetX = value;
        }

        public double CursorInformationOffsetY
        {
            get => ((IPatternEditor)Editor).CursorInformationOffsetY;
            set => ((IPatternEditor)Editor).CursorInformationOffsetY = value;
        }

        public Cursor MarqueeCursorOverride
        {
            get => ((IPatternEditor)Editor).MarqueeCursorOverride;
            set => ((IPatternEditor)Editor).MarqueeCursorOverride = value;
        }

        public ToolReference LastPlottingToolReference
        {
            get => ((IPatternEditor)Editor).LastPlottingToolReference;
            set => ((IPatternEditor)Editor).LastPlottingToolReference = value;
        }

        /// <summary>
        /// The nullable token is handed on unchanged, so with the default the editor receives null,
        /// not CancellationToken.None.
        /// </summary>
        public EntityVisualDataSource GetVisualDataSource(CancellationToken? cancellationToken = default)
        {
            return ((IPatternEditor)Editor).GetVisualDataSource(cancellationToken);
        }

        public EntityVisualDictionary EntityVisuals
        {
            get => Editor.EntityVisuals;
        }

        public EntityVisualSourceDictionary PathVisuals
        {
            get => Editor.PathVisuals;
        }

        public EntityVisualSourceDictionary PerimeterVisuals
        {
            get => Editor.PerimeterVisuals;
        }

        /// <summary>
        /// Unlike most IEditor members here this one is settable. The getter returns what the
        /// editor returns, and the setter hands the caller's dictionary to the editor as is.
        /// </summary>
        public Dictionary<Guid, bool> EntitySelectionStates
        {
            get => Editor.EntitySelectionStates;
            set => Editor.EntitySelectionStates = value;
        }

        public SelectionAssistant SelectionAssistant
        {
            get => Editor.SelectionAssistant;
        }

        /// <summary>
        /// Forwarded without a range check here, so zero or negative counts reach the editor as
        /// given.
        /// </summary>
        public int MaximumSelectionCount
        {
            get => ((IPatternEditor)Editor).MaximumSelectionCount;
            set => ((IPatternEditor)Editor).MaximumSelectionCount = value;
        }

        /// <summary>
        /// Two separate filters are stored on the editor: this one tests a single entity, the
        /// marquee one below maps the whole candidate sequence, and setting one does not touch the
        /// other.
        /// </summary>
        public Func<Entity, bool> SelectionFilterFunction
        {
            get => ((IPatternEditor)Editor).SelectionFilterFunction;
            set => ((IPatternEditor)Editor).SelectionFilterFunction = value;
        }

        public Func<IEnumerable<Entity>, IEnumerable<Entity>> SelectionFilterFunctionForMarquee
        {
            get => ((IPatternEditor)Editor).SelectionFilterFunctionForMarquee;
            set => ((IPatternEditor)Editor).SelectionFilterFunctionForMarquee = value;
        }

        public bool ClearDetectionStateOnLostFocus
        {
            get => ((IPatternEditor)Editor).ClearDetectionStateOnLostFocus;
            set => ((IPatternEditor)Editor).ClearDetectionStateOnLostFocus = value;
        }

        public BackgroundPhotoEditor BackgroundPhotoEditor
        {
            get => Editor.BackgroundPhotoEditor;
        }

        public BrokenPerimeterVisual BrokenPerimeterVisual
        {
            get => Editor.BrokenPerimeterVisual;
        }

        public void RebuildVisuals(bool zoomAll = false)
        {
            ((IPatternEditor)Editor).RebuildVisuals(zoomAll);
        }

        /// <summary>
        /// The where T : Entity constraint matches the interface's, so the call dispatches to the
        /// editor's generic method with the same T.
        /// </summary>
        public T GetEntity<T>(Guid id)
            where T : Entity
        {
            return ((IPatternEditor)Editor).GetEntity<T>(id);
        }

        public IEnumerable<T> GetSelectedEntities<T>()
            where T : Entity
        {
            return ((IPatternEditor)Editor).GetSelectedEntities<T>();
        }

        public IEnumerable<T> GetUnselectedEntities<T>()
            where T : Entity
        {
            return ((IPatternEditor)Editor).GetUnselectedEntities<T>();
        }

        /// <summary>
        /// Both overloads go through IEditor without a cast; whether the caller passes a Guid or an
        /// Entity picks which editor overload runs.
        /// </summary>
        public EntityVisual GetEntityVisual(Guid entityId)
        {
            return Editor.GetEntityVisual(entityId);
        }

        public EntityVisual GetEntityVisual(Entity entity)
        {
            return Editor.GetEntityVisual(entity);
        }

        public CenterPoint SelectionCenterPoint
        {
            get => Editor.SelectionCenterPoint;
        }

        public Cursor GetCursor(string name)
        {
            return ((IPatternEditor)Editor).GetCursor(name);
        }

        /// <summary>
        /// Virtual so a subclass can change cursor handling; an override that skips base.SetCursor
        /// leaves the wrapped editor's cursor unchanged.
        /// </summary>
        public virtual void SetCursor(object cursor)
        {
            ((IPatternEditor)Editor).SetCursor(cursor);
        }

        /// <summary>
        /// The optional cursor, null by default, is forwarded as is; ReleaseMouseCapture below does
        /// the same.
        /// </summary>
        public void CaptureMouse(object cursor = null)
        {
            ((IPatternEditor)Editor).CaptureMouse(cursor);
        }

        public void ReleaseMouseCapture(object cursor = null)
        {
            ((IPatternEditor)Editor).ReleaseMouseCapture(cursor);
        }

        /// <summary>
        /// data defaults to null and is forwarded unchanged, together with the same T.
        /// </summary>
        public void Run<T>(ProfileData data = null)
            where T : class
        {
            ((IPatternEditor)Editor).Run<T>(data);
        }

        public T GetFeature<T>()
            where T : class
        {
            return ((IPatternEditor)Editor).GetFeature<T>();
        }

        /// <summary>
        /// The argument is always passed explicitly, so when a caller omits it through this class,
        /// the true declared here reaches the editor whatever default the interface declares.
        /// </summary>
        public T GetSettings<T>(bool defaultInstanceOnFailure = true)
            where T : class
        {
            return ((IPatternEditor)Editor).GetSettings<T>(defaultInstanceOnFailure);
        }

        /// <summary>
        /// BackendLayer aliases Quaneren.Core.Layer, because SharpDX.Direct2D1, also imported, has
        /// its own Layer type.
        /// </summary>
        public Quaneren.Core.Plotting.Tool GetPlottingTool(BackendLayer layer)
        {
            return ((IPatternEditor)Editor).GetPlottingTool(layer);
        }

        public void SetCursorTip(object data)
        {
            ((IPatternEditor)Editor).SetCursorTip(data);
        }

        public void ChangeOrigin(Quaneren.Core.Geometry.Point2d displacement)
        {
            ((IPatternEditor)Editor).ChangeOrigin(displacement);
        }

        public void UpdateSpatialGridVisual()
        {
            ((IPatternEditor)Editor).UpdateSpatialGridVisual();
        }

        public SnapController SnapController
        {
            get => Editor.SnapController;
        }

        /// <summary>
        /// Returns the editor's WPF Dispatcher straight from IEditor, so it is available without
        /// IPatternEditor.
        /// </summary>
        public Dispatcher Dispatcher
        {
            get => Editor.Dispatcher;
        }

        /// <summary>
        /// PanelContent and PanelContentChanged belong to IPatternEditor even though the
        /// activation, docking and hide members around them come from IPanelContentHost; each cast
        /// follows the interface that declares the member.
        /// </summary>
        public ObservableObject PanelContent
        {
            get => ((IPatternEditor)Editor).PanelContent;
            set => ((IPatternEditor)Editor).PanelContent = value;
        }

        public event EventHandler<PanelContentEventArgs> PanelContentChanged
        {
            add => ((IPatternEditor)Editor).PanelContentChanged += value;
            remove => ((IPatternEditor)Editor).PanelContentChanged -= value;
        }

        /// <summary>
        /// This event and the activation, docking and hide members up to HidePanelContent cast to
        /// IPanelContentHost, so an editor without that interface fails on them while the
        /// IPatternEditor members keep working.
        /// </summary>
        public event EventHandler<PanelContentTypeEventArgs> PanelContentActivationRequested
        {
            add => ((IPanelContentHost)Editor).PanelContentActivationRequested += value;
            remove => ((IPanelContentHost)Editor).PanelContentActivationRequested -= value;
        }

        public void ActivatePanelContent(object type)
        {
            ((IPanelContentHost)Editor).ActivatePanelContent(type);
        }

        public event EventHandler<PanelContentDockingStateEventArgs> PanelContentDockingStateRequested
        {
            add => ((IPanelContentHost)Editor).PanelContentDockingStateRequested += value;
            remove => ((IPanelContentHost)Editor).PanelContentDockingStateRequested -= value;
        }

        public void SavePanelContentDockingState()
        {
            ((IPanelContentHost)Editor).SavePanelContentDockingState();
        }

        public void RestorePanelContentDockingState()
        {
            ((IPanelContentHost)Editor).RestorePanelContentDockingState();
        }

        public event EventHandler<EventArgs<Dock>> PanelContentDockRequested
        {
            add => ((IPanelContentHost)Editor).PanelContentDockRequested += value;
            remove => ((IPanelContentHost)Editor).PanelContentDockRequested -= value;
        }

        /// <summary>
        /// The parameterless overload calls the editor's parameterless one, leaving the choice of
        /// side to the editor; HidePanelContent below works the same way.
        /// </summary>
        public void DockPanelContent()
        {
            ((IPanelContentHost)Editor).DockPanelContent();
        }

        public void DockPanelContent(Dock side)
        {
            ((IPanelContentHost)Editor).DockPanelContent(side);
        }

        public event EventHandler<EventArgs<Dock>> PanelContentHideRequested
        {
            add => ((IPanelContentHost)Editor).PanelContentHideRequested += value;
            remove => ((IPanelContentHost)Editor).PanelContentHideRequested -= value;
        }

        public void HidePanelContent()
        {
            ((IPanelContentHost)Editor).HidePanelContent();
        }

        public void HidePanelContent(Dock side)
        {
            ((IPanelContentHost)Editor).HidePanelContent(side);
        }

        /// <summary>
        /// Focus and refresh are cast to IPatternEditor, not IPanelContentHost, though they act on
        /// the same panel content.
        /// </summary>
        public void FocusPanelContent()
        {
            ((IPatternEditor)Editor).FocusPanelContent();
        }

        public void RefreshPanelContent()
        {
            ((IPatternEditor)Editor).RefreshPanelContent();
        }

        public bool IsRefreshingPanelContentAllowed
        {
            get => ((IPatternEditor)Editor).IsRefreshingPanelContentAllowed;
            set => ((IPatternEditor)Editor).IsRefreshingPanelContentAllowed = value;
        }

        public bool IsContextMenuOpen
        {
            get => ((IPatternEditor)Editor).IsContextMenuOpen;
        }

        /// <summary>
        /// Settable, whereas IsContextMenuOpen above is read-only; both are read from the wrapped
        /// editor.
        /// </summary>
        public bool IsCancelingContextMenuOpeningOnce
        {
            get => ((IPatternEditor)Editor).IsCancelingContextMenuOpeningOnce;
            set => ((IPatternEditor)Editor).IsCancelingContextMenuOpeningOnce = value;
        }

        /// <summary>
        /// contextMenu defaults to null and is forwarded unchanged.
        /// </summary>
        public void SetContextMenu(System.Windows.Controls.ContextMenu contextMenu = null)
        {
            ((IPatternEditor)Editor).SetContextMenu(contextMenu);
        }

        /// <summary>
        /// Returns the editor's own command object, so executing it runs the editor's command.
        /// </summary>
        public RelayCommand ContextMenuOpenedCommand
        {
            get => ((IPatternEditor)Editor).ContextMenuOpenedCommand;
        }

        public RelayCommand ContextMenuClosedCommand
        {
            get => ((IPatternEditor)Editor).ContextMenuClosedCommand;
        }

        public bool IsClosestEntitySelectable
        {
            get => ((IPatternEditor)Editor).IsClosestEntitySelectable;
        }

        public IEnumerable<Entity> GetEntitiesInMarqueeRect(Rect rect, IEnumerable<Entity> entities)
        {
            return ((IPatternEditor)Editor).GetEntitiesInMarqueeRect(rect, entities);
        }

        /// <summary>
        /// This overload takes explicit entities and the one below takes a Rect plus
        /// isTogglingSelection, which defaults to false; both pass the caller's OperationReport on.
        /// </summary>
        public void SelectEntities(IEnumerable<Entity> entities, OperationReport report)
        {
            ((IPatternEditor)Editor).SelectEntities(entities, report);
        }

        public void SelectEntities(Rect rect, OperationReport report, bool isTogglingSelection = false)
        {
            ((IPatternEditor)Editor).SelectEntities(rect, report, isTogglingSelection);
        }

        /// <summary>
        /// The Virtually variants take no OperationReport, unlike their counterparts.
        /// </summary>
        public void SelectEntitiesVirtually(Rect rect)
        {
            ((IPatternEditor)Editor).SelectEntitiesVirtually(rect);
        }

        public void ToggleEntitySelectionState(IEnumerable<Entity> entities, OperationReport report)
        {
            ((IPatternEditor)Editor).ToggleEntitySelectionState(entities, report);
        }

        /// <summary>
        /// Takes an IList, whereas ToggleEntitySelectionState takes an IEnumerable, so a lazy
        /// sequence has to be materialised before this call.
        /// </summary>
        public void ToggleEntitySelectionStateVirtually(IList<Entity> entities)
        {
            ((IPatternEditor)Editor).ToggleEntitySelectionStateVirtually(entities);
        }

        public void ReplaceEntitySelectionState(IEnumerable<Entity> entities, OperationReport report)
        {
            ((IPatternEditor)Editor).ReplaceEntitySelectionState(entities, report);
        }

        public void SelectAllEntities()
        {
            ((IPatternEditor)Editor).SelectAllEntities();
        }

        public void DeselectAllEntities()
        {
            ((IPatternEditor)Editor).DeselectAllEntities();
        }

        /// <summary>
        /// predicate is an Action&lt;Entity&gt;, not a Func, and defaults to null; both arguments
        /// reach the editor untouched.
        /// </summary>
        public void DeselectAllEntitiesExcept(Entity entity, Action<Entity> predicate = null)
        {
            ((IPatternEditor)Editor).DeselectAllEntitiesExcept(entity, predicate);
        }

        public void InvertEntitySelection()
        {
            ((IPatternEditor)Editor).InvertEntitySelection();
        }

        public event EventHandler SelectedEntitiesChanged
        {
            add => ((IPatternEditor)Editor).SelectedEntitiesChanged += value;
            remove => ((IPatternEditor)Editor).SelectedEntitiesChanged -= value;
        }

        /// <summary>
        /// index goes through without a range check here, so an out-of-range value reaches the
        /// editor as given.
        /// </summary>
        public void SelectGeometryPoint(Entity entity, int index)
        {
            ((IPatternEditor)Editor).SelectGeometryPoint(entity, index);
        }

        public event EventHandler<GeometryPointSelectionRequestedEventArgs> GeometryPointSelectionRequested
        {
            add => ((IPatternEditor)Editor).GeometryPointSelectionRequested += value;
            remove => ((IPatternEditor)Editor).GeometryPointSelectionRequested -= value;
        }

        public void SelectNotchPoint(Entity entity, Notch notch)
        {
            ((IPatternEditor)Editor).SelectNotchPoint(entity, notch);
        }

        public event EventHandler<NotchPointSelectionRequestedEventArgs> NotchPointSelectionRequested
        {
            add => ((IPatternEditor)Editor).NotchPointSelectionRequested += value;
            remove => ((IPatternEditor)Editor).NotchPointSelectionRequested -= value;
        }

        public bool IsOutsideView(Point point)
        {
            return ((IPatternEditor)Editor).IsOutsideView(point);
        }

        public void ChangeVisibilityOfEntityParts(
            IEnumerable<Entity> entities,
            EntityParts parts,
            bool isVisible)
        {
            ((IPatternEditor)Editor).ChangeVisibilityOfEntityParts(entities, parts, isVisible);
        }

        public Guid PseudoClipboardPatternId
        {
            get => ((IPatternEditor)Editor).PseudoClipboardPatternId;
        }

        public IEnumerable<Entity> PseudoClipboardEntities
        {
            get => ((IPatternEditor)Editor).PseudoClipboardEntities;
        }

        /// <summary>
        /// The renderChanges defaults differ: true when adding to the pseudo clipboard and false
        /// when clearing. These are the values the editor receives when callers of this class omit
        /// the argument.
        /// </summary>
        public void AddEntitiesToPseudoClipboard(IEnumerable<Entity> entities, bool renderChanges = true)
        {
            ((IPatternEditor)Editor).AddEntitiesToPseudoClipboard(entities, renderChanges);
        }

        public void ClearEntitiesFromPseudoClipboard(bool renderChanges = false)
        {
            ((IPatternEditor)Editor).ClearEntitiesFromPseudoClipboard(renderChanges);
        }

        /// <summary>
        /// IsIdle and IsBusy are separate reads from the editor; this class does not derive one
        /// from the other.
        /// </summary>
        public bool IsIdle
        {
            get => ((IPatternEditor)Editor).IsIdle;
        }

        public bool IsBusy
        {
            get => ((IPatternEditor)Editor).IsBusy;
        }

        public bool IsCommittingChanges
        {
            get => ((IPatternEditor)Editor).IsCommittingChanges;
        }

        public void Idle()
        {
            ((IPatternEditor)Editor).Idle();
        }

        /// <summary>
        /// Begin and End are forwarded separately with no counting here, and EndCommittingChanges
        /// returns the editor's bool unchanged.
        /// </summary>
        public void BeginCommittingChanges()
        {
            ((IPatternEditor)Editor).BeginCommittingChanges();
        }

        public bool EndCommittingChanges()
        {
            return ((IPatternEditor)Editor).EndCommittingChanges();
        }

        public event EventHandler<ChangesCompletedEventArgs> ChangesCompleted
        {
            add => ((IPatternEditor)Editor).ChangesCompleted += value;
            remove => ((IPatternEditor)Editor).ChangesCompleted -= value;
        }

        /// <summary>
        /// checkDuplicateIds and selectionState both default to true and are always passed
        /// explicitly, so these defaults apply to callers of this class.
        /// </summary>
        public void AddEntities(
            ReadOnlyCollection<Entity> entities,
            OperationReport report,
            bool checkDuplicateIds = true,
            bool selectionState = true)
        {
            ((IPatternEditor)Editor).AddEntities(entities, report, checkDuplicateIds, selectionState);
        }

        public void AddEntity(
            Entity entity,
            OperationReport report,
            bool checkDuplicateIds = true,
            bool selectionState = true)
        {
            ((IPatternEditor)Editor).AddEntity(entity, report, checkDuplicateIds, selectionState);
        }

        public void ReplaceEntities(
            IReadOnlyCollection<Entity> oldEntities,
            IReadOnlyCollection<Entity> newEntities,
            OperationReport report,
            bool checkDuplicateIds = true,
            bool selectionState = true)
        {
            ((IPatternEditor)Editor).ReplaceEntities(oldEntities, newEntities, report, checkDuplicateIds, selectionState);
        }

        /// <summary>
        /// Unlike ReplaceEntities above, the single-entity form has no checkDuplicateIds parameter.
        /// </summary>
        public void ReplaceEntity(
            Entity oldEntity,
            Entity newEntity,
            OperationReport report,
            bool selectionState = true)
        {
            ((IPatternEditor)Editor).ReplaceEntity(oldEntity, newEntity, report, selectionState);
        }

        /// <summary>
        /// Written in full because inside Quaneren.Presentation.Pattern the bare name Pattern would
        /// resolve to that namespace.
        /// </summary>
        public void ReplacePattern(
            Quaneren.Core.Pattern oldPattern,
            Quaneren.Core.Pattern newPattern,
            OperationReport report)
        {
            ((IPatternEditor)Editor).ReplacePattern(oldPattern, newPattern, report);
        }

        public void RemoveEntities(IEnumerable<Entity> entities, OperationReport report)
        {
            ((IPatternEditor)Editor).RemoveEntities(entities, report);
        }

        public void RemoveSelectedEntities(OperationReport report)
        {
            ((IPatternEditor)Editor).RemoveSelectedEntities(report);
        }

        public void ChangePerimeterType(PerimeterType perimeterType)
        {
            ((IPatternEditor)Editor).ChangePerimeterType(perimeterType);
        }

        /// <summary>
        /// Fully qualified to the WPF media Brush, because SharpDX.Direct2D1, also imported, has
        /// its own Brush type.
        /// </summary>
        public System.Windows.Media.Brush OriginLineStrokeBrush
        {
            get => ((IPatternEditor)Editor).OriginLineStrokeBrush;
        }

        public void ZoomAll()
        {
            ((IPatternEditor)Editor).ZoomAll();
        }

        public void ZoomSelected()
        {
            ((IPatternEditor)Editor).ZoomSelected();
        }

        /// <summary>
        /// The relic entities are held by the editor. This event and the add, test, clear and
        /// remove members below all go to it, and handlers attach to the editor's event.
        /// </summary>
        public event EventHandler RelicEntitiesChanged
        {
            add => ((IPatternEditor)Editor).RelicEntitiesChanged += value;
            remove => ((IPatternEditor)Editor).RelicEntitiesChanged -= value;
        }

        public void AddRelicEntities(IEnumerable<Entity> entities)
        {
            ((IPatternEditor)Editor).AddRelicEntities(entities);
        }

        /// <summary>
        /// Returns the editor's answer; nothing is cached here.
        /// </summary>
        public bool HasRelicEntities()
        {
            return ((IPatternEditor)Editor).HasRelicEntities();
        }

        public void ClearRelicEntities()
        {
            ((IPatternEditor)Editor).ClearRelicEntities();
        }

        public void RemoveRelicEntities(IEnumerable<Entity> entities)
        {
            ((IPatternEditor)Editor).RemoveRelicEntities(entities);
        }
    }
}
