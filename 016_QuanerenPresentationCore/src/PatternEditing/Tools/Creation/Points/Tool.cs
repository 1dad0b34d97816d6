/*
 * A pattern-editor creation tool that makes one point entity each time creation is entered. On
 * construction it takes designator, radius and rotation from the stored ToolSettings, and on
 * Cleanup it writes each value back only when that value's Update flag is set, then saves. The
 * center follows the pointer through TrackPosition and selection changes. EnterCreation calls
 * ExitCreation at once, and ExitCreation builds a PointCreationSource, wraps the add in an undo
 * step and hands MakeEntity to the pattern manager as the entity factory. Accept and the Return
 * key both create a point at the current CenterX/CenterY.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.VisualModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Key = System.Windows.Input.Key;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Points
{
    [Obfuscation(Exclude = true)]
    public sealed class Tool : CreationTool
    {
        private string _designator;
        private double _centerX;
        private double _centerY;
        /// <summary>
        /// Starts at 1 to match DefaultRadius; GetRadius treats zero or a negative value as unset.
        /// </summary>
        private double _radius = 1;
        private double _rotation;

        private ToolPanelView _view;

        public override string Name => Quaneren.Presentation.Core.Properties.Resources.PointCreationTool;
        public override string Description => Quaneren.Presentation.Core.Properties.Resources.PointCreationToolDescription;
        public override Type ElementType => typeof(PointEntity);

        public double DefaultRadius => 1;
        public double DefaultRotation => 0;

        public string Designator
        {
            get { return _designator; }
            set { this.Set(() => Designator, ref _designator, value); }
        }
        public double CenterX
        {
            get { return _centerX; }
            set { this.Set(() => CenterX, ref _centerX, value); }
        }
        public double CenterY
        {
            get { return _centerY; }
            set { this.Set(() => CenterY, ref _centerY, value); }
        }
        public double Radius
        {
            get { return _radius; }
            set { this.Set(() => Radius, ref _radius, value); }
        }
        public double Rotation
        {
            get { return _rotation; }
            // Each assigned angle passes through ConstrainAngle(true) before it is stored and
            // announced.
            set { this.Set(() => Rotation, ref _rotation, value.ConstrainAngle(true)); }
        }

        /// <summary>
        /// The panel is made on first access, with this tool as its DataContext; Focus, OnEnterKey
        /// and Accept use _view directly, so they rely on View having been read first.
        /// </summary>
        public override object View => _view ?? (_view = new ToolPanelView { DataContext = this });
        public override string ImageName => "Points";

        public Tool(IToolHost host, Inputs.Branch branch)
            : base(host, branch)
        {
            // The cross cursor is set only without snapping; OnCloseRequested later resets it with
            // an empty name.
            if (SnappingScheme == SnappingScheme.None) Host.SetViewCursor(Cursors.Cross);

            var settings = host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();
            // With no stored settings, the field initializers stay in effect.
            if (settings == null) return;

            // Fields are set directly rather than through the properties, so no change
            // notifications fire during construction.
            _designator = settings.Designator;
            _radius = settings.Radius;
            _rotation = settings.Rotation;
        }

        public override void Cleanup()
        {
            var settings = Host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();
            if (settings != null)
            {
                // Each value is copied back only when its flag is set, but the settings source is
                // saved in every case where settings exist.
                if (settings.DesignatorUpdate) settings.Designator = _designator;
                if (settings.RadiusUpdate) settings.Radius = Radius;
                if (settings.RotationUpdate) settings.Rotation = Rotation;
                Host.EditingSource.SettingsSource.Save();
            }
            base.Cleanup();
        }

        protected override void OnSelectionChanged(object sender, EventArgs e)
        {
            base.OnSelectionChanged(sender, e);
            // While anything is selected the center stays put; otherwise it jumps to the last
            // mutation point.
            if (Host.Visuals.SelectedInteractable.Any()) return;
            SetCenterPoint(GetLastMutationPoint());
        }

        protected override IEnumerable<Point2d> GetCreationPoints()
        {
            // A point needs only one position.
            yield return InitialCreationPoint;
        }

        protected override Entity MakeEntity(object state)
        {
            var source = (PointCreationSource)state;
            // The entity gets an empty layer list, and a null designator becomes "".
            return new PointEntity(
                source.Layer, new List<Layer>().AsReadOnly(),
                source.Center, source.Rotation, source.Radius,
                Designator ?? "");
        }

        protected override IEnumerable<GeometryHandle> MutationHandles
        {
            // This tool offers no handles to drag.
            get { yield break; }
        }

        protected override CreationSource GetSource(IEnumerable<Point2d> points)
        {
            var p = points.First();
            // For example, _radius 2.5 gives NonnegativeDouble(2.5, 1e-05); _radius 0 or -3 makes
            // GetRadius return null, so DefaultRadius 1 is used.
            var r = new NonnegativeDouble(GetRadius() ?? DefaultRadius, 1e-05);
            return new PointCreationSource(Visual, GetLayer(), Designator, p, r, _rotation);
        }

        private void SetCenterPoint(Point2d point)
        {
            // The fields are set directly and both notifications raised afterwards, so bindings
            // see X and Y together.
            _centerX = point.X;
            _centerY = point.Y;
            RaisePropertyChanged(() => CenterX);
            RaisePropertyChanged(() => CenterY);
        }

        private Point2d GetCenterPoint() => new Point2d(_centerX, _centerY);
        private double? GetRadius() => _radius > 0 ? _radius : (double?)null;

        protected override void EnterCreation(Point2d point)
        {
            base.EnterCreation(point);
            // The panel's coordinates are updated before the entity is made.
            SetCenterPoint(point);
            // Creation has no drag phase: entering ends it at the same point.
            ExitCreation(point);
        }
        protected override void ExitCreation(Point2d point)
        {
            base.ExitCreation(point);
            var source = GetSource(new[] { point });
            // Record and Stop wrap the add in one undo step, labelled with the created-point
            // resource text.
            Host.UndoRedo.Record(new EntityVisual[] { Visual });
            Host.PatternManager.Add(source, MakeEntity, AddToHost, true);
            Host.UndoRedo.Stop(Quaneren.Presentation.Core.Properties.Resources.CreatedPointElement);
        }

        public override void Focus()
        {
            // Clears the selection first, so OnSelectionChanged can move the center to the last
            // mutation point again.
            Host.DeselectAll();
            _view.DesignatorTextBox.Focus();
        }

        protected override void TrackPosition(Inputs.ProfileData data)
        {
            base.TrackPosition(data);
            // Keeps the panel's center fields in step with the pointer.
            SetCenterPoint(GetLastMutationPoint());
        }

        private void OnEnterKey()
        {
            var point = GetCenterPoint();
            EnterCreation(point);
            // Focus goes back to the designator box, ready for the next point.
            _view.DesignatorTextBox.Focus();
        }

        protected override void KeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    OnEnterKey();
                    e.Handled = true;
                    break;
                case Key.Escape:
                    // Escape cancels with a null argument and marks the key handled.
                    Cancel(null);
                    e.Handled = true;
                    break;
            }
        }

        protected override void OnCloseRequested(CloseToolEventArgs e)
        {
            Host.SetViewCursor("");
            // While a point is being created, closing only cancels it and does not pass the
            // request on to the base class.
            if (IsCreating)
            {
                Cancel(null);
                return;
            }
            base.OnCloseRequested(e);
        }
        /// <summary>
        /// Accepting is always allowed; Accept creates a point at whatever center is shown.
        /// </summary>
        protected override bool CanAccept() => true;
        protected override void Accept()
        {
            var point = GetCenterPoint();
            EnterCreation(point);
            _view.DesignatorTextBox.Focus();
        }
    }
}
