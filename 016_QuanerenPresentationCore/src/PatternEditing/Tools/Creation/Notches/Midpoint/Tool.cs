/*
 * Interactive tool that puts one notch at the middle of a continuous pattern element. The
 * constructor keeps at most one selected element and records its arc length. Mouse moves over that
 * element draw a preview overlay of the notch. A mouse down on the selected element commits the
 * notch, while a mouse down elsewhere tries to select the element under the pointer instead. Every
 * path that previews or adds checks first that the element has no midpoint notch yet, so repeated
 * clicks never stack a second one. The base Notch, _previewShape and ElementLength are the state
 * shared between these paths.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Position = Quaneren.Core.Entities.Notches.Position;
using Quaneren.Presentation.Core.GeometryBuilders;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Shapes;
using Point = System.Windows.Point;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Notches.Midpoint
{
    [Obfuscation(Exclude = true)]
    public sealed class Tool : ToolBase
    {
        #region Ids

        /// <summary>
        /// These ids tie ActionIds, GetProfiles and GetAction together, so each one must match in
        /// all three.
        /// </summary>
        public static readonly string PositionTrackingId = "PositionTracking";
        public static readonly string AddId = "Add";

        #endregion

        #region PrivateFields

        /// <summary>
        /// The single overlay currently drawn; each preview path calls ClearPreview before building
        /// a new one.
        /// </summary>
        private Shape _previewShape;
        /// <summary>
        /// Created lazily by View; Focus and ShowPreview use it directly.
        /// </summary>
        private ToolPanelView _view;
        private double _elementLength;
        private RelayCommand _showPreviewCommand;
        private RelayCommand _hidePreviewCommand;

        #endregion

        #region PublicConstructors

        /// <summary>
        /// The DeselectAll behavior resets ElementLength to 0.0 through OnDeselectAll. The rest of
        /// the constructor adopts an existing selection if its last interactable item is a
        /// continuous entity.
        /// </summary>
        public Tool(IToolHost host, Branch branch)
            : base(host, branch)
        {
            InitializeBehavior(new DeselectAll(host, OnDeselectAll));

            var visual = Host.Visuals.SelectedInteractable.LastOrDefault();
            if (visual is null)
                return;

            if (!(visual.Entity is ContinuousEntity continuousEntity))
                return;

            // Leaves only this element selected, so the later FirstOrDefault lookups find the same
            // one.
            Host.DeselectAllExcept(visual);

            _elementLength = continuousEntity.GetArcLength();
            // The field was written directly, so listeners are notified here by hand.
            RaisePropertyChanged(() => ElementLength);
        }

        #endregion

        #region PublicProperties

        public override string Name => Resources.MidpointNotchTool;
        public override string Description => Resources.MidpointNotchToolDescription;
        public override object View => _view ?? (_view = new ToolPanelView { DataContext = this });
        public override string ImageName => "NotchMidpoint";
        public double ElementLength { get => _elementLength; set => Set(() => ElementLength, ref _elementLength, value); }

        #endregion

        #region PrivateMethods

        private void OnDeselectAll()
        {
            ElementLength = 0.0;
        }

        protected override void ClearPreview()
        {
            if (!(_previewShape is null))
                Host.RemoveCanvasOverlay(_previewShape);
        }

        private void BuildPreview()
        {
            ClearPreview();

            // Uses Selected rather than SelectedInteractable, and reads its first item.
            if (Host.Visuals.Selected.Count == 0)
                return;

            if (!(Host.Visuals.Selected.First().Entity is ContinuousEntity entity))
                return;

            if (ContainsMidpointNotch(entity))
                return;

            BuildPreview(entity);
        }

        private void BuildPreview(ContinuousEntity entity)
        {
            ClearPreview();

            // If the tool map assigns a layer to the selected tool and the notch is not already on
            // it, the notch is swapped for a copy on that layer, so the preview shows the layer
            // that Accept will use.
            var layer = Host.EditingSource.ToolMap.GetLayer(Settings.SelectedTool);
            if (!(layer is null) && !layer.References(Notch.Layer))
                Notch = Notch.WithLayer(layer);

            _previewShape = GeometryBuilder.BuildDynamicEntity(entity, Notch, (IToolMapSource)Host);
            // With hit testing off, the overlay cannot catch the mouse events the tool depends on.
            _previewShape.IsHitTestVisible = false;

            var thicknessBinding = Host.CanvasManager.MakeZoomThicknessBinding();

            _previewShape.Stroke = Settings.SelectedToolBrush;
            _previewShape.SetBinding(Shape.StrokeThicknessProperty, thicknessBinding);

            Host.AddCanvasOverlay(_previewShape);
        }

        /// <summary>
        /// A notch counts as the midpoint notch only when it is placed at the middle with an offset
        /// near zero. For example, -0.0005 and 0.0009 match, but 0.002 does not.
        /// </summary>
        private static bool IsMidpointNotch(Notch notch)
        {
            return notch.Position.Placement == Placement.Middle &&
                   Math.Abs(notch.Position.Distance) < 0.001;
        }

        private static bool ContainsMidpointNotch(ContinuousEntity entity)
        {
            // Only dynamic entities that are notches are checked; an element with none returns
            // false.
            return entity.DynamicEntities
                         .Where(e => e is Notch)
                         .Cast<Notch>()
                         .Any(IsMidpointNotch);
        }

        #region PointerTracking

        private void TrackPosition(ProfileData data)
        {
            ClearPreview();

            var visual = Host.Visuals.SelectedInteractable.FirstOrDefault();
            if (visual is null)
                return;

            var position = Host.TrackedPosition;

            // The pointer has to be within twice the host's hit tolerance of the selected element
            // before a preview appears.
            var hitResult = visual.HitTest(Host.CanvasManager, position, Host.HitTestTolerance * 2.0);
            if (hitResult != VisualHitTestResult.Success)
                return;

            if (!(visual.Entity is ContinuousEntity entity))
                return;

            if (ContainsMidpointNotch(entity))
                return;

            // Sets a middle, fractional position with offset 0.0 and keeps the notch's current
            // side before the preview is drawn.
            SetNotchPosition(new Position(0.0, Placement.Middle, DistanceUnits.Fractional, Notch.Position.Side, -1.0));
            BuildPreview(entity);
        }

        #endregion

        #region ElementSelection

        /// <summary>
        /// Only ever selects: the arc length is refreshed even when the element is already
        /// selected, but nothing is deselected here.
        /// </summary>
        private void TryToggleSelection(Point point)
        {
            var visual = FasterHitTestVisual(point);
            if (visual is null)
                return;

            if (!(visual.Entity is ContinuousEntity continuousEntity))
                return;

            _elementLength = continuousEntity.GetArcLength();
            RaisePropertyChanged(() => ElementLength);

            if (visual.IsSelected)
                return;

            visual.IsSelected = true;
            Host.DeselectAllExcept(visual);

            // Draws the preview at once for the newly selected element; the null data is never
            // read by TrackPosition.
            TrackPosition(null);
        }

        #endregion

        private void Add(ProfileData data)
        {
            var point = Host.ClickedPoint;

            var visual = Host.Visuals.SelectedInteractable.FirstOrDefault();
            // A click within twice the tolerance on the selected element commits the notch; any
            // other click goes to selection.
            if (!(visual is null) && visual.HitTest(Host.CanvasManager, point, Host.HitTestTolerance * 2.0) == VisualHitTestResult.Success)
            {
                SetNotchPosition(new Position(0.0, Placement.Middle, DistanceUnits.Fractional, Notch.Position.Side, -1.0));
                Accept();
            }
            else
            {
                TryToggleSelection(point);
            }
        }

        public override void Focus()
        {
            _view.AddNotchButton.Focus();
        }

        protected override void Accept()
        {
            var visual = Host.Visuals.SelectedInteractable.FirstOrDefault();
            if (visual is null)
                return;

            if (!(visual.Entity is ContinuousEntity entity))
                return;

            if (ContainsMidpointNotch(entity))
                return;

            var layer = Host.EditingSource.ToolMap.GetLayer(Settings.SelectedTool);
            // The notch is placed on the tool's layer and set to middle placement. The data source
            // gets the single offset 0.0, so exactly one notch is added, at the midpoint.
            var notch = Notch.WithLayer(layer).WithPosition(Notch.Position.WithPlacement(Placement.Middle));
            var dataSource = new NotchDistanceSource(visual, new[] { 0.0 }, notch);

            // Record and Stop bracket the replacement so it undoes as a single step, labeled with
            // the added-notch description.
            Host.UndoRedo.Record();
            Host.PatternManager.Replace(visual.Entity, dataSource, GetEntityWithNotches, AddToHost);
            Host.UndoRedo.Stop(Resources.NotchAddedDescription);

            // Runs after the replacement so the base handling follows the committed change.
            base.Accept();
        }

        /// <summary>
        /// Lets acceptance happen only for a selected continuous element that has no midpoint notch
        /// yet.
        /// </summary>
        protected override bool CanAccept()
        {
            var visual = Host.Visuals.Selected.FirstOrDefault();
            if (visual is null)
                return false;

            if (!(visual.Entity is ContinuousEntity entity))
                return false;

            return !ContainsMidpointNotch(entity);
        }

        public override IEnumerable<string> ActionIds
        {
            get
            {
                // This tool's own ids come first, then the base ids.
                yield return PositionTrackingId;
                yield return AddId;

                foreach (var id in base.ActionIds)
                    yield return id;
            }
        }

        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == PositionTrackingId)
            {
                // Tracking fires on mouse move when both button states given are Released.
                yield return new MouseProfile(
                    PositionTrackingId,
                    MouseEvent.MouseMove,
                    MouseButtonState.Released,
                    MouseButtonState.Released);
            }

            if (id == AddId)
            {
                // Adding fires on mouse down with the button states Pressed and Released.
                yield return new MouseProfile(
                    AddId,
                    MouseEvent.MouseDown,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released);
            }

            foreach (var profile in base.GetProfiles(id))
                yield return profile;
        }

        /// <summary>
        /// Unknown ids fall through to the base, which keeps the behaviors inherited from the base
        /// working.
        /// </summary>
        public override Action<ProfileData> GetAction(string id)
        {
            if (id == PositionTrackingId)
                return TrackPosition;

            if (id == AddId)
                return Add;

            return base.GetAction(id);
        }

        #region PreviewCommands

        /// <summary>
        /// Moves focus to the add button and redraws the preview from the current selection.
        /// </summary>
        private void ShowPreview()
        {
            _view.AddNotchButton.Focus();
            BuildPreview();
        }

        public RelayCommand ShowPreviewCommand => _showPreviewCommand ?? (_showPreviewCommand = new RelayCommand(ShowPreview));

        /// <summary>
        /// Removes the overlay and returns keyboard focus to the host view.
        /// </summary>
        private void HidePreview()
        {
            ClearPreview();
            Host.FocusView();
        }

        public RelayCommand HidePreviewCommand => _hidePreviewCommand ?? (_hidePreviewCommand = new RelayCommand(HidePreview));

        #endregion

        #endregion
    }
}
