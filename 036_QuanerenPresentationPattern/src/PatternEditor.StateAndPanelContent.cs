/*
 * Runtime state and side-panel plumbing for the pattern editor. The CurrentState setter is the
 * central transition point: it raises CurrentStateChanged, cleans up the old state, then brings
 * mouse capture, cursor and continuous rendering in line with the interfaces the new state
 * implements. Panel content and docking members mostly raise events that a host handles;
 * SavePanelContentDockingState reads back what the host wrote into the event args, and
 * RestorePanelContentDockingState replays it. Entity lookups resolve the persistent-id selection
 * map against the editable pattern. Cursor tips are built from point data, and origin changes go
 * through the undo/redo manager, where the private ChangeOrigin applies both directions.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Exceptions;
using Quaneren.Core.Geometry;
using Quaneren.Core.Graphs;
using Quaneren.Core.Imaging;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting;
using Quaneren.Core.Slicer;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Parameters;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Presentation.Core.Overlays;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Data;
using Quaneren.Presentation.Pattern.Elements;
using Quaneren.Presentation.Pattern.Properties;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Tools;
using Quaneren.Presentation.Pattern.Tools.Coordinates;
using Quaneren.Presentation.Pattern.Tools.Creating;
using Quaneren.Presentation.Pattern.Tools.Selectors;
using Quaneren.Presentation.Pattern.Visuals;
using GalaSoft.MvvmLight.Threading;
using Point = System.Windows.Point;
using Vector2 = SharpDX.Vector2;
using SharpDX.Direct2D1;
using MouseButton = System.Windows.Input.MouseButton;

namespace Quaneren.Presentation.Pattern
{
    public partial class PatternEditor : Control, IEditor, IPatternEditor, IResourceLifetimeManager, IGeometryCacheSource, IPanelContentHost
    {
        #region Properties - Runtime/Design State

        /// <summary>
        /// Assignment rules: null throws; None over None is a silent no-op; any other value whose
        /// runtime type matches the current state throws. Re-entering a state therefore needs a
        /// different state type in between. The getter and GetType call assume _currentState is
        /// never null.
        /// </summary>
        public State CurrentState
        {
            get { return _currentState; }
            set
            {
                if (value == null) throw new NullReferenceException("Current state can not be null, use States.None instead.");

                if (_currentState is Quaneren.Presentation.Core.Editors.States.None && value is Quaneren.Presentation.Core.Editors.States.None) return;
                if (_currentState.GetType() == value.GetType()) throw new InvalidOperationException("The state is already set to " + value.GetType().FullName + ", why is it being set again? If capturing mouse, make sure it happens after setting the current state.");

                var oldState = _currentState;

                _currentState = value;

                var args = new StateEventArgs(oldState, value);

                // The event fires before the old state's Cleanup, so handlers still get an intact
                // old state through args.
                CurrentStateChanged?.Invoke(this, args);
                oldState?.Cleanup();

                // Creation mode is captured here so continuous rendering is not switched off while
                // a creation tool is mid-creation.
                var creationTool = EditingSource.EditingTool as CreationTool;
                var creationMode = creationTool != null && creationTool.IsCreating;

                // A state can opt out through IgnoreMouseCaptureInterface, in which case capture
                // and cursor are left exactly as they were.
                if (!_currentState.IgnoreMouseCaptureInterface)
                {
                    if (_currentState is IMouseCapturedState capturedState)
                    {
                        CaptureMouse(capturedState.RecaptureCursor);
                    }
                    else
                    {
                        // Cursor fallback chain: the release cursor on args (the same object
                        // handlers received), then the creation tool's default cursor, then an
                        // empty string. SetCursor turns the empty string into a null View cursor.
                        ReleaseMouseCapture(args.ReleaseMouseCaptureCursor ?? (object)creationTool?.DefaultCursor ?? string.Empty);
                    }
                }

                // If the previous state was a continuous render state, disable it.
                if (!(_currentState is IContinuousRenderState) && oldState is IContinuousRenderState && !creationMode && !args.IsRemainingInContinuousRendering)
                {
                    // Rendering stays continuous if the editor is in creation mode or if
                    // args.IsRemainingInContinuousRendering is set.
                    Canvas.EnableContinuousRendering(false);
                }

                // If the new state is a continuous render state, enable it.
                if (_currentState is IContinuousRenderState && !(oldState is IContinuousRenderState))
                {
                    // Enabling happens only on entry from a non-continuous state, so moving
                    // between two continuous states does not enable it again.
                    Canvas.EnableContinuousRendering(true);
                }

                if (_currentState is OperationCanceled)
                {
                    // A cancelled operation refreshes the selection center point after the capture
                    // and rendering changes above.
                    SelectionCenterPoint.Update();
                }
            }
        }

        public event EventHandler<StateEventArgs> CurrentStateChanged;

        public ModifierFlags CurrentModifierFlags
        {
            get { return _currentModifierFlags; }
            set
            {
                // The change event is raised on every assignment, even when the flags are
                // unchanged.
                _currentModifierFlags = value;
                CurrentModifierFlagsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler CurrentModifierFlagsChanged;

        public object InteractiveObjectClicked
        {
            get { return _interactiveObjectClicked; }
            set
            {
                // Reassignment is skipped when References reports that the value matches the
                // current object.
                if (_interactiveObjectClicked.References(value)) return;

                _interactiveObjectClicked = value;
            }
        }

        #endregion

        #region Properties - Font

        public ReadOnlyCollection<string> FontFamilyNames { get; }

        public string DefaultFontFamily => "Segoe UI";

        public float DefaultFontSize => 12f;

        /// <summary>
        /// The padding scales with DPI. For example, at 1.5 pixels per dip it is 18.
        /// </summary>
        public float DefaultFontPadding => 12f * (float)DpiScale.PixelsPerDip;

        #endregion

        #region Properties - Geometry Point Handling

        public float GeometryPointSize { get; private set; }

        public float GeometryPointSelectionSize { get; private set; }

        /// <summary>
        /// The contextual size for geometry through point and arc handles.
        /// </summary>
        public float InteractivePointInflation => 6 * (float)DpiScale.PixelsPerDip;

        /// <summary>
        /// The contextual distance (X from equipment perimeter, Y from geometry points) to represent the displaced shape.
        /// </summary>
        public float InteractivePointViewSpaceDisplacementSize => 10 * (float)DpiScale.PixelsPerDip;

        /// <summary>
        /// The contextual size for broken perimeter markers.
        /// </summary>
        public float BrokenPerimeterMarkerSize => 23 * (float)DpiScale.PixelsPerDip;

        #endregion

        #region Properties - Guide Handling

        public GuideVisualCollection Guides { get; }

        #endregion

        /// <summary>
        /// Focusing the tool needs both a current editing tool and an idle editor.
        /// </summary>
        public bool CanFocusEditingTool => EditingSource?.EditingTool != null && IsIdle;

        public bool ClearDetectionStateOnLostFocus { get; set; }


        /// <summary>
        /// Builds a plus-shaped marker from a horizontal and a vertical segment crossing at the
        /// origin, each running from -SnapPointSize to +SnapPointSize. At 1.25 pixels per dip that
        /// is -8.75 to 8.75. The previous group is disposed before replacement, and the size is
        /// read at build time, so the cache reflects the DPI at that moment.
        /// </summary>
        private void BuildSnapPointGeometry()
        {
            var line1 = new Vector2(-SnapPointSize, 0);
            var line2 = new Vector2(SnapPointSize, 0);
            var geo1 = LineBuilder.Make(line1, line2, 0f);

            var line3 = new Vector2(0, -SnapPointSize);
            var line4 = new Vector2(0, SnapPointSize);
            var geo2 = LineBuilder.Make(line3, line4, 0f);

            // ReSharper disable once DoNotCallOverridableMethodsInConstructor
            SnapPointGeometryCache?.Dispose();
            SnapPointGeometryCache = new GeometryGroup(ResourceManager.Direct2DFactory, FillMode.Winding, new[] { geo1, geo2 });
        }

        public GeometryGroup SnapPointGeometryCache { get; private set; }

        /// <summary>
        /// Half the marker's arm length in DIPs scaled to pixels. For example, 7 × 1.5 = 10.5.
        /// </summary>
        public float SnapPointSize => 7f * (float)DpiScale.PixelsPerDip;

        public float GuidePointSize => 13 * (float)DpiScale.PixelsPerDip;

        public float DirectionArrowSize => 9 * (float)DpiScale.PixelsPerDip;

        public ISelectionMarquee SelectionMarquee { get; }

        public CursorInformationView CursorInformationView { get; private set; }

        private void OnIsCursorInformationVisiblePropertyChanged(bool value)
        {
            // Collapsed rather than Hidden, so the view takes no layout space when off.
            CursorInformationView.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Dependency property callback that forwards the new bool to the instance handler. It does
        /// nothing for non-editor objects.
        /// </summary>
        static void OnIsCursorInformationVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PatternEditor)?.OnIsCursorInformationVisiblePropertyChanged((bool)e.NewValue);
        }

        public bool IsCursorInformationVisible
        {
            get { return (bool)GetValue(IsCursorInformationVisibleProperty); }
            set { SetValue(IsCursorInformationVisibleProperty, value); }
        }

        public string CursorInformationText
        {
            get { return (string)GetValue(CursorInformationTextProperty); }
            set { SetValue(CursorInformationTextProperty, value); }
        }

        public double CursorInformationOffsetX
        {
            get { return (double)GetValue(CursorInformationOffsetXProperty); }
            set { SetValue(CursorInformationOffsetXProperty, value); }
        }

        public double CursorInformationOffsetY
        {
            get { return (double)GetValue(CursorInformationOffsetYProperty); }
            set { SetValue(CursorInformationOffsetYProperty, value); }
        }

        public Cursor MarqueeCursorOverride { get; set; }

        public ToolReference LastPlottingToolReference { get; set; }

        private void IsShowingOriginPropertyChanged(bool value)
        {
            // Changes that arrive before the Origin marker exists are ignored here.
            if (Origin == null) return;

            // The marker location is refreshed before it is shown, so it does not appear at a
            // stale position.
            UpdateOriginMarkerLocation();
            Origin.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        static void IsShowingOriginPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PatternEditor)?.IsShowingOriginPropertyChanged((bool)e.NewValue);
        }

        /// <summary>
        /// This controls <see cref="Origin" /> visibility.
        /// </summary>
        public bool IsShowingOrigin
        {
            get { return (bool)GetValue(IsShowingOriginProperty); }
            set { SetValue(IsShowingOriginProperty, value); }
        }

        public System.Windows.Media.Brush OriginLineStrokeBrush
        {
            get { return (System.Windows.Media.Brush)GetValue(OriginLineStrokeBrushProperty); }
            set { SetValue(OriginLineStrokeBrushProperty, value); }
        }

        public bool IsSnappingToGrid
        {
            get { return (bool)GetValue(IsSnappingToGridProperty); }
            set { SetValue(IsSnappingToGridProperty, value); }
        }

        #region Properties - Panel Content

        /// <summary>
        /// Contains the element-related properties or tool settings.
        /// </summary>
        public ObservableObject PanelContent
        {
            get { return _panelContent; }
            // PanelContentChanged is raised on every assignment, including null and the same
            // object.
            set
            {
                // Keep the tools' viewmodels alive (PanelContent is not the active tool). Other types can be reused but are recreated so should be cleaned up.
                if (!(_panelContent is EditingTool) && !(_panelContent is IElementExplorer)) _panelContent?.Cleanup();

                _panelContent = value;
                PanelContentChanged?.Invoke(this, new PanelContentEventArgs(value));
            }
        }

        public event EventHandler<PanelContentEventArgs> PanelContentChanged;

        #endregion

        #region Properties - Panel Content Docking

        public event EventHandler<PanelContentTypeEventArgs> PanelContentActivationRequested;

        /// <summary>
        /// Only raises the event. With no subscriber, nothing is activated.
        /// </summary>
        public void ActivatePanelContent(object type)
        {
            PanelContentActivationRequested?.Invoke(
                this,
                new PanelContentTypeEventArgs(type));
        }

        public event EventHandler<PanelContentDockingStateEventArgs> PanelContentDockingStateRequested;

        /// <summary>
        /// A host subscriber fills State and Side on the args. Whatever the args hold after the
        /// invoke is stored, so without subscribers the args' own initial values are saved.
        /// </summary>
        public void SavePanelContentDockingState()
        {
            var eventArgs = new PanelContentDockingStateEventArgs();

            PanelContentDockingStateRequested?.Invoke(this, eventArgs);

            _panelContentDockingState = eventArgs.State;
            _panelContentDockingSide = eventArgs.Side;
        }

        public void RestorePanelContentDockingState()
        {
            // None (not docked) needs no action. Any value outside the enum throws, so a new state must be
            // added here.
            switch (_panelContentDockingState)
            {
                case PanelContentDockingState.Docked:
                    // Uses the side captured by the last SavePanelContentDockingState call.
                    DockPanelContent(_panelContentDockingSide);
                    break;

                case PanelContentDockingState.Hiding:
                    HidePanelContent(_panelContentDockingSide);
                    break;

                case PanelContentDockingState.None:
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public event EventHandler<EventArgs<Dock>> PanelContentDockRequested;

        public void DockPanelContent()
        {
            // The parameterless overload reuses the saved docking side.
            PanelContentDockRequested?.Invoke(this, new EventArgs<Dock>(_panelContentDockingSide));
        }

        public void DockPanelContent(Dock side)
        {
            PanelContentDockRequested?.Invoke(this, new EventArgs<Dock>(side));
        }

        public event EventHandler<EventArgs<Dock>> PanelContentHideRequested;

        public void HidePanelContent()
        {
            // Like DockPanelContent, the parameterless form uses the saved side.
            PanelContentHideRequested?.Invoke(this, new EventArgs<Dock>(_panelContentDockingSide));
        }

        public void HidePanelContent(Dock side)
        {
            PanelContentHideRequested?.Invoke(this, new EventArgs<Dock>(side));
        }

        /// <summary>
        /// Focuses the content contained in the panel, typically the first input control.
        /// </summary>
        public void FocusPanelContent()
        {
            // The two property panel types get focus directly. Any other content, including null,
            // the element explorer or tool settings, falls back to focusing the editing tool when
            // CanFocusEditingTool allows it.
            switch (PanelContent)
            {
                case ElementProperties item:
                    item.Focus();
                    break;

                case ConsolidatedElementProperties item:
                    item.Focus();
                    break;

                default:
                    if (CanFocusEditingTool) EditingSource.EditingTool.Focus();
                    break;
            }
        }

        /// <summary>
        /// Changes the <see cref="PanelContent"/> to the <see cref="IElementExplorer"/> or selected element properties.
        /// </summary>
        public void RefreshPanelContent()
        {
            // This feature is only called from the selector tool, and only when the user expects it.
            if (!IsRefreshingPanelContentAllowed || EditingSource.EditingToolType != typeof(SelectorTool)) return;

            // The selected list is materialised once, so the count and First use the same
            // snapshot.
            var selectedEntities = GetSelectedEntities<Entity>().ToList();

            // The panel follows the selection count. None shows the explorer, or empties the panel
            // when the explorer is disabled in the selector settings. One shows that element's
            // properties, and two or more show consolidated properties.
            switch (selectedEntities.Count)
            {
                case 0:
                    var toolSettings = this.GetSettings<SelectorToolSettings>();

                    if (!toolSettings.EnableElementExplorer)
                    {
                        PanelContent = null;
                        break;
                    }

                    // Skipping the assignment when the explorer is already shown avoids raising
                    // PanelContentChanged again for the same object.
                    if (!PanelContent.References(EditingSource.ElementExplorer))
                    {
                        // Assign this in the interface, so type filter checkboxes sync.
                        PanelContent = (ObservableObject)EditingSource.ElementExplorer;
                    }

                    break;

                case 1:
                    ShowElementContent.ShowElementProperties(this, selectedEntities.First());
                    break;

                default:
                    ShowElementContent.ShowConsolidatedProperties(this, selectedEntities);
                    break;
            }
        }

        /// <summary>
        /// Determines if the user is still hovering over PatternView with a selection -> deselection mouse drag in action.
        /// Allows smart panel, so the explorer is available to the user after that drag happens.
        /// </summary>
        public bool IsRefreshingPanelContentOnSelectionChange => IsRefreshingPanelContentAllowed && InteractiveObjectClicked == null && EditingSource.EditingTool is SelectorTool;

        #endregion

        #region Methods - Handling Entities

        /// <summary>
        /// Linear scan of the pattern's entities. Returns null when there is no editable pattern,
        /// no matching id, or the match is not of type T.
        /// </summary>
        public T GetEntity<T>(Guid id) where T : Entity
        {
            var pattern = EditingSource.EditablePattern;
            return pattern?.Entities.OfType<T>().FirstOrDefault(e => e.PersistentId == id);
        }

        /// <summary>
        /// Ids whose entity is missing or not a T are dropped. Each id does its own scan through
        /// GetEntity, so the cost grows with selected count times entity count. The result is a
        /// fresh list.
        /// </summary>
        public IEnumerable<T> GetSelectedEntities<T>() where T : Entity
        {
            return EntitySelectionStates
                .Where(p => p.Value).Select(p => GetEntity<T>(p.Key))
                .Where(e => e != null)
                .ToList();
        }

        public IEnumerable<T> GetUnselectedEntities<T>() where T : Entity
        {
            return EntitySelectionStates
                .Where(p => !p.Value).Select(p => GetEntity<T>(p.Key))
                .Where(e => e != null)
                .ToList();
        }

        /// <summary>
        /// Only entities that already have a recorded selection state are included. A repeated
        /// PersistentId in the input makes Dictionary.Add throw ArgumentException.
        /// </summary>
        private Dictionary<Guid, bool> GetEntitySelectionStates(IReadOnlyCollection<Entity> entities)
        {
            var lookup = new Dictionary<Guid, bool>();

            foreach (var entity in entities)
            {
                if (EntitySelectionStates.TryGetValue(entity.PersistentId, out var isSelected))
                {
                    lookup.Add(entity.PersistentId, isSelected);
                }
            }

            return lookup;
        }

        /// <summary>
        /// An empty id short-circuits to null. Otherwise the visuals are scanned by key id, and a
        /// miss yields a default pair whose Value is null.
        /// </summary>
        public EntityVisual GetEntityVisual(Guid entityId)
        {
            if (entityId == Guid.Empty) return null;

            return EntityVisuals.FirstOrDefault(p => p.Key.PersistentId == entityId).Value;
        }

        public EntityVisual GetEntityVisual(Entity entity)
        {
            if (entity == null) return null;

            return GetEntityVisual(entity.PersistentId);
        }

        #endregion

        #region Methods - Cursor Handling

        public Cursor GetCursor(string name)
        {
            // The looked-up resource is cast to Cursor, so a resource of another type throws
            // InvalidCastException.
            return (Cursor)BindCursorExtension.Get(name, null);
        }

        public void SetCursor(object cursor)
        {
            if (View == null) return;

            // A Cursor is applied directly. A blank or whitespace string clears View.Cursor to
            // null, and any other string is looked up by name. Null and other types leave the
            // cursor unchanged.
            switch (cursor)
            {
                case Cursor item:
                    View.Cursor = item;
                    break;

                case string item:
                    View.Cursor = string.IsNullOrWhiteSpace(item) ? null : GetCursor(item);
                    break;
            }
        }

        public void CaptureMouse(object cursor)
        {
            if (View == null) return;

            // Capture is requested only when not already held, but the cursor is updated either
            // way.
            if (!View.IsMouseCaptured) View.CaptureMouse();

            SetCursor(cursor);
        }

        public void ReleaseMouseCapture(object cursor)
        {
            if (View == null) return;

            // Mirror of CaptureMouse: releases only when held, then applies the given cursor.
            if (View.IsMouseCaptured) View.ReleaseMouseCapture();

            SetCursor(cursor);
        }

        #endregion

        #region Methods - Action Handling

        /// <summary>
        /// Global actions take precedence. Otherwise the current tool is cast to EditingTool and
        /// its local action for T runs if one is registered; an unregistered T does nothing.
        /// </summary>
        public void Run<T>(ProfileData data = null) where T : class
        {
            var type = typeof(T);

            // Check global actions first, then each tool's local actions.
            if (GlobalActions.TryGetValue(type, out var globalAction))
            {
                globalAction.Execute(data);
            }
            else
            {
                var item = (EditingTool)EditingSource.EditingTool;
                if (item.LocalActions.ContainsKey(type)) item.LocalActions[type].Execute(data);
            }
        }

        public T GetFeature<T>() where T : class
        {
            var type = typeof(T);
            // Returns null both when no feature is registered for T and when the registered object
            // is not a T.
            return Features.TryGetValue(type, out var feature) ? feature as T : null;
        }

        #endregion

        public Quaneren.Core.Plotting.Tool GetPlottingTool(Quaneren.Core.Layer layer)
        {
            // Returns null for a missing editing source, a null layer, or a layer with no tool
            // mapping.
            if (EditingSource == null || layer == null) return null;

            return EditingSource.ToolMap.TryGetValue(layer, out var tool) ? tool : null;
        }

        /// <summary>
        /// Converts native coordinates to display units and formats them in the current culture.
        /// For example, with en-US, x 12.5, y 30, format "G" and tag Grid, the result is "12.5, 30
        /// (Grid)". The separator is the culture's number group separator, not a list separator.
        /// </summary>
        private string GetCursorTipText<T>(T point, string format, string tag) where T : IInteractivePoint
        {
            var converter = EditingSource.SettingsSource.LengthConverter;

            string x = converter.FromNative(point.Position.X).ToString(format, CultureInfo.CurrentCulture);
            string y = converter.FromNative(point.Position.Y).ToString(format, CultureInfo.CurrentCulture);

            // The separator (typically a comma) is for aesthetics. It works better with labels, such as (Grid).
            string thousandSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;

            return $"{x}{thousandSeparator} {y} ({tag})";
        }

        public void SetCursorTip(object data)
        {
            switch (data)
            {
                case GeometryPoint item:
                    // A non-blank PointLabel always wins. Otherwise the tag is the Property
                    // description for plain points and the point type description for the rest.
                    CursorInformationText = string.IsNullOrWhiteSpace(item.PointLabel)
                        ? GetCursorTipText(item, LengthUnitsConverter.GetFormat(), EnumDescriptionConverter.GetEnumDescription(item.PointType == GeometryPointType.Point ? item.Property : (Enum)item.PointType))
                        : item.PointLabel;
                    break;

                case NotchPoint item:
                    CursorInformationText = string.IsNullOrWhiteSpace(item.PointLabel)
                        ? GetCursorTipText(item, LengthUnitsConverter.GetFormat(), Quaneren.Presentation.Pattern.Properties.Resources.Notch)
                        : item.PointLabel;
                    break;

                case GuidePoint item:
                    CursorInformationText = string.IsNullOrWhiteSpace(item.PointLabel)
                        ? GetCursorTipText(item, LengthUnitsConverter.GetFormat(), Quaneren.Presentation.Pattern.Properties.Resources.Guide)
                        : item.PointLabel;
                    break;

                case GuideVisual item:
                    CursorInformationText = string.IsNullOrWhiteSpace(item.PointLabel)
                        ? GetCursorTipText(item, LengthUnitsConverter.GetFormat(), Quaneren.Presentation.Pattern.Properties.Resources.Guide)
                        : item.PointLabel;
                    break;

                case GridPoint item:
                    CursorInformationText = string.IsNullOrWhiteSpace(item.PointLabel)
                        ? GetCursorTipText(item, "G", Quaneren.Presentation.Pattern.Properties.Resources.Grid)
                        : item.PointLabel;
                    break;

                case SnapPoint item:
                    CursorInformationText = string.IsNullOrWhiteSpace(item.PointLabel)
                        ? GetCursorTipText(item, LengthUnitsConverter.GetFormat(), EnumDescriptionConverter.GetEnumDescription(item.Property))
                        : item.PointLabel;
                    break;

                // Unrecognised data, including null, clears the text and hides the tip, returning
                // before the visibility step below.
                default:
                    CursorInformationText = string.Empty;
                    IsCursorInformationVisible = false;
                    return;
            }

            // Any recognised point type shows the tip after its text is set.
            if (!IsCursorInformationVisible)
            {
                IsCursorInformationVisible = true;
            }
        }

        #region Methods - Change Origin Action

        /// <summary>
        /// The undo/redo manager applies both directions through this method. It swaps entity
        /// lists, regroups entities and resets the selection assistant. When visuals are being
        /// built, it also rebuilds them, moves a valid background photo by minus data.Displacement,
        /// and pans the canvas by the displacement converted to view space and scaled by DPI.
        /// </summary>
        private void ChangeOrigin(ChangeOriginUndoData data)
        {
            EditingSource.EditablePattern.Entities.RemoveRange(data.OldEntities);
            EditingSource.EditablePattern.Entities.AddRange(data.NewEntities);

            EntityGroupResult = EditingSource.EditablePattern.GetGroupedEntities();

            SelectionAssistant.Reset();

            if (IsBuildingVisuals)
            {
                RebuildVisuals(false);

                if (EditingSource.EditablePattern.HasValidBackgroundPhoto)
                {
                    // For an origin move of d = (10, 5), redo data carries +d, so the photo moves
                    // by (-10, -5) like the translated entity clones, and undo data carries -d,
                    // which moves it back by (+10, +5).
                    var location = EditingSource.EditablePattern.BackgroundPhoto.Location - data.Displacement;
                    var backgroundPhoto = EditingSource.EditablePattern.BackgroundPhoto.With(location: location);
                    EditingSource.EditablePattern = EditingSource.EditablePattern.With(backgroundPhoto: backgroundPhoto);
                    BackgroundPhotoEditor.BuildBackgroundPhotoVisual();
                }

                var displacement = Canvas.Viewer.GetViewVector(data.Displacement.ToVector2());
                var dpiScaledDisplacement = new Vector2(displacement.X * (float)DpiScale.DpiScaleX, displacement.Y * (float)DpiScale.DpiScaleY);
                Canvas.PanImmediate(dpiScaledDisplacement);
            }
        }

        public void ChangeOrigin(Point2d displacement)
        {
            // Displacements within 0.011 of zero, or an empty visual set, are ignored, so no undo
            // entry is recorded.
            if (displacement.IsWithinCircle(Point2d.Zero, 0.011) || EntityVisuals.Count == 0) return;

            var oldEntities = EntityVisuals.Keys.ToList().AsReadOnly();
            // Clones are translated by the negated displacement: moving the origin by d shifts all
            // geometry by -d.
            var newEntities = EntityVisuals.GetTranslatedClones(-displacement).ToList().AsReadOnly();

            // Undo data holds the two entity lists in swapped roles relative to redo data, and the
            // opposite displacement.
            var undoData = new ChangeOriginUndoData(newEntities, oldEntities, -displacement);
            var redoData = new ChangeOriginUndoData(oldEntities, newEntities, displacement);

            var report = new OriginToolReport(displacement);

            // Committing begins before the action is handed to the undo/redo manager.
            BeginCommittingChanges();
            UndoRedoManager.SingleAction(undoData, redoData, ChangeOrigin, report);
        }

        #endregion

        private void RequestBuildingSpatialGridVisual()
        {
            // Does nothing until a canvas exists. Otherwise it queues a change request that
            // carries the selection assistant's spatial grid.
            if (Canvas == null) return;

            Canvas.RequestChanges(new BuildSpatialGridVisualParameter<Entity>(SelectionAssistant.SpatialGrid));
        }
    }
}
