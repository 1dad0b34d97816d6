using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.GeometryBuilders;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Polygons.Polygon {
    /// <summary>
    /// Lets the user create a regular polygon from a center point and a length
    /// </summary>
    [Obfuscation(Exclude = true)]
    public sealed class Tool : CreationTool {
        #region constructors

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="host"></param>
        /// <param name="branch"></param>
        public Tool( IToolHost host, Branch branch )
            : base( host, branch ) {
            // initialize fields and their dependent properties from the save file
            var initialSettings = host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();
            if (initialSettings != null) {
                _sides = initialSettings.Sides;
                _length = initialSettings.Length;
                _lengthMode = initialSettings.LengthMode;
            }

            // Handle cursors on existing visuals are cleared while this tool is active and
            // restored in Cleanup.
            ClearHandleCursors( true );
        }
        #endregion

        #region state

        private int _sides = 8;
        private double _length = 1.0;
        private PolygonLengthMode _lengthMode = PolygonLengthMode.CenterToSide;

        private EntityVisual _previewVisual;
        private System.Windows.Shapes.Shape _centerShape;
        
        private ToolPanelView _view;

        #endregion

        #region tool

        /// <summary>
        /// The tool name
        /// </summary>
        public override string Name {
            get { return Resources.PolygonCreationTool; }
        }

        /// <summary>
        /// The tool description
        /// </summary>
        public override string Description {
            get { return Resources.PolygonCreationToolDescription; }
        }

        /// <summary>
        /// The type of entity this tool creates
        /// </summary>
        public override Type ElementType {
            get { return typeof( PolyEntity ); }
        }

        /// <summary>
        /// The view
        /// </summary>
        public override object View {
            get { return _view ?? ( _view = new ToolPanelView {
                                                                     DataContext = this
                                                                } ); }
        }

        /// <summary>
        /// Identifier for the icon associated with this tool.
        /// </summary>
        public override string ImageName {
            get { return "Polygon"; }
        }

        /// <summary>
        /// Cleanup
        /// </summary>
        public override void Cleanup() {
            // Each value is written back only when its matching Update flag is set; with no stored
            // settings nothing is saved.
            var toolSettings = Host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();
            if (toolSettings != null) {
                if (toolSettings.SidesUpdate) {
                    toolSettings.Sides = _sides;
                }
                if (toolSettings.LengthUpdate) {
                    toolSettings.Length = Length;
                }
                if (toolSettings.LengthModeUpdate) {
                    toolSettings.LengthMode = _lengthMode;
                }
                Host.EditingSource.SettingsSource.Save();
            }

            ClearHandleCursors( false );

            base.Cleanup();
        }

        private void ClearHandleCursors( bool isCleared ) {
            foreach (var visual in Host.Visuals.Interactable) {
                if (isCleared)
                    visual.SetHandleCursors( null );
                else
                    visual.RestoreHandleCursors();
            }
        }

        /// <summary>
        /// Get the datasource for a point path
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        protected override CreationSource GetSource( IEnumerable<Point2d> points ) {
            ValidateSides();
            // An unset center coordinate falls back to 0. Sides are clamped first so PolygonSource
            // never sees fewer than 3 or more than 360.
            return new PolygonSource( GetLayer(), new Point2d( _centerX ?? 0, _centerY ?? 0 ), _sides, _length, _lengthMode );
        }

        /// <summary>
        /// Get the radius of the polygon depending on what the given length represents
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        private static double GetRadiusFromLengthMode( PolygonSource source ) {
            // Every length mode is reduced to the circumradius; for a square (n = 4) the exterior
            // angle is PI / 2.
            var exteriorAngle = 2.0 * Math.PI / source.NumberOfSides;  // Exterior angle of an n-gon is 2 * PI / n
            switch ( source.LengthMode ) {
                case PolygonLengthMode.SideLength:
                    // Law of sines on the triangle of two radii and one side: the side faces the
                    // exterior angle and each radius faces (PI - exterior) / 2. A square with side
                    // 1 gives sin(PI/4) / sin(PI/2), about 0.707.
                    return source.Length * Math.Sin( ( Math.PI - exteriorAngle ) / 2.0 ) / Math.Sin( exteriorAngle );
                case PolygonLengthMode.CenterToSide:
                    // The apothem and half a side form the legs of a right triangle whose
                    // hypotenuse is the radius. A square with apothem 1 gives (1, 1), so a radius
                    // of about 1.414.
                    var apothemVector = new Point2d(source.Length, source.Length * Math.Tan( exteriorAngle / 2.0 ));
                    return apothemVector.Abs();
                case PolygonLengthMode.CenterToPoint:
                    return source.Length;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Make polyentity from the data given by the user
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        protected override Entity MakeEntity( object state ) {            
            var source = (PolygonSource)state;

            var rawPoints = new List<Point2d>();
            var inRadius = GetRadiusFromLengthMode(source);

            // The loop runs to NumberOfSides inclusive, so the last point repeats the first and
            // closes the outline; an octagon yields 9 points.
            for (var i = 0; i <= source.NumberOfSides; i++) {
                var angle = i / (double)source.NumberOfSides * 2.0 * Math.PI;
                rawPoints.Add( new Point2d( Math.Cos( angle ) * inRadius, Math.Sin( angle ) * inRadius ) );
            }

            // We need the line that will be aligned and sent to the back
            // For even sided polygons, it will be the last line drawn from the points
            // For odd sided polygons, it will be the first line (due to skewing) drawn pointing to the top of the screen
            var angleToAlignToFirstLine = source.NumberOfSides % 2 == 0
                                              ? (rawPoints.Last() - rawPoints[rawPoints.Count - 2]).Angle
                                              : Math.PI / 2.0;

            var transform = new Transform2d();
            transform.Rotate( angleToAlignToFirstLine );
            transform.Translate( source.Center );
            var transformResult = new Poly2d( rawPoints ).Transform( transform );

            return new PolyEntity( source.Layer, new List<Layer>().AsReadOnly(), (Poly2d)transformResult.Result, null, new DynamicEntityCollection().AsReadOnly() );
        }

        /// <summary>
        /// Generate the drawing points for the polygon creation tool
        /// </summary>
        protected override IEnumerable<Point2d> GetCreationPoints() {
            yield return InitialCreationPoint;
        }

        /// <summary>
        /// Clear the preview from the host
        /// </summary>
        protected override void ClearPreview() {
            if ( _previewVisual != null )
                Host.RemovePreview( _previewVisual );
            if ( _centerShape != null )
                Host.RemoveCanvasOverlay( _centerShape );

            _previewVisual = null;
            _centerShape = null;
        }

        /// <summary>
        /// Pop the preview
        /// </summary>
        protected override void CancelOperation() {
            base.CancelOperation();
            ClearPreview();
        }

        /// <summary>
        /// Rebuild the polygon and center shape to display
        /// </summary>
        private void RebuildPreview() {
            // The old preview and center marker are always removed first, so a rebuild never
            // stacks visuals on the canvas.
            ClearPreview();
            if ( !IsCreating ) 
                return;

            // These bounds match ValidateSides and AddSides/RemoveSides; out of range, the preview
            // stays cleared rather than drawing a degenerate shape.
            if (_sides < 3 || _sides > 360)
                return;
            // A length below 0.001 would collapse the polygon onto its center, so nothing is
            // previewed.
            if (_length < 0.001)
                return;

            var source = (PolygonSource)GetSource(null);
            var entity = MakeEntity(source);

            _previewVisual = Host.AddPreview( entity, true );
            _centerShape = GeometryHandleBuilder.MakeRectangleShape( GeometryHandle.DefaultSize, source.Center, Host, 
                                                                        "StartHandleFillBrush", "StartHandleStrokeBrush" );
            Host.CanvasManager.UpdateShapeDisplay( _centerShape, GeometryHandle.DefaultSize.Width, GeometryHandle.DefaultSize.Height );
            Host.AddCanvasOverlay( _centerShape );
        }

        /// <summary>
        /// Adjust the set amount of sides if needed
        /// </summary>
        private void ValidateSides() {
            if (_sides < 3)
                Sides = 3;
            if (_sides > 360)
                Sides = 360;
        }

        /// <summary>
        /// Set the first point for the polygon drawing
        /// </summary>
        /// <param name="point"></param>
        protected override void EnterCreation( Point2d point ) {
            InitialCreationPoint = point;
            LastCreatedPoint = point;
            SetCenter( point );
            ValidateSides();

            Host.DeselectAll();
            Host.ValidateProcessTool( ElementType );
            if ( SnappingScheme == SnappingScheme.Handle ) {
                Host.SetViewCursor( Cursors.Cross );
            }
            IsCreating = true;
        }

        /// <summary>
        /// Add the created entity to the host
        /// </summary>
        /// <param name="state"></param>
        /// <param name="entity"></param>
        protected override void AddToHost( object state, Entity entity ) {
            Host.AddVisual( entity, true, true ).SetHandleCursors( null );

            ResetSnappingHandles();
            Host.FocusView();
        }

        /// <summary>
        /// Adding the set polygon to the pattern
        /// </summary>
        /// <param name="point"></param>
        protected override void ExitCreation( Point2d point ) {
            base.ExitCreation(point);
            ClearPreview();

            // The tiny-length check runs after ClearPreview so the preview is gone even when no
            // polygon gets created.
            if (_length < 0.001)
                return;

            var source = (PolygonSource)GetSource(null);

            // Record and Stop bracket the add so the creation undoes as one step under the
            // CreatedPolygonElement label.
            Host.UndoRedo.Record();
            Host.PatternManager.Add( source, MakeEntity, AddToHost, true );
            Host.UndoRedo.Stop( Resources.CreatedPolygonElement );

            // Selection change is posted to the dispatcher so it runs after the add has finished
            // processing.
            Host.Dispatcher.BeginInvoke( (Action)Host.OnSelectedChanged );
        }

        public override void Focus() {
            base.Focus();
            if (IsCreating) {
                // _view is created lazily by the View getter, so it must have been read before
                // Focus is called.
                _view.SidesTextBox.Focus();
            } else {
                _view.CenterXTextBox.Focus();
            }
        }

        /// <summary>
        /// Cancel for center movement
        /// </summary>
        /// <param name="data"></param>
        public override void Cancel( ProfileData data ) {
            // With exactly one selected visual, cancelling puts the center back at the last
            // mutation point.
            if ( Host.Visuals.SelectedInteractable.Count() == 1 ) {
                SetCenter( GetLastMutationPoint() );
            }
            ClearPreview();

            base.Cancel( data );
        }

        /// <summary>
        /// No mutation handles
        /// </summary>
        protected override IEnumerable<GeometryHandle> MutationHandles {
            get { yield break; }
        }

        /// <summary>
        /// Override visual translator to get distance from center
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        protected override bool ForceVisualMutation( System.Windows.Point point ) {
            var result = base.ForceVisualMutation( point );

            var canvasPoint = Host.CanvasManager.GetPosition( point );
            // Dragging always sets the length as distance from the first click, whatever the
            // length mode, so the same drag gives a different polygon in each mode.
            _length = ( canvasPoint - InitialCreationPoint ).Abs();
            RaisePropertyChanged( () => Length );
            RebuildPreview();

            return result;
        }

        /// <summary>
        /// Force snap
        /// </summary>
        protected override bool SnapHandle() {
            if ( SnappingScheme != SnappingScheme.Handle )
                return false;

            base.SnapHandle();
            RebuildPreview();
            return true;
        }

        /// <summary>
        /// Manually set the center of the polygon
        /// </summary>
        /// <param name="point"></param>
        private void SetCenter( Point2d point ) {
            _centerX = point.X;
            _centerY = point.Y;
            RaisePropertyChanged( () => CenterX );
            RaisePropertyChanged( () => CenterY );
        }

        /// <summary>
        /// Track the position for the center tracker
        /// </summary>
        /// <param name="data"></param>
        protected override void TrackPosition( ProfileData data ) {
            base.TrackPosition( data );
            // While idle with nothing selected, the center fields follow the pointer so the panel
            // shows where a click would land.
            if ( !IsCreating && !Host.Visuals.SelectedInteractable.Any() ) {
                SetCenter( GetLastMutationPoint() );
            }
        }

        #region KeyboardInputs

        private enum LastTextBoxFocused {
            X,
            Y,
            Length,
            Sides
        }

        private void StartKeyNavigation() {
            // Key navigation starts only when both center fields parse as numbers.
            if ( !HasCenter )
                return;

            EnterCreation( new Point2d( CenterX.AsDouble(), CenterY.AsDouble() ) );
            RebuildPreview();
            _view.SidesTextBox.Focus();
        }

        private void EndKeyNavigation() {
            Accept();
        }

        /// <summary>
        /// Navigate the focus between textboxes, with shift moving it in the opposite direction
        /// </summary>
        /// <param name="lastBox"></param>
        private void Navigate( LastTextBoxFocused lastBox ) {
            // With shift held, focus moves back one box; the X box has nothing before it, so it
            // stays put.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) {
                switch (lastBox) {
                    case LastTextBoxFocused.X:
                        break;
                    case LastTextBoxFocused.Y:
                        _view.CenterXTextBox.Focus();
                        break;
                    case LastTextBoxFocused.Sides:
                        _view.CenterYTextBox.Focus();
                        break;
                    case LastTextBoxFocused.Length:
                        _view.SidesTextBox.Focus();
                        break;                    
                    default:
                        throw new ArgumentOutOfRangeException( "lastBox" );
                }
            } else {
                switch (lastBox) {
                    case LastTextBoxFocused.X:
                    case LastTextBoxFocused.Y:
                        // Entering a center coordinate starts creation once; further edits while
                        // creating only move the preview.
                        if (!IsCreating) {
                            StartKeyNavigation();
                        }
                        break;
                    case LastTextBoxFocused.Sides:
                        break;
                    case LastTextBoxFocused.Length:
                        // Committing the length finishes the polygon, but only during creation.
                        if (IsCreating) {
                            EndKeyNavigation();
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("lastBox");
                }
            }
        }

        /// <summary>
        /// Handle keydown events.
        /// </summary>
        /// <param name="e">The event argumnets.</param>
        protected override void KeyDown(KeyEventArgs e) {
            switch (e.Key) {
                case Key.Return:
                    EndKeyNavigation();
                    e.Handled = true;
                    break;
                case Key.Escape:
                    Cancel(null);
                    e.Handled = true;
                    break;
            }
        }
        
        /// <summary>
        /// Getting profiles by id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override IEnumerable<Profile> GetProfiles( string id ) {

            foreach ( var profile in base.GetProfiles( id ) ) {
                yield return profile;
            }
            if ( id == AddSidesId ) {
                // Each key is registered twice, once per value of the last flag, so both variants
                // trigger the action.
                yield return new KeyProfile( AddSidesId, Key.Add, KeyState.Down, true );
                yield return new KeyProfile( AddSidesId, Key.Add, KeyState.Down, false );
            }
            if ( id == RemoveSidesId ) {
                yield return new KeyProfile( RemoveSidesId, Key.Subtract, KeyState.Down, true );
                yield return new KeyProfile( RemoveSidesId, Key.Subtract, KeyState.Down, false );
            }
        }

        /// <summary>
        /// Adding a number of sides the the shape
        /// </summary>
        /// <param name="data"></param>
        private void AddSides( ProfileData data) {
            var newSideCount = _sides + 1;
            // Out-of-range steps are dropped rather than clamped, keeping Sides within 3 to 360.
            if ( newSideCount > 360 ) return;

            Sides = newSideCount;
        }

        /// <summary>
        /// Removing a number of sides the the shape
        /// </summary>
        /// <param name="data"></param>
        private void RemoveSides( ProfileData data ) {
            var newSideCount = _sides - 1;
            if ( newSideCount < 3 ) return;

            Sides = newSideCount;
        }


        /// <summary>
        /// Getting actions based on profile ids
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override Action<ProfileData> GetAction( string id ) {
            if ( id == AddSidesId ) return AddSides;
            if ( id == RemoveSidesId )
                return RemoveSides;

            return base.GetAction( id );
        }

        public override IEnumerable<string> ActionIds {
            get {
                foreach (var actionId in base.ActionIds) {
                    yield return actionId;
                }
                yield return AddSidesId;
                yield return RemoveSidesId;
            }
        }

        protected override void OnCloseRequested(CloseToolEventArgs e) {
            // A close request during creation only cancels the polygon; the tool stays open until
            // a second request.
            if (IsCreating) {
                Cancel( null );
            } else {
                base.OnCloseRequested( e );
            }
        }

        #endregion

        #endregion

        #region bindings

        private bool HasCenter {
            get { return CenterX.IsDouble() && CenterY.IsDouble(); }
        }

        private double? _centerX;
        /// <summary>
        /// The X value of the starting point of the polygon
        /// </summary>
        public string CenterX {
            get { return _centerX.HasValue ? _centerX.Value.ToString( CultureInfo.InvariantCulture ) : ""; }
            set {
                // Clearing the box drops the value without raising change or rebuilding;
                // unparsable text is ignored and keeps the previous value.
                if ( string.IsNullOrEmpty( value ) ) {
                    _centerX = null;
                    return;
                }
                double newValue;
                // TryParse reads the invariant culture first, matching the getter, and falls back
                // to the current culture for text typed in the local format.
                if ( double.TryParse( value, NumberStyles.Float, CultureInfo.InvariantCulture, out newValue ) || double.TryParse( value, out newValue ) ) {
                    _centerX = newValue;
                    RaisePropertyChanged( () => CenterX );
                    RebuildPreview();
                    Navigate(LastTextBoxFocused.X);
                }
            }
        }

        private double? _centerY;
        /// <summary>
        /// The Y value of the starting point of the polygon
        /// </summary>
        public string CenterY {
            get { return _centerY.HasValue ? _centerY.Value.ToString( CultureInfo.InvariantCulture ) : ""; }
            set {
                if ( string.IsNullOrEmpty( value ) ) {
                    _centerY = null;
                    return;
                }
                double newValue;
                if ( double.TryParse( value, NumberStyles.Float, CultureInfo.InvariantCulture, out newValue ) || double.TryParse( value, out newValue ) ) {
                    _centerY = newValue;
                    RaisePropertyChanged( () => CenterY );
                    RebuildPreview();
                    Navigate(LastTextBoxFocused.Y);
                }
            }
        }

        /// <summary>
        /// The amount of sides on the polygon
        /// </summary>
        public int Sides {
            get { return _sides; }
            set {
                // Navigate runs on every assignment, including clamping inside ValidateSides.
                Set( () => Sides, ref _sides, value );
                RebuildPreview();
                Navigate(LastTextBoxFocused.Sides);
            }
        }

        /// <summary>
        /// The length of the polygon, read according to the length mode
        /// </summary>
        public double Length {
            get { return _length; }
            set {
                Set( () => Length, ref _length, value );
                RebuildPreview();
                Navigate(LastTextBoxFocused.Length);
            }
        }

        private double? _cornerRadius;
        /// <summary>
        /// Selecting the chamfer in the corners
        /// </summary>
        public string CornerRadius {
            get { return _cornerRadius.HasValue ? _cornerRadius.Value.ToString(CultureInfo.InvariantCulture) : ""; }
            set {
                if (string.IsNullOrEmpty(value)) {
                    _cornerRadius = null;
                    return;
                }
                double newValue;
                if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out newValue) || double.TryParse(value, out newValue)) {
                    _cornerRadius = newValue;
                    RaisePropertyChanged(() => CornerRadius);
                    RebuildPreview();
                }
            }
        }

        /// <summary>
        /// Enum for the mode from the length must be read
        /// </summary>
        public PolygonLengthMode LengthMode {
            get { return _lengthMode; }
            set {
                Set( () => LengthMode, ref _lengthMode, value );
                RebuildPreview();
            }
        }

        /// <summary>
        /// Can we accept the current direction of movement as an end point
        /// </summary>
        /// <returns></returns>
        protected override bool CanAccept() {
            return IsCreating;
        }

        /// <summary>
        /// Accept the current direction of movement as an end point
        /// </summary>
        protected override void Accept() {
            if ( !IsCreating ) return;
            // Finishes at the last canvas point; ExitCreation builds the polygon from the stored
            // center and length, not from this point.
            ExitCreation( LastCanvasPoint );
        }
        #endregion

        public static readonly string AddSidesId = "AddSides";
        public static readonly string RemoveSidesId = "RemoveSides";
    }
}
