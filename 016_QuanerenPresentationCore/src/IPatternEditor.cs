/*
 * Defines the pattern editor surface that editing tools and sources call into. It combines the
 * resource lifetime, geometry cache and panel content host roles. It gives access to rendering: a
 * Direct2D-based canvas, a WPF overlay canvas and brushes. It also holds an input event manager,
 * an undo/redo manager, and editor state and modifier flags with change events. Entity selection,
 * addition, replacement and removal mostly take an OperationReport, and several queries are
 * generic over Entity subtypes. The pseudo clipboard and the relic entities each have their own
 * add, clear and query members.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Overlays;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.UndoRedo;
using GalaSoft.MvvmLight.CommandWpf;
using SharpDX.Direct2D1;
using Layer = Quaneren.Core.Layer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Quaneren.Presentation.Core
{
    public interface IPatternEditor : IResourceLifetimeManager, IGeometryCacheSource, IPanelContentHost
    {
        /// <summary>
        /// IProjectEditor declares a property with the same name and type.
        /// </summary>
        InputEventManager InputEventManager { get; }

        /// <summary>
        /// Loaded uses the WPF RoutedEventHandler signature, the same as FrameworkElement.Loaded,
        /// so an implementing control's own Loaded event matches it.
        /// </summary>
        event RoutedEventHandler Loaded;
        FrameworkElement View { get; }

        /// <summary>
        /// There are two different canvas types: Rendering.Canvas is the editor's rendering type,
        /// and Overlay is a WPF System.Windows.Controls.Canvas. The qualified names keep the two
        /// apart.
        /// </summary>
        Rendering.Canvas Canvas { get; }
        CanvasStatistics CanvasStatistics { get; }
        System.Windows.Controls.Canvas Overlay { get; }

        PatternBrushes Brushes { get; }

        IPatternEditingSource EditingSource { get; }
        EntityGroupResult EntityGroupResult { get; }

        Manager UndoRedoManager { get; }

        /// <summary>
        /// CurrentState is settable and pairs with CurrentStateChanged, which carries
        /// StateEventArgs.
        /// </summary>
        State CurrentState { get; set; }
        event EventHandler<StateEventArgs> CurrentStateChanged;

        /// <summary>
        /// Changes to the modifier flags are announced through a plain EventHandler with no event
        /// data.
        /// </summary>
        ModifierFlags CurrentModifierFlags { get; set; }
        event EventHandler CurrentModifierFlagsChanged;

        object InteractiveObjectClicked { get; set; }

        ReadOnlyCollection<string> FontFamilyNames { get; }

        string DefaultFontFamily { get; }
        float DefaultFontSize { get; }
        float DefaultFontPadding { get; }

        ISelectionMarquee SelectionMarquee { get; }
        DetectionAreaMarquee DetectionAreaMarquee { get; }

        /// <summary>
        /// The point and marker sizes are single-precision floats, matching the float-based SharpDX
        /// Direct2D types imported here.
        /// </summary>
        float GeometryPointSize { get; }
        float InteractivePointInflation { get; }
        float InteractivePointViewSpaceDisplacementSize { get; }
        float GeometryPointSelectionSize { get; }
        float BrokenPerimeterMarkerSize { get; }

        /// <summary>
        /// This is the SharpDX Direct2D GeometryGroup; the full name is needed because
        /// System.Windows.Media, also imported, defines a GeometryGroup too.
        /// </summary>
        SharpDX.Direct2D1.GeometryGroup SnapPointGeometryCache { get; }
        float SnapPointSize { get; }

        bool IsSnappingToGrid { get; set; }

        float GuidePointSize { get; }

        float DirectionArrowSize { get; }

        bool IsCursorInformationVisible { get; set; }
        string CursorInformationText { get; set; }
        double CursorInformationOffsetX { get; set; }
        double CursorInformationOffsetY { get; set; }

        // Used to override off-path cursor when alt is pressed
        Cursor MarqueeCursorOverride { get; set; }

        ToolReference LastPlottingToolReference { get; set; }

        /// <summary>
        /// The selection limit and both filters have the same types as the IEditingTool members: a
        /// per-entity predicate, and a marquee filter that maps the entities in the rectangle to
        /// the ones kept.
        /// </summary>
        int MaximumSelectionCount { get; set; }

        Func<Entity, bool> SelectionFilterFunction { get; set; }
        Func<IEnumerable<Entity>, IEnumerable<Entity>> SelectionFilterFunctionForMarquee { get; set; }

        bool ClearDetectionStateOnLostFocus { get; set; }

        /// <summary>
        /// cancellationToken is nullable and defaults to null, so callers may leave it out.
        /// </summary>
        EntityVisualDataSource GetVisualDataSource(CancellationToken? cancellationToken = null);

        void RebuildVisuals(bool zoomAll = false);
        /// <summary>
        /// Looks up an entity by Guid, with the type argument limited to Entity subtypes.
        /// </summary>
        T GetEntity<T>(Guid id) where T : Entity;

        Cursor GetCursor(string name);
        void SetCursor(object cursor);

        IEnumerable<T> GetSelectedEntities<T>() where T : Entity;
        IEnumerable<T> GetUnselectedEntities<T>() where T : Entity;

        void CaptureMouse(object cursor);
        void ReleaseMouseCapture(object cursor);

        /// <summary>
        /// Run and GetFeature take a class type argument, and Run also receives ProfileData;
        /// IProjectEditor declares the same pair.
        /// </summary>
        void Run<T>(ProfileData data) where T : class;

        T GetFeature<T>() where T : class;
        /// <summary>
        /// defaultInstanceOnFailure is true unless the caller passes false.
        /// </summary>
        T GetSettings<T>(bool defaultInstanceOnFailure = true) where T : class;

        Tool GetPlottingTool(Layer layer);

        void SetCursorTip(object data);

        void ChangeOrigin(Quaneren.Core.Geometry.Point2d displacement);

        void UpdateSpatialGridVisual();

        /// <summary>
        /// Gets or sets the current panel content.
        /// </summary>
        ObservableObject PanelContent { get; set; }

        /// <summary>
        /// Occurs when <see cref="PanelContent"/> changed.
        /// </summary>
        event EventHandler<PanelContentEventArgs> PanelContentChanged;

        /// <summary>
        /// Gives focus to the panel content.
        /// </summary>
        void FocusPanelContent();

        /// <summary>
        /// Refreshes the panel content visualization.
        /// </summary>
        void RefreshPanelContent();

        /// <summary>
        /// Gets or sets a value indicating whether refreshing the panel content is allowed.
        /// </summary>
        bool IsRefreshingPanelContentAllowed { get; set; }

        bool IsContextMenuOpen { get; }
        bool IsCancelingContextMenuOpeningOnce { get; set; }

        /// <summary>
        /// Calling this with no argument passes a null menu.
        /// </summary>
        void SetContextMenu(ContextMenu contextMenu = null);

        /// <summary>
        /// Both commands are MvvmLight RelayCommand instances from the CommandWpf namespace.
        /// </summary>
        RelayCommand ContextMenuOpenedCommand { get; }
        RelayCommand ContextMenuClosedCommand { get; }

        bool IsClosestEntitySelectable { get; }

        IEnumerable<Entity> GetEntitiesInMarqueeRect(Rect rect, IEnumerable<Entity> entities);

        /// <summary>
        /// One overload selects given entities; the other selects by a Rect and has
        /// isTogglingSelection, false by default.
        /// </summary>
        void SelectEntities(IEnumerable<Entity> entities, OperationReport report);
        void SelectEntities(Rect rect, OperationReport report, bool isTogglingSelection = false);

        /// <summary>
        /// The virtual selection calls take no OperationReport, unlike their non-virtual
        /// counterparts.
        /// </summary>
        void SelectEntitiesVirtually(Rect rect);

        void ToggleEntitySelectionState(IEnumerable<Entity> entities, OperationReport report);

        void ToggleEntitySelectionStateVirtually(IList<Entity> entities);

        void ReplaceEntitySelectionState(IEnumerable<Entity> entities, OperationReport report);

        void SelectAllEntities();
        void DeselectAllEntities();
        /// <summary>
        /// The Action&lt;Entity&gt; parameter is optional and defaults to null.
        /// </summary>
        void DeselectAllEntitiesExcept(Entity entity, Action<Entity> predicate = null);
        void InvertEntitySelection();

        event EventHandler SelectedEntitiesChanged;

        /// <summary>
        /// Each point selection call is paired with a request event that carries its own event args
        /// type, for geometry points and notch points.
        /// </summary>
        void SelectGeometryPoint(Entity entity, int index);
        event EventHandler<GeometryPointSelectionRequestedEventArgs> GeometryPointSelectionRequested;

        void SelectNotchPoint(Entity entity, Notch notch);
        event EventHandler<NotchPointSelectionRequestedEventArgs> NotchPointSelectionRequested;

        bool IsOutsideView(Point point);

        void ChangeVisibilityOfEntityParts(IEnumerable<Entity> entities, EntityParts parts, bool isVisible);

        /// <summary>
        /// Gets the Pattern Id of the "pseudo" clipboard pattern, the net change applied as the user
        /// adds and removes entities to the pseudo clipboard.
        /// </summary>
        Guid PseudoClipboardPatternId { get; }
        /// <summary>
        /// Gets all the "pseudo" clipboard pattern contents render visually as outlines but otherwise not
        /// applied to the editor pattern.
        /// </summary>
        IEnumerable<Entity> PseudoClipboardEntities { get; }

        /// <summary>
        /// The rendering defaults differ: adding renders unless renderChanges is false, and
        /// clearing renders only when it is true.
        /// </summary>
        void AddEntitiesToPseudoClipboard(IEnumerable<Entity> entities, bool renderChanges = true);
        void ClearEntitiesFromPseudoClipboard(bool renderChanges = false);

        bool IsIdle { get; }
        bool IsBusy { get; }
        bool IsCommittingChanges { get; }

        void Idle();

        /// <summary>
        /// BeginCommittingChanges returns nothing, while EndCommittingChanges returns a bool.
        /// </summary>
        void BeginCommittingChanges();
        bool EndCommittingChanges();

        event EventHandler<ChangesCompletedEventArgs> ChangesCompleted;

        /// <summary>
        /// The bulk add and replace methods default both checkDuplicateIds and selectionState to
        /// true; ReplaceEntity exposes only selectionState.
        /// </summary>
        void AddEntities(ReadOnlyCollection<Entity> entities, OperationReport report, bool checkDuplicateIds = true, bool selectionState = true);
        void AddEntity(Entity entity, OperationReport report, bool checkDuplicateIds = true, bool selectionState = true);
        void ReplaceEntities(IReadOnlyCollection<Entity> oldEntities, IReadOnlyCollection<Entity> newEntities, OperationReport report, bool checkDuplicateIds = true, bool selectionState = true);
        void ReplaceEntity(Entity oldEntity, Entity newEntity, OperationReport report, bool selectionState = true);
        /// <summary>
        /// Both removal calls require an OperationReport.
        /// </summary>
        void RemoveEntities(IEnumerable<Entity> entities, OperationReport report);
        void RemoveSelectedEntities(OperationReport report);
        void ChangePerimeterType(PerimeterType perimeterType);

        System.Windows.Media.Brush OriginLineStrokeBrush { get; }

        void ZoomAll();
        void ZoomSelected();

        /// <summary>
        /// Takes Pattern instances, whereas IPatternEditingSource.ReplacePattern takes the old
        /// pattern's Guid.
        /// </summary>
        void ReplacePattern(Pattern oldPattern, Pattern newPattern, OperationReport report);

        /// <summary>
        /// RelicEntitiesChanged carries no event data; HasRelicEntities returns a bool.
        /// </summary>
        event System.EventHandler RelicEntitiesChanged;

        void AddRelicEntities(IEnumerable<Entity> entities);
        bool HasRelicEntities();
        void ClearRelicEntities();
        void RemoveRelicEntities(IEnumerable<Entity> entities);
    }
}
