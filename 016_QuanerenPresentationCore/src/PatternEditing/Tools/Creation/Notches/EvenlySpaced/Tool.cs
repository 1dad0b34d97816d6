/*
 * Places a chosen number of evenly spaced notches along one selected continuous entity. The
 * constructor loads saved tool settings, clamps the start and end distances against the selected
 * entity's arc length, and draws preview shapes as canvas overlays. Property setters and unit
 * changes rebuild that preview. A mouse-down Add action either selects the clicked continuous
 * entity or, on a click over the entity already selected, accepts: the generated notches are
 * appended to the entity inside one undo step. Cleanup writes the distances and count back to the
 * settings and unsubscribes from unit changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Position = Quaneren.Core.Entities.Notches.Position;
using Quaneren.Presentation.Core.GeometryBuilders;
using Quaneren.Presentation.Core.GeometryBuilders.Notches;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
using Quaneren.Presentation.Core.VisualModel;
using Resources = Quaneren.Presentation.Core.Properties.Resources;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Notches.EvenlySpaced
{
    [Obfuscation(Exclude = true)]
    public sealed class Tool : ToolBase
    {
        #region Fields

        /// <summary>
        /// Action id matched by both GetProfiles and GetAction to wire the mouse-down handler Add.
        /// </summary>
        public static readonly String AddId = "Add";

        /// <summary>
        /// Shapes currently added as canvas overlays; ClearPreview removes them from the canvas and
        /// BuildPreview(entity) replaces this collection.
        /// </summary>
        private ReadOnlyCollection<Shape> _previewShapes;
        /// <summary>
        /// Point of the last accepting click; it starts at MaxValue so the first click can never
        /// match it.
        /// </summary>
        private Point _lastClickedPosition = new Point(Double.MaxValue, Double.MaxValue);
        private ToolPanelView _view;

        /// <summary>
        /// Arc length of the selected continuous entity, or zero while none is known; percent
        /// conversion and native clamping both depend on it.
        /// </summary>
        private double _elementLength;
        /// <summary>
        /// Both distances are held in the current units: percent (0 to 100) when
        /// IsDistanceAsPercent, otherwise native length.
        /// </summary>
        private double _distanceFromStart;
        private double _distanceFromEnd;
        private int _notchCount = 2;

        #endregion

        #region Constructor/Destructor

        public Tool(IToolHost host, Branch branch)
            : base(host, branch)
        {
            InitializeBehavior(new DeselectAll(Host));

            // Takes the last selected interactable and deselects every other visual, so later code
            // that reads the first selection sees this entity.
            var visual = Host.Visuals.SelectedInteractable.LastOrDefault();
            var entity = visual?.Entity as ContinuousEntity;
            if (entity != null)
            {
                Host.DeselectAllExcept(visual);
                _elementLength = entity.GetArcLength();
                RaisePropertyChanged(() => ElementLength);
            }

            var toolSettings = host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();
            if (toolSettings != null)
            {
                if (_elementLength > 0)
                {
                    // Saved distances are native lengths, so in percent mode they are converted
                    // first, e.g. 50 on a length of 200 becomes 25, then clamped.
                    _distanceFromStart = GetBoundedNativeValue(IsDistanceAsPercent ? GetDistanceValueAsPercent(toolSettings.DistanceFromStart) : toolSettings.DistanceFromStart);
                    _distanceFromEnd = GetBoundedNativeValue(IsDistanceAsPercent ? GetDistanceValueAsPercent(toolSettings.DistanceFromEnd) : toolSettings.DistanceFromEnd);
                }
                else
                {
                    // With no known length, only percent values can be clamped; native values are
                    // kept as saved.
                    _distanceFromStart = IsDistanceAsPercent ? GetBoundedPercentValue(toolSettings.DistanceFromStart) : toolSettings.DistanceFromStart;
                    _distanceFromEnd = IsDistanceAsPercent ? GetBoundedNativeValue(toolSettings.DistanceFromEnd) : toolSettings.DistanceFromEnd;
                }

                _notchCount = toolSettings.Count;
            }

            // Unsubscribed in Cleanup.
            Settings.SelectedDistanceUnitsChanged += SettingsOnSelectedDistanceUnitsChanged;

            BuildPreview();
        }

        /// <summary>
        /// Runs after the units have switched, so IsDistanceAsPercent already reports the new mode;
        /// e.g. on a length of 200, a native 50 becomes 25 percent, and 25 percent converts back to
        /// 50.
        /// </summary>
        private void SettingsOnSelectedDistanceUnitsChanged(object sender, EventArgs e)
        {
            if (IsDistanceAsPercent)
            {
                _distanceFromStart = GetDistanceValueAsPercent(_distanceFromStart);
                _distanceFromEnd   = GetDistanceValueAsPercent(_distanceFromEnd);
            }
            else
            {
                _distanceFromStart = GetPercentValueAsDistance(_distanceFromStart);
                _distanceFromEnd   = GetPercentValueAsDistance(_distanceFromEnd);
            }
            
            RaisePropertyChanged(() => DistanceFromStart);
            RaisePropertyChanged(() => DistanceFromEnd);
            RaisePropertyChanged(() => IsDistanceAsPercent);
            BuildPreview();
        }

        #endregion

        #region Methods

        public override String Name => Resources.EvenlySpacedNotchesTool;

        public override String Description => Resources.EvenlySpacedNotchesToolDescription;

        /// <summary>
        /// The view is created on first access with this tool as its DataContext; Focus depends on
        /// that having happened.
        /// </summary>
        public override Object View => _view ?? (_view = new ToolPanelView { DataContext = this });

        public override String ImageName => "NotchMultiple";

        /// <summary>
        /// Only removes the overlays from the canvas; the collection itself is replaced on the next
        /// build.
        /// </summary>
        protected override void ClearPreview()
        {
            if ((_previewShapes == null) || (_previewShapes.Count == 0))
                return;

            foreach (var shape in _previewShapes)
                Host.RemoveCanvasOverlay(shape);
        }

        /// <summary>
        /// Splits the length into thirds, e.g. length 90 gives a hotspot of 30: distance 20 is
        /// Start, 30 and 60 are Middle, 61 is End.
        /// </summary>
        private static Placement GetPlacement(Double elementLength, Double distance)
        {
            var hotspot = elementLength / 3;
            if (distance < hotspot)
                return Placement.Start;

            return distance > hotspot * 2 ? Placement.End : Placement.Middle;
        }

        private double GetPercentValueAsDistance(double value)
        {
            // E.g. 25 percent of a length of 200 gives 50.
            return _elementLength * (value / 100.0);
        }

        private double GetDistanceValueAsPercent(double value)
        {
            // With a zero length the value is clamped to 0 to 100 instead of divided by zero.
            return _elementLength > 0 ? value / _elementLength * 100.0 : GetBoundedPercentValue(value);
        }

        /// <summary>
        /// Converts a tool distance into an arc length using the notch prototype's units: native
        /// passes through, fractional and percentage scale by the element length, and any other
        /// unit throws.
        /// </summary>
        private double GetElementDistance(double distance)
        {
            switch (Notch.Position.DistanceUnits)
            {
                case DistanceUnits.Native:
                    return distance;
                case DistanceUnits.Fractional:
                    return _elementLength * distance;
                case DistanceUnits.Percentage:
                    return GetPercentValueAsDistance(distance);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Lazy iterator, so the distances are recomputed on each enumeration. The layer comes from
        /// the tool map for the selected tool. Each arc-length distance gets a placement and a
        /// distance measured relative to that placement, and is then stamped onto a copy of the
        /// prototype notch.
        /// </summary>
        private IEnumerable<Notch> GenerateNotches(ContinuousEntity entity)
        {
            var layer = Host.EditingSource.ToolMap.GetLayer(Settings.SelectedTool);
            var prototype = Notch.WithLayer(layer);

            var start = GetElementDistance(_distanceFromStart);
            var end = GetElementDistance(_distanceFromEnd);

            // The closed flag is passed along with the count and the start and end distances, so
            // spacing can differ for closed entities.
            var distances = ContinuousEntity.GetEvenlySpacedDistances(entity.IsClosed, entity.GetArcLength(), NotchCount, start, end);
            foreach (var d in distances)
            {
                var placement = GetPlacement(_elementLength, d);

                var pos = NotchHandleBuilder.ToNotchDistance(placement, prototype.Position.DistanceUnits, _elementLength, d);
                var value = prototype.WithPosition(new Position(pos, placement, prototype.Position.DistanceUnits, prototype.Position.Side, _elementLength));

                yield return value;
            }
        }

        /// <summary>
        /// Clears first so that repeated rebuilds do not stack overlays.
        /// </summary>
        private void BuildPreview(ContinuousEntity entity)
        {
            ClearPreview();

            var notches = GenerateNotches(entity);
            var list = new List<Shape>();
            foreach (var notch in notches)
            {
                var shape = GeometryBuilder.BuildDynamicEntity(entity, notch, (IToolMapSource)Host);

                // The stroke thickness is bound to the canvas zoom.
                var multiplyBinding = Host.CanvasManager.MakeZoomThicknessBinding();

                shape.Stroke          = Settings.SelectedToolBrush;
                // Preview shapes ignore hit testing, so clicks reach the entities beneath them.
                shape.IsHitTestVisible = false;
                shape.SetBinding(Shape.StrokeThicknessProperty, multiplyBinding);

                Host.AddCanvasOverlay(shape);

                list.Add(shape);
            }

            _previewShapes = list.AsReadOnly();
        }

        /// <summary>
        /// Uses the first selected visual; the old preview is still cleared when nothing is
        /// selected or the selection is not continuous.
        /// </summary>
        private void BuildPreview()
        {
            ClearPreview();
            if (Host.Visuals.Selected.Count == 0)
                return;

            var entity = Host.Visuals.Selected.First().Entity as ContinuousEntity;
            if (entity == null)
                return;

            BuildPreview(entity);
        }

        protected override void OnPresetChanged()
        {
            BuildPreview();
        }

        public override void Focus()
        {
            // Requires View to have been read first, since _view is only created there.
            _view.DistanceFromStartTextBox.Focus();
        }

        /// <summary>
        /// Non-continuous hits are ignored. ElementLength is updated even for an already selected
        /// entity, which re-clamps the distances and rebuilds the preview; only an unselected
        /// entity becomes the sole selection.
        /// </summary>
        private void TryToggleSelection(Point point)
        {
            var visual = FasterHitTestVisual(point);
            var continuous = visual?.Entity as ContinuousEntity;
            if (continuous == null)
                return;

            ElementLength = continuous.GetArcLength();

            if (visual.IsSelected)
                return;

            visual.IsSelected = true;
            Host.DeselectAllExcept(visual);
            BuildPreview();
        }

        private void Add(ProfileData data)
        {
            var point = Host.ClickedPoint;

            // If the tool is clicked on top of the selected entity
            // then accept the tool right away.
            var first = Host.Visuals.SelectedInteractable.FirstOrDefault();
            // Hit testing uses twice the host tolerance, so clicks near the selected entity still
            // count as on it.
            if (first?.Entity is ContinuousEntity && first.HitTest(Host.CanvasManager, point, Host.HitTestTolerance * 2.0) == VisualHitTestResult.Success)
            {
                // A second click at the exact point of the last accept does nothing, which avoids
                // adding the same notches twice.
                if (point == _lastClickedPosition)
                    return;
                
                _lastClickedPosition = point;

                Accept();
                return;
            }

            // Otherwise the click tries to select a continuous entity under the point.
            TryToggleSelection(point);
        }

        /// <summary>
        /// Callback for PatternManager.Replace, whose state is the NotchCollectionSource built in
        /// Accept. It returns a copy of the entity whose dynamic entities are the existing ones
        /// followed by the new notches.
        /// </summary>
        private static Entity MakeEntityWithNotches(Object state)
        {
            var source = (NotchCollectionSource<Double>)state;
            var e = (ContinuousEntity)source.Visual.Entity;
            var items = e.DynamicEntities.ToList();
            items.AddRange(source.Notches);
            return e.With(null, null, items.AsReadOnly());
        }

        /// <summary>
        /// The cast assumes the first selected interactable is continuous. Record and Stop bracket
        /// the replacement so it is undone as one step with the notch-added description.
        /// </summary>
        protected override void Accept()
        {
            var visual = Host.Visuals.SelectedInteractable.FirstOrDefault();
            if (visual == null)
                return;

            var source = new NotchCollectionSource<Double>(visual, Host, GenerateNotches((ContinuousEntity) visual.Entity), default(Double), Settings.SelectedTool, Host.EditingSource.SettingsSource.ToolCollection, Host.EditingSource.ToolMap);

            Host.UndoRedo.Record();

            Host.PatternManager.Replace(visual.Entity, source, MakeEntityWithNotches, AddToHost);

            Host.UndoRedo.Stop(Resources.NotchAddedDescription);

            base.Accept();
        }

        /// <summary>
        /// Checks the first selected visual, while Accept reads the first selected interactable.
        /// </summary>
        protected override Boolean CanAccept()
        {
            var visual = Host.Visuals.Selected.FirstOrDefault();
            return (visual != null) && IsContinuous(visual);
        }

        #endregion

        #region Properties

        public bool IsDistanceAsPercent => Settings.SelectedDistanceUnits == DistanceUnits.Percentage;

        /// <summary>
        /// The setter assigns each distance to itself so the new length re-clamps it and rebuilds
        /// the preview, e.g. native 150 with a new length of 100 becomes 100.
        /// </summary>
        public double ElementLength
        {
            get => _elementLength;
            set
            {
                Set(() => ElementLength, ref _elementLength, value);

                DistanceFromStart = DistanceFromStart;
                DistanceFromEnd   = DistanceFromEnd;
            }
        }

        public double DistanceFromStart
        {
            get => (IsDistanceAsPercent) ? _distanceFromStart : _distanceFromStart;
            set
            {
                // Clamps to 0 to 100 in percent mode and to 0 to the element length otherwise,
                // then rebuilds the preview.
                Set(() => DistanceFromStart, ref _distanceFromStart, GetBoundedNativeValue(value));
                BuildPreview();
            }
        }

        public double DistanceFromEnd
        {
            get => (IsDistanceAsPercent) ? _distanceFromEnd : _distanceFromEnd;
            set
            {
                Set(() => DistanceFromEnd, ref _distanceFromEnd, GetBoundedNativeValue(value));
                BuildPreview();
            }
        }

        private double GetBoundedNativeValue(double value)
        {
            // With a zero element length, a native value clamps to 0.
            return IsDistanceAsPercent ? GetBoundedPercentValue(value) : Math.Min(Math.Max(0.0, value), _elementLength);
        }

        private static double GetBoundedPercentValue(double value)
        {
            return Math.Min(Math.Max(0.0, value), 100.0);
        }

        public int NotchCount
        {
            get => _notchCount;
            set
            {
                // The count is stored unclamped; GenerateNotches passes it on to the spacing
                // calculation as given.
                Set(() => NotchCount, ref _notchCount, value);
                BuildPreview();
            }
        }

        #endregion

        #region Input/Action Support

        /// <inheritdoc />
        public override IEnumerable<String> ActionIds
        {
            get
            {
                // The tool's own Add id comes first, then the ids from the base class.
                yield return AddId;
                foreach (var id in base.ActionIds)
                    yield return id;
            }
        }

        public override IEnumerable<Profile> GetProfiles(String id)
        {
            // Add gets a mouse-down profile, pressed then released; profiles from the base class
            // for the same id follow.
            if (id == AddId)
            {
                yield return new MouseProfile(AddId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
            }

            foreach (var profile in base.GetProfiles(id))
                yield return profile;
        }

        public override Action<ProfileData> GetAction(String id)
        {
            if (id == AddId)
                return Add;

            return base.GetAction(id);
        }

        /// <summary>
        /// Writes back only the fields whose update flags are set. With a known length, distances
        /// are stored as native lengths, percent values being converted first. With no length,
        /// percent values are not stored. Then the settings are saved and the unit-change handler
        /// is removed.
        /// </summary>
        public override void Cleanup()
        {
            var toolSettings = Host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();
            if (toolSettings != null)
            {
                if (toolSettings.DistanceFromStartUpdate)
                {
                    if (_elementLength > 0)
                        toolSettings.DistanceFromStart = IsDistanceAsPercent ? GetPercentValueAsDistance(_distanceFromStart) : DistanceFromStart;
                    else if (!IsDistanceAsPercent)
                        toolSettings.DistanceFromStart = DistanceFromStart;
                }
                
                if (toolSettings.DistanceFromEndUpdate)
                {
                    if (_elementLength > 0)
                        toolSettings.DistanceFromEnd = IsDistanceAsPercent ? GetPercentValueAsDistance(_distanceFromEnd) : DistanceFromEnd;
                    else if (!IsDistanceAsPercent)
                        toolSettings.DistanceFromEnd = DistanceFromEnd;
                }

                // The count is stored as entered.
                if (toolSettings.CountUpdate)
                    toolSettings.Count           = _notchCount;

                Host.EditingSource.SettingsSource.Save();
            }

            Settings.SelectedDistanceUnitsChanged -= SettingsOnSelectedDistanceUnitsChanged;

            base.Cleanup();
        }

        #endregion
    }
}
