/*
 * Creates circle entities from a center and a radius, which the user gives either by pointing in
 * the drawing or by typing into the panel's text boxes. The text properties CenterX, CenterY,
 * Radius and Diameter parse invariant-culture numbers into three nullable fields that the whole
 * class shares. While a creation is in progress, they also push each new value onto the preview's
 * handles. Pointer events from the base tool, such as tracking, snapping, deselecting and
 * cancelling, write the last mutation point back into those fields and raise change notifications
 * so the panel stays in step. A creation starts in EnterCreation, which seeds the minimum radius,
 * and ends in ExitCreation, which either discards the preview or records an undo step and adds the
 * entity through the pattern manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Linq;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Conics.Circle
{
    [Obfuscation(Exclude = true)]
    public sealed class Tool : CreationTool
    {
        #region Fields
        /// <summary>
        /// Created lazily by View and reused afterwards; Focus dereferences it to move keyboard
        /// focus between its text boxes.
        /// </summary>
        ToolPanelView _view = null;
        /// <summary>
        /// Center and radius stay null until set; the string getters below show null as an empty
        /// box.
        /// </summary>
        double? _centerX = null;
        double? _centerY = null;
        double? _radius = null;
        #endregion

        #region Constructor 
        public Tool( IToolHost host, Inputs.Branch branch ) : base( host, branch )
        { }
        #endregion

        #region ITool Members

        public override string Name
        {
            get { return Quaneren.Presentation.Core.Properties.Resources.CircleCreationTool; }
        }

        public override string Description
        {
            get { return Quaneren.Presentation.Core.Properties.Resources.CircleCreationToolDescription; }
        }

        public override Type ElementType
        {
            get { return typeof(CircleEntity); }
        }

        public override object View
        {
            get
            {
                // The panel binds to this tool through DataContext, so one view is created on
                // first read and the same instance is returned on later reads.
                _view = _view ?? new ToolPanelView() { DataContext = this };
                return _view;
            }
        }

        public override string ImageName
        {
            get { return "Circle"; }
        }
        #endregion

        #region Some Private Properties

        /// <summary>
        /// Returns null unless both coordinates have been given, so a half-typed center cannot be
        /// accepted.
        /// </summary>
        Point2d? GetCenter()
        {
            if( !_centerX.HasValue || !_centerY.HasValue )
            {
                return null;
            }
            return new Point2d( _centerX.Value, _centerY.Value );
        }

        /// <summary>
        /// Both coordinates change before any notification, and both properties are raised so the X
        /// and Y boxes refresh together.
        /// </summary>
        void SetCenter( Point2d point )
        {
            _centerX = point.X;
            _centerY = point.Y;
            RaisePropertyChanged( () => CenterX );
            RaisePropertyChanged( () => CenterY );
        }

        /// <summary>
        /// Only a strictly positive radius passes; zero, negative or missing values show an error
        /// box and yield null, which makes Accept stop without creating anything.
        /// </summary>
        double? GetRadius()
        {
            if( _radius.HasValue && _radius.Value > 0 )
            {
                return _radius.Value;
            }
            UniformMessageBox.ShowError( Quaneren.Presentation.Core.Properties.Resources.InvalidRadius, MessageBoxButton.OK );
            return null;
        }

        /// <summary>
        /// Diameter is derived from the same field, so both notifications are needed; radius 2.5
        /// shows as diameter 5.
        /// </summary>
        void SetRadius( double radius )
        {
            _radius = radius;
            RaisePropertyChanged( () => Radius );
            RaisePropertyChanged( () => Diameter );
        }

        /// <summary>
        /// During a creation, focus goes to the radius box; otherwise it goes to the center X box,
        /// the selection and radius text are cleared, and the enabled state of the radius box is
        /// refreshed.
        /// </summary>
        public override void Focus()
        {
            base.Focus();

            if( IsCreating )
            {
                _view.RadiusTextBox.Focus();
            }
            else
            {
                _view.CenterXTextBox.Focus();
                Host.DeselectAll();
                Radius = "";
                RaisePropertyChanged( () => IsRadiusEnabled );
            }
        }
        #endregion

        #region Base Class Overrides
        /// <summary>
        /// The second point lies the handle builder's minimum radius to the right of the center, so
        /// the first preview is a circle with a nonzero radius.
        /// </summary>
        protected override IEnumerable<Point2d> GetCreationPoints()
        {
            yield return InitialCreationPoint;
            yield return InitialCreationPoint + new Point2d( GeometryBuilders.Conics.CircleHandleBuilder.MinimumRadius, 0 );
        }

        /// <summary>
        /// The state is cast to a coordinate creation source whose first point is the center and
        /// whose second point lies on the circle; the radius is derived from their difference, so
        /// center (1,2) and point (4,2) give radius 3.
        /// </summary>
        protected override Entity MakeEntity( object state )
        {
            var src = (DataSources.CoordinateCreationSource)state;
            var circle = new Circle2d( src.Points[0], (src.Points[0] - src.Points[1]).Abs(), CircularDirection.Counterclockwise );
            // The circle goes on the source's layer, with empty read-only collections for the
            // other layers and the dynamic entities.
            return new CircleEntity( src.Layer, new List<Layer>().AsReadOnly(), circle, null, new DynamicEntityCollection().AsReadOnly(), null, -1, null, null, false );
        }

        protected override void EnterCreation( Point2d point )
        {
            base.EnterCreation( point );
            SetCenter( point );
            // Seeding the minimum radius gives the radius box a starting value and lets the circle
            // pass the minimum check in ExitCreation.
            SetRadius( GeometryBuilders.Conics.CircleHandleBuilder.MinimumRadius );
            RaisePropertyChanged( () => IsRadiusEnabled );
        }

        protected override void ExitCreation( Point2d point )
        {
            base.ExitCreation( point );
            // A missing radius, or one below the handle builder's minimum, removes the preview and
            // resets the panel instead of creating anything.
            if( !_radius.HasValue || _radius < GeometryBuilders.Conics.CircleHandleBuilder.MinimumRadius )
            {
                Host.RemoveVisual( Visual );
                Visual = null;
                Radius = "";
                RaisePropertyChanged( () => IsRadiusEnabled );
                return;
            }
            // The source is built from the center and a point one radius to its right, the same
            // pair that MakeEntity reads back.
            DataSources.CreationSource source = GetSource( new[] { InitialCreationPoint, GetRadiusPoint( InitialCreationPoint, _radius.Value ) } );
            // Recording the preview before Add and stopping afterwards groups the addition into
            // one undo step, labelled with the created-circle message.
            Host.UndoRedo.Record( new[] { Visual } );
            Host.PatternManager.Add( source, MakeEntity, AddToHost, true );
            Host.UndoRedo.Stop( Quaneren.Presentation.Core.Properties.Resources.CreatedCircleElement );
            // Clearing Visual ends the preview, so the next creation starts without it.
            Visual = null;
            RaisePropertyChanged( () => IsRadiusEnabled );
        }

        /// <summary>
        /// Placing the point on the positive X axis keeps it exactly one radius from the center;
        /// center (1,2) with radius 3 gives (4,2).
        /// </summary>
        static Point2d GetRadiusPoint( Point2d center, double radius )
        {
            return new Point2d( center.X + radius, center.Y );
        }

        public override void Cancel( Inputs.ProfileData data )
        {
            // With exactly one interactable selected, the center fields are refreshed from the
            // last mutation point before the base class cancels.
            if( Host.Visuals.SelectedInteractable.Count() == 1 )
                SetCenter( GetLastMutationPoint() );

            base.Cancel( data );
            RaisePropertyChanged( () => IsRadiusEnabled );
        }

        protected override IEnumerable<VisualModel.GeometryHandle> MutationHandles
        {
            get
            {
                // Only the radius handle is offered, so pointer mutation of the preview is limited
                // to that handle.
                if( Visual == null )
                    yield break;

                yield return Visual.Handles.GetHandle( GeometryBuilders.Conics.CircleHandleProperty.Radius );
            }
        }

        protected override bool ForceVisualMutation( System.Windows.Point point )
        {
            // After the base class mutates the preview, the radius becomes the distance from the
            // center to the latest point, and both the Radius and Diameter boxes refresh.
            bool result = base.ForceVisualMutation( point );
            var newPoint = GetLastMutationPoint();
            _radius = (newPoint - InitialCreationPoint).Abs();
            RaisePropertyChanged( () => Radius );
            RaisePropertyChanged( () => Diameter );
            return result;
        }

        protected override void TrackPosition( Inputs.ProfileData data )
        {
            base.TrackPosition( data );
            // Outside a creation and with nothing selected, the center boxes follow the pointer,
            // so they show where a click would place the center.
            if( !IsCreating && !Host.Visuals.SelectedInteractable.Any() )
                SetCenter( GetLastMutationPoint() );
        }

        protected override void Deselect( Inputs.ProfileData data )
        {
            base.Deselect( data );
            // During a creation, a deselect still commits the clicked point as the radius;
            // otherwise the center follows the pointer and the radius box is cleared.
            if( IsCreating )
                ForceVisualMutation( Host.ClickedPoint );
            else
            {
                TrackPosition( data );
                Radius = "";
                RaisePropertyChanged( () => IsRadiusEnabled );
            }
        }

        protected override bool SnapHandle()
        {
            var success = base.SnapHandle();
            // The point is read after the base snap runs, so the radius comes from the snapped
            // point.
            var newPoint = GetLastMutationPoint();
            // A successful snap sets the radius from the snapped point; after a failed snap
            // outside a creation, the center follows the pointer instead.
            if( success )
            {
                SetRadius( (InitialCreationPoint - newPoint).Abs() );
                return success;
            }

            if( !IsCreating )
                SetCenter( GetLastMutationPoint() );
            return success;
        }

        /// <summary>
        /// Distance from the center to the last mutation point, used as the radius whenever
        /// snapping is switched during a creation.
        /// </summary>
        private double GetLastMutationRadius()
        {
            return (GetLastMutationPoint() - InitialCreationPoint).Abs();
        }

        /// <summary>
        /// Entering and leaving snapping during a creation both recompute the radius and raise
        /// IsRadiusEnabled, which depends on the snapping scheme.
        /// </summary>
        void EnableSnappingInCreation()
        {
            _radius = GetLastMutationRadius();
            RaisePropertyChanged( () => Radius );
            RaisePropertyChanged( () => Diameter );
            RaisePropertyChanged( () => IsRadiusEnabled );
        }

        /// <summary>
        /// Outside a creation, turning on snapping clears the radius text.
        /// </summary>
        void EnableSnappingOutCreation()
        {
            Radius = "";
            RaisePropertyChanged( () => IsRadiusEnabled );
        }

        protected override void EnableSnappingMode( Inputs.ProfileData data )
        {
            base.EnableSnappingMode( data );
            if( IsCreating )
            {
                EnableSnappingInCreation();
            }
            else
            {
                EnableSnappingOutCreation();
            }
        }

        void DisableSnappingInCreation()
        {
            _radius = GetLastMutationRadius();
            RaisePropertyChanged( () => Radius );
            RaisePropertyChanged( () => Diameter );
            RaisePropertyChanged( () => IsRadiusEnabled );
        }

        /// <summary>
        /// When not exactly one interactable is selected, the center follows the last mutation
        /// point. With one selected circle entity, its center and radius are copied into the
        /// fields, and any other entity type leaves the fields as they are.
        /// </summary>
        void DisableSnappingOutCreation()
        {
            if( Host.Visuals.SelectedInteractable.Count() != 1 )
            {
                var point = GetLastMutationPoint();
                _centerX = point.X;
                _centerY = point.Y;
                RaisePropertyChanged( () => CenterX );
                RaisePropertyChanged( () => CenterY );
                RaisePropertyChanged( () => IsRadiusEnabled );
                return;
            }

            var circle = Host.Visuals.SelectedInteractable.First().Entity as CircleEntity;
            if( circle == null )
                return;

            _centerX = circle.Center.X;
            _centerY = circle.Center.Y;
            _radius = circle.Radius;
            RaisePropertyChanged( () => CenterX );
            RaisePropertyChanged( () => CenterY );
            RaisePropertyChanged( () => Radius );
            RaisePropertyChanged( () => Diameter );
            RaisePropertyChanged( () => IsRadiusEnabled );
        }

        protected override void DisableSnappingMode( Inputs.ProfileData data )
        {
            base.DisableSnappingMode( data );
            if( IsCreating )
            {
                DisableSnappingInCreation();
            }
            else
            {
                DisableSnappingOutCreation();
            }
        }
        #endregion

        #region Edit Center

        /// <summary>
        /// Pushes typed center values onto the preview's center handle, but only while a preview
        /// exists and both coordinates are known.
        /// </summary>
        void ReviseVisualCenter()
        {
            if( !IsCreating || Visual == null )
                return;

            if( !_centerX.HasValue || !_centerY.HasValue )
                return;

            var h = Visual.Handles.GetHandle( GeometryBuilders.Conics.CircleHandleProperty.Center );
            var c = new Point2d( _centerX.Value, _centerY.Value );
            h.InvokeVisualMutator( c );
        }

        /// <summary>
        /// Blank input counts as 0, and text that fails to parse leaves the field unchanged;
        /// InitialCreationPoint moves only once both coordinates exist.
        /// </summary>
        public string CenterX
        {
            get { return !_centerX.HasValue ? "" : _centerX.Value.ToString( CultureInfo.InvariantCulture ); }
            set
            {
                if( string.IsNullOrWhiteSpace( value ) )
                    value = "0";

                double parsedX;
                if( double.TryParse( value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out parsedX ) )
                {
                    _centerX = parsedX;
                    RaisePropertyChanged( () => CenterX );
                    if( _centerX.HasValue && _centerY.HasValue )
                    {
                        InitialCreationPoint = new Point2d( _centerX.Value, _centerY.Value );
                    }
                    ReviseVisualCenter();
                }
                // Outside a creation, setting X starts one at the typed center, with a missing
                // coordinate taken as 0; X of 5 with no Y yet starts at (5,0).
                if( !IsCreating )
                    EnterCreation( new Point2d( _centerX ?? 0, _centerY ?? 0 ) );
            }
        }

        /// <summary>
        /// Parsed the same way as CenterX, but setting Y on its own does not start a creation.
        /// </summary>
        public string CenterY
        {
            get { return !_centerY.HasValue ? "" : _centerY.Value.ToString( CultureInfo.InvariantCulture ); }
            set
            {
                if( string.IsNullOrWhiteSpace( value ) )
                    value = "0";

                double parsedY;
                if( double.TryParse( value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out parsedY ) )
                {
                    _centerY = parsedY;
                    RaisePropertyChanged( () => CenterY );
                    if( _centerX.HasValue && _centerY.HasValue )
                    {
                        InitialCreationPoint = new Point2d( _centerX.Value, _centerY.Value );
                    }
                    ReviseVisualCenter();
                }
            }
        }

        #endregion

        #region Edit Radius

        /// <summary>
        /// Moves the radius handle to the point one radius to the right of the center, so it needs
        /// the radius and both coordinates.
        /// </summary>
        void ReviseVisualRadius()
        {
            if( !IsCreating || Visual == null )
                return;

            if( !_radius.HasValue || !_centerX.HasValue || !_centerY.HasValue )
                return;

            var radiusPoint = new Point2d( _centerX.Value + _radius.Value, _centerY.Value );
            var h = Visual.Handles.GetHandle( GeometryBuilders.Conics.CircleHandleProperty.Radius );
            h.InvokeVisualMutator( radiusPoint );
        }

        /// <summary>
        /// Empty text clears the field. Any parsed number, zero or negative included, is stored
        /// here and rejected only later by GetRadius or ExitCreation.
        /// </summary>
        public string Radius
        {
            get { return !_radius.HasValue ? "" : _radius.Value.ToString( CultureInfo.InvariantCulture ); }
            set
            {
                if( string.IsNullOrEmpty( value ) )
                {
                    _radius = null;
                    return;
                }

                double parsedRadius;
                if( double.TryParse( value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out parsedRadius ) )
                {
                    _radius = parsedRadius;
                    RaisePropertyChanged( () => Radius );
                    RaisePropertyChanged( () => Diameter );
                    ReviseVisualRadius();
                }
            }
        }

        /// <summary>
        /// Shows twice the stored radius and halves typed values: entering 10 stores radius 5,
        /// which the Radius box then shows.
        /// </summary>
        public string Diameter
        {
            get { return !_radius.HasValue ? "" : (2 * _radius.Value).ToString( CultureInfo.InvariantCulture ); }
            set
            {
                if( string.IsNullOrEmpty( value ) )
                {
                    _radius = null;
                    return;
                }

                double parsedDiameter;
                if( double.TryParse( value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out parsedDiameter ) )
                {
                    _radius = parsedDiameter / 2;
                    RaisePropertyChanged( () => Radius );
                    RaisePropertyChanged( () => Diameter );
                    ReviseVisualRadius();
                }
            }
        }

        /// <summary>
        /// The radius box is editable only during a creation, with no snapping active and at least
        /// one interactable selected; the methods above raise this after each change to those
        /// conditions.
        /// </summary>
        public bool IsRadiusEnabled
        {
            get
            {
                return SnappingScheme == SnappingScheme.None && Host.Visuals.SelectedInteractable.Any() && IsCreating;
            }
        }

        #endregion

        #region Keyboard Control

        protected override void KeyDown( KeyEventArgs e )
        {
            // Escape cancels with no profile data and Return accepts; other keys are left
            // unhandled.
            if( e.Key == Key.Escape )
            {
                Cancel( null );
                e.Handled = true;
            }
            else if( e.Key == Key.Return )
            {
                Accept();
                e.Handled = true;
            }
        }
        #endregion

        #region Accepting

        /// <summary>
        /// Accepting applies only while a creation is in progress.
        /// </summary>
        protected override bool CanAccept()
        {
            return IsCreating;
        }

        protected override void Accept()
        {
            var c = GetCenter();
            var r = GetRadius();
            // Creation goes ahead only with a complete center and a positive radius.
            if( c == null || r == null )
                return;

            ExitCreation( c.Value );
            // The reset of the radius text is queued on the dispatcher, so it runs after the
            // current input handling has finished.
            Host.Dispatcher.BeginInvoke( new Action( () =>
            {
                Radius = "";
                RaisePropertyChanged( () => IsRadiusEnabled );
            } ) );
        }
        #endregion
    }
}
