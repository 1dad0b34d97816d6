/*
 * Runs a two-step tool that gathers pattern entities into a new group. In the initial state,
 * hovering highlights an entity through a SingleEntitySelector, and a click toggles it into or out
 * of the selection list. A button-held drag draws a marquee, and on release every enabled entity
 * whose bounds meet the marquee is toggled. Continue then either accepts at once with the center
 * of the selection's bounds, or enters the subsequent state. There, hovering previews an insertion
 * point taken from a valid template point or the cursor, and a click accepts. Escape steps back to
 * the initial state or cancels from it. Accept and Cancel both end through StopGrouping.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Extensions;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Plugin.Templates.UI.Properties;
using Plugin.Templates.UI.Presentation.Actions;
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.Presentation.Visuals.Selectors;
using Plugin.Templates.UI.TemplateEditing;
using Templates.Engine;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;

namespace Plugin.Templates.UI.Tools.Groups
{
    public sealed class Tool : ProfileTool
    {
        #region Constants

        private const string MouseMoveId = "Move";
        private const string MouseClickId = "Click";
        private const string BackId = "Escape";
        private const string MouseUpId = "MouseUp";
        private const string MouseMoveDownId = "MouseMoveDown";

        #endregion
        #region Fields

        private readonly SingleEntitySelector _entitySelector;
        private readonly TemplatePointSelector _templatePointSelector;
        /// <summary>
        /// Holds the entity visuals chosen for the new group. It feeds the entity count, the
        /// centroid and both validity checks.
        /// </summary>
        private readonly List<EntityVisual> _selectedEntities = new List<EntityVisual>();
        private ToolState _state;
        /// <summary>
        /// Set once a button-held drag passes the displacement threshold, and cleared on mouse up.
        /// It decides whether mouse up applies a marquee.
        /// </summary>
        private bool _marqueeSelecting;
        /// <summary>
        /// Kept relative to the selected pattern's location; the pattern location is added back
        /// only for display.
        /// </summary>
        private Point2d _insertionPoint;
        private ToolPanelView _view;
        private InsertionPointType _insertionPointType;
        private RelayCommand _continueCommand;
        private RelayCommand<InsertionPointType> _setInsertionPointTypeCommand;

        #endregion
        #region Constructor

        public Tool(IEditor editor) : base(editor)
        {
            _state = ToolState.Initial;
            // The first delegate enables only entities that are unselected, belong to no group and
            // are in the selected pattern. The second returns false for entities already in the
            // selection.
            _entitySelector = new SingleEntitySelector(editor, (e, s) => IsEntityValid(e.PersistentId),
                e => !_selectedEntities.Exists(v => v.Entity == e));
            // Control visuals stay hidden while the tool runs and are shown again in Cleanup.
            ToggleControlVisuals(false);
            _entitySelector.ToggleVisualStates(_state, true);
            _templatePointSelector = new TemplatePointSelector(editor, IsPointValid);
        }

        #endregion
        #region Overrides

        public override object View => _view ?? (_view = new ToolPanelView { DataContext = this });
        public override string Name => Resources.GroupEntities;
        public override string ImageName => "GroupEntities";

        public string PatternName
        {
            get
            {
                return Editor.SelectedPattern.Name;
            }
        }

        #endregion
        #region Properties

        public int EntityCount => _selectedEntities.Count;

        public InsertionPointType InsertionPointType
        {
            get
            {
                return _insertionPointType;
            }
            private set
            {
                _insertionPointType = value;
                // Choosing Centroid while already in the subsequent state finishes immediately. In
                // the initial state it only records the choice, and Continue applies it later.
                if (value == InsertionPointType.Centroid && _state == ToolState.Subsequent)
                {
                    InsertionPoint = GetCentroidCenter();
                    Accept();
                }
            }
        }

        /// <summary>
        /// Builds a new list on every get, so the caller holds a snapshot that later toggles leave
        /// unchanged.
        /// </summary>
        public ReadOnlyCollection<Entity> SelectedEntities => _selectedEntities.Select(v => v.Entity).ToList().AsReadOnly();

        public RelayCommand ContinueCommand
            => _continueCommand
            ?? (_continueCommand = new RelayCommand(Continue, CanContinue));
        public RelayCommand<InsertionPointType> SetInsertionPointTypeCommand
            => _setInsertionPointTypeCommand
            ?? (_setInsertionPointTypeCommand = new RelayCommand<InsertionPointType>(SetInsertionPointType));

        protected override Cursor SubsequentStateCursor => Cursors.Cross;

        public Point2d InsertionPoint
        {
            get { return _insertionPoint; }
            set
            {
                _insertionPoint = value;
                // Only the display string is raised as changed, since it is derived from this
                // point.
                RaisePropertyChanged(() => InsertionPointString);
            }
        }

        public string InsertionPointString
        {
            get
            {
                var point = _insertionPoint;
                point += SelectedPattern.Pattern.Location;
                return $"{point.X:F3}, {point.Y:F3}";
            }
        }

        private void Continue()
        {
            // With the Centroid type, Continue skips point picking and accepts straight away.
            // Otherwise it enters the subsequent state and turns on the template point visuals.
            if (InsertionPointType == InsertionPointType.Centroid)
            {
                InsertionPoint = GetCentroidCenter();
                Accept();
                return;
            }
            _state = ToolState.Subsequent;
            SetViewCursor(SubsequentStateCursor);
            _templatePointSelector.ToggleVisualStates(_state, true);
        }

        private bool CanContinue()
        {
            // Available only before point picking starts. Escape brings the tool back to the
            // initial state and makes it available again.
            return _state == ToolState.Initial;
        }

        private void SetInsertionPointType(InsertionPointType type)
        {
            InsertionPointType = type;
            RaisePropertyChanged(() => ContinueCommand);
        }
        
        private void ToggleEntitySelection(EntityVisual entity)
        {
            // A selected visual is set back to Enabled and removed; an unselected one is drawn
            // Active and added. Callers render the canvas afterwards.
            if (_selectedEntities.Contains(entity))
            {
                entity.SetVisualState(VisualAvailabilityState.Enabled, SelectionStateRenderOption.Render);
                _selectedEntities.Remove(entity);
            }
            else
            {
                entity.SetVisualState(VisualAvailabilityState.Active, SelectionStateRenderOption.Render);
                _selectedEntities.Add(entity);
            }
            RaisePropertyChanged(() => EntityCount);
        }

        private void HandleMouseMove(ProfileData data)
        {
            var trackedPoint = Editor.InputEventManager.TrackedPoint.ToVector2();
            switch (_state)
            {
                case ToolState.Initial:
                    var modelPoint = GetCanvasPoint(trackedPoint);
                    var found = _entitySelector.TryActivateVisual(modelPoint.ToVector2(), _state);
                    SetViewCursor(found ? Cursors.Hand : null);
                    break;
                case ToolState.Subsequent:
                    // Snaps to a valid template point when one is under the cursor; otherwise it
                    // uses the canvas point minus the pattern location. Example: canvas point (12,
                    // 5) with the pattern at (10, 0) gives an insertion point of (2, 5).
                    InsertionPoint = _templatePointSelector.TryActivateVisual(trackedPoint, _state)
                        ? (Point2d)_templatePointSelector.ActivePoint.Point
                        : GetCanvasPoint(trackedPoint) - SelectedPattern.Pattern.Location;
                    break;
            }
        }

        private void HandleMouseDown(ProfileData data)
        {
            if (_state == ToolState.Initial)
            {
                if (_entitySelector.ActiveEntity == null) return;
                ToggleEntitySelection(_entitySelector.ActiveEntity);
                Canvas.Render();
            }
            else
            {
                // A click with no active template point uses the click position in pattern
                // coordinates. Either way, the click accepts and ends grouping.
                InsertionPoint = _templatePointSelector.ActivePoint == null
                        ? GetCanvasPoint(Editor.InputEventManager.ClickPoint.ToVector2()) - SelectedPattern.Pattern.Location
                        : (Point2d) _templatePointSelector.ActivePoint.Point;
                Accept();
            }
        }

        private void HandleBack(ProfileData data)
        {
            switch (_state)
            {
                case ToolState.Initial:
                    Cancel();
                    break;
                case ToolState.Subsequent:
                    // Stepping back turns off the template point visuals and restores the initial
                    // cursor. The selected entities and the chosen type are kept.
                    SetViewCursor(InitialStateCursor);
                    _templatePointSelector.Cleanup();
                    _state = ToolState.Initial;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            Canvas.Render();
        }

        private void HandleMouseUp(ProfileData data)
        {
            // Only a drag that started a marquee in the initial state is applied. After a plain
            // click, _marqueeSelecting is still false, so nothing happens.
            if (!_marqueeSelecting || _state != ToolState.Initial) return;
            var point1 = GetCanvasPoint(
                Editor.InputEventManager.ReleasePoint.ToVector2()
            ).ToPoint();
            var point2 = GetCanvasPoint(
                Editor.InputEventManager.ClickPoint.ToVector2()
            ).ToPoint();
            var selectionRect = Editor.SelectionMarquee.SelectAndHide(point2, point1);
            // The marquee rectangle is in canvas coordinates, so it is moved by minus the pattern
            // location into the space of the entity bounds. Example: with the pattern at (10, 0),
            // a rectangle from (12, 1) to (15, 4) becomes (2, 1) to (5, 4).
            var translation = System.Windows.Media.Matrix.Identity;

            translation.Translate(-SelectedPattern.Pattern.Location.X, -SelectedPattern.Pattern.Location.Y);
            selectionRect.Transform(translation);
            // Releases the capture taken in ResizeEntitySelectionMarquee when the marquee started.
            Editor.View.ReleaseMouseCapture();
            _marqueeSelecting = false;
            bool toggled = false;
            // Only entities that the selector marks enabled for the current state are toggled. The
            // canvas renders once, after the loop, if any entity was toggled.
            foreach (var visual in SelectedPattern.EntityVisuals.Values.Where(v => _entitySelector.EnabledMap[_state][v.Entity.PersistentId] && v.Entity.GetBounds().ToRect().IntersectsWith(selectionRect)))
            {
                toggled = true;
                ToggleEntitySelection(visual);
            }
            if (toggled)
            {
                Canvas.Render();
            }
        }

        private Point2d GetCentroidCenter()
        {
            // Combines the bounds of all selected entities and returns the center of that box.
            // Example: (0,0)-(2,2) and (4,0)-(6,2) combine to (0,0)-(6,2), whose center is (3,1).
            var builder = new RectangleBuilder();
            foreach (var visual in _selectedEntities)
            {
                builder.Include(visual.Entity.GetBounds());
            }
            return builder.GetBounds().Center;
        }

        private void ResizeEntitySelectionMarquee(ProfileData data)
        {
            if (_state != ToolState.Initial) return;
            if (!Editor.HasFocus)
            {
                Editor.SelectionMarquee.Hide();
                return;
            }
            var loc = Editor.InputEventManager.TrackedPoint;
            if (!_marqueeSelecting)
            {
                // Movements shorter than the threshold count as part of a click, so the marquee
                // appears only once the cursor has moved that far from the click point.
                if ((loc - Editor.InputEventManager.ClickPoint).Length < ResizePatternSelectionMarquee.MarqueeSelectionDisplacementThreshold)
                {
                    return;
                }
                _marqueeSelecting = true;
                Editor.SelectionMarquee.Show(Editor.InputEventManager.ClickPoint);
                // Capturing the mouse keeps mouse events going to the view even when the button is
                // released outside it, so HandleMouseUp can finish the marquee.
                Editor.View.CaptureMouse();
            }
            if (_marqueeSelecting)
            {
                Editor.SelectionMarquee.Resize(Editor.InputEventManager.ClickPoint, loc);
            }
        }

        private void Cancel()
        {
            Editor.StopGrouping(true);
        }

        private void Accept()
        {
            Editor.StopGrouping(false);
        }

        private bool IsEntityValid(Guid entityId)
        {
            // An entity is valid only when it is not yet selected, belongs to no existing group,
            // and is one of the selected pattern's entities.
            return !_selectedEntities.Exists(v => v.Entity.PersistentId == entityId) &&
                !SelectedPattern.Pattern.Groups.GroupContainsEntity(entityId) &&
                SelectedPattern.Pattern.Entities.Any(e => e.PersistentId == entityId);
        }

        protected override IEnumerable<Profile> GetProfiles()
        {
            yield return new MouseProfile(MouseClickId, MouseEvent.MouseDown, MouseButtonState.Pressed,
                MouseButtonState.Released);

            yield return new MouseProfile(MouseMoveId, MouseEvent.MouseMove, MouseButtonState.Released,
                MouseButtonState.Released);

            yield return new KeyProfile(BackId, Key.Escape, KeyState.Down, false);

            yield return new MouseProfile(BackId, MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Pressed);

            yield return new MouseProfile(MouseUpId, MouseEvent.MouseUp, MouseButton.Left);

            // Moving with the first button state pressed drives the marquee; moving with both
            // states released drives hover.
            yield return new MouseProfile(MouseMoveDownId, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);
        }

        protected override Action<ProfileData> GetAction(string id)
        {
            switch (id)
            {
                case MouseClickId:
                    return HandleMouseDown;
                case MouseMoveId:
                    return HandleMouseMove;
                case BackId:
                    return HandleBack;
                case MouseUpId:
                    return HandleMouseUp;
                case MouseMoveDownId:
                    return ResizeEntitySelectionMarquee;
                default:
                    throw new InvalidOperationException($"No action for input id: {id}");
            }
        }

        private bool IsPointValid(TemplatePoint point, ToolState state)
        {
            // A template point tied to any selected entity is valid. A point tied to none of them
            // is valid only if it is not an insertion point of any entity.
            if (!_selectedEntities.Any(e => point.EntityMaps.HasRelationship(e.Entity.PersistentId)))
            {
                return !point.EntityMaps.Any(m => m.Relationship == EntityPointRelationship.InsertionPoint);
            }
            return true;
        }
        public override void Cleanup()
        {
            _entitySelector.Cleanup();
            _templatePointSelector.Cleanup();
            ToggleControlVisuals(true);
            Editor.RebuildControlVisuals(null);
            base.Cleanup();
        }

        #endregion
    }
}
