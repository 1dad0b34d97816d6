namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Notches.Single
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Reflection;
  using System.Windows;
  using System.Windows.Input;
  using System.Windows.Shapes;
  using Quaneren.Core;
  using Quaneren.Core.Entities;
  using Quaneren.Core.Entities.Notches;
  using Position = Quaneren.Core.Entities.Notches.Position;
  using Quaneren.Core.Mathematics;
  using Quaneren.Presentation.Core.GeometryBuilders;
  using Quaneren.Presentation.Core.GeometryBuilders.Notches;
  using Quaneren.Presentation.Core.Inputs;
  using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
  using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
  using Quaneren.Presentation.Core.PatternEditing.DataSources;
  using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
  using Quaneren.Presentation.Core.Properties;
  using Quaneren.Presentation.Core.VisualModel;
  using GalaSoft.MvvmLight.CommandWpf;


  /// <summary>
  /// Provides a tool to add notches to an existing pattern.
  /// </summary>
  [Obfuscation(Exclude = true)]
  public sealed class Tool : ToolBase
  {


    #region Constants

    
    /// <summary>
    /// Represents the input id for positions tracked for handle updates.
    /// </summary>
    public static readonly string PositionTrackingId = "PositionTracking";


    /// <summary>
    /// Represents the input id for adding to the segment.
    /// </summary>
    public static readonly string AddId = "Add";


    #endregion
    #region Fields


    /// <summary>
    /// The shape that previews the notch on the canvas.
    /// </summary>
    private Shape _previewShape;


    /// <summary>
    /// The view for the tool panel.
    /// </summary>
    private ToolPanelView _view;


    /// <summary>
    /// Contains the last tracked position.
    /// </summary>
    private Point _lastTrackedPosition = new Point( Double.MaxValue, Double.MaxValue );


    /// <summary>
    /// Contains the last clicked position.
    /// </summary>
    private Point _lastClickedPosition = new Point( Double.MaxValue, Double.MaxValue );


    /// <summary>
    /// Contains the length of the selected entity.
    /// </summary>
    private Double _elementLength;


    #endregion
    #region Lifetime


    /// <summary>
    /// Initializes a new instance of the <see cref="Tool"/> class.
    /// </summary>
    /// <param name="host">
    /// The host for this tool
    /// </param>
    /// <param name="branch">
    /// The host branch to service
    /// </param>
    public Tool( IToolHost host, Branch branch ): base( host, branch )
    {
      // When everything is deselected, the stored length drops to zero, which stops click and
      // hover positioning until a new element is picked.
      InitializeBehavior( new DeselectAll( host, OnDeselectAll ) );


      // Unsubscribed in Cleanup; without that, the shared settings would keep this tool alive.
      Settings.SelectedDistanceUnitsChanged += Settings_SelectedDistanceUnitsChanged;


      // Update element length and de-select other selected elements
      var selected = Host.Visuals.SelectedInteractable.LastOrDefault();
      // Only the last selected element stays selected, and its arc length becomes the basis for
      // distance limits and conversions.
      var selectedEntity = selected?.Entity as ContinuousEntity;
      if ( selectedEntity != null )
      {
        _elementLength = selectedEntity.GetArcLength();
        Host.DeselectAllExcept( selected );
      }
    }


    #endregion
    #region Metadata


    /// <summary>
    /// Gets the friendly name of the tool.
    /// </summary>
    public override string Name
    {
      get { return Resources.SingleNotchTool; }
    }


    /// <summary>
    /// Gets the description for the tool for display.
    /// </summary>
    public override string Description
    {
      get { return Resources.SingleNotchToolDescription; }
    }


    /// <summary>
    /// Gets the view to provide for the controls, or <c>null</c> for
    /// no additional controls.
    /// </summary>
    public override Object View
    {
      // Built on first access and kept afterwards; Focus and ShowPreview read the view field and
      // assume this getter has already run.
      get { return _view ?? (_view = new ToolPanelView { DataContext = this }); }
    }


    /// <summary>
    /// Gets the name of the embedded resource that will be used as the icon for this tool.
    /// </summary>
    public override string ImageName
    {
      get { return "Notch"; }
    }


    #endregion


    #region Events


    /// <summary>
    /// Occurs when a request to deselect all items is made.
    /// </summary>
    private void OnDeselectAll()
    {
      ElementLength = 0.0;
    }
    #endregion


    #region Notch


    /// <summary>
    /// Sets the position of the notch to reflect the updated location.
    /// </summary>
    /// <param name="position">
    /// The new position value.
    /// </param>
    protected override void SetNotchPosition( Position position )
    {
      base.SetNotchPosition( position );
      // Placement and distance may both have changed, so every property bound to them is
      // refreshed.
      RaisePropertyChanged( () => IsFromStart );
      RaisePropertyChanged( () => IsFromMiddle );
      RaisePropertyChanged( () => IsFromEnd );
      RaisePropertyChanged( () => Distance );
    }
    #endregion


    #region Preview


    /// <summary>
    /// Called to destroy the preview representations created of the current tool state.
    /// </summary>
    protected override void ClearPreview()
    {
      if ( _previewShape != null )
      {
        // The field is not cleared, so removing the overlay again later is harmless only if the
        // host's removal is.
        Host.RemoveCanvasOverlay( _previewShape );
      }
    }


    /// <summary>
    /// Builds the preview representation of the tool from its current input values.
    /// </summary>
    private void BuildPreview()
    {
      ClearPreview();


      if ( Host.Visuals.Selected.Count == 0 )
      {
        return;
      }


      var entity = Host.Visuals.Selected.First().Entity as ContinuousEntity;
      if ( entity == null )
      {
        return;
      }


      BuildPreview( entity );
    }


    /// <summary>
    /// Builds the preview representation of the tool from its current input values.
    /// </summary>
    /// <param name="entity">
    /// The geometry to add to.
    /// </param>
    private void BuildPreview( ContinuousEntity entity )
    {
      ClearPreview();


      // Update selected layer if entity was clicked first
      var selectedLayer = Host.EditingSource.ToolMap.GetLayer( Settings.SelectedTool );
      // Brings the notch's layer in line with the layer mapped to the selected tool; this runs
      // before the shape is built so the preview uses that layer.
      if ( selectedLayer != null && ObjectExtensions.References( selectedLayer, Notch.Layer ) == false )
      {
        Notch = Notch.WithLayer( selectedLayer );
      }


      _previewShape = GeometryBuilder.BuildDynamicEntity( entity, Notch, (IToolMapSource)Host );
      // The preview must not take pointer hits; otherwise it would block hit tests on the element
      // beneath it.
      _previewShape.IsHitTestVisible = false;

      var strokeThicknessBinding = Host.CanvasManager.MakeZoomThicknessBinding();

      _previewShape.Stroke = Settings.SelectedToolBrush;
      // The stroke thickness follows the zoom, so the preview line keeps the same width on screen.
      _previewShape.SetBinding( Shape.StrokeThicknessProperty, strokeThicknessBinding );
      
      Host.AddCanvasOverlay( _previewShape );
    }
    #endregion


    /// <summary>
    /// Sets the proper location to add a notch by canvas region.
    /// </summary>
    /// <param name="entity">
    /// The notched entity.
    /// </param>
    /// <param name="point">
    /// The clicked point.
    /// </param>
    private void SetNotchByRegion( ContinuousEntity entity, Point point )
    {
      // A zero length means nothing is selected, and it cannot be wrapped in PositiveDouble, so
      // positioning is skipped.
      if ( _elementLength <= 0.0 )
      {
        return;
      }


      var clickPoint = Host.CanvasManager.GetPosition( point );
      var distance = NotchHandleBuilder.GetDistance( entity, clickPoint );
      // The current placement and units are kept, and the distance along the outline is recast
      // into them.
      var position = Notch.Position.MinimumPosition( new PositiveDouble( _elementLength ), new NonnegativeDouble( distance ) );


      SetNotchPosition( position );
    }


    #region Inputs

    
    /// <summary>
    /// Called when the position of the tracked pointer position has updated.
    /// </summary>
    /// <param name="data">
    /// The profile data for the state.
    /// </param>
    private void TrackPosition( ProfileData data )
    {
      // The preview is cleared on every move, so it disappears as soon as the pointer leaves the
      // element.
      ClearPreview();


      var element = Host.Visuals.SelectedInteractable.FirstOrDefault();
      if ( element == null )
      {
        return;
      }

      var position = Host.TrackedPosition;
      // Repeated events at the same point are ignored to avoid rebuilding the same preview.
      if ( position == _lastTrackedPosition )
      {
        return;
      }
      _lastTrackedPosition = position;

      // Twice the host tolerance lets the pointer snap to the outline from a little further away
      // than a normal hit.
      var hitTest = element.HitTest( Host.CanvasManager, position, Host.HitTestTolerance * 2.0 );
      if ( hitTest != VisualHitTestResult.Success )
      {
        return;
      }


      var entity = element.Entity as ContinuousEntity;
      if ( entity == null )
      {
        return;
      }


      SetNotchByRegion( entity, position );
      BuildPreview( entity );
    }


    /// <summary>
    /// Called when the user clicks the pointer while tracking selections.
    /// </summary>
    /// <param name="point">
    /// The point clicked on the canvas.
    /// </param>
    private void TryToggleSelection( Point point )
    {
      var match = FasterHitTestVisual( point );
      var entity = match?.Entity as ContinuousEntity;
      if ( entity == null )
      {
        return;
      }


      // The length is updated even when the element is already selected, so limits follow the
      // clicked element.
      ElementLength = entity.GetArcLength();
      if ( match.IsSelected )
      {
        return;
      }

      match.IsSelected = true;
      Host.DeselectAllExcept( match );


      // Resetting the last point makes the call below bypass the same-point check and draw the
      // preview at once. It passes null because TrackPosition does not read its data.
      _lastTrackedPosition = new Point( Double.MaxValue, Double.MaxValue );
      TrackPosition( null );
    }


    /// <summary>
    /// Called when the user clicks the pointer to add a notch to the pattern.
    /// </summary>
    /// <param name="data">
    /// The profile data for the state.
    /// </param>
    private void Add( ProfileData data )
    {
      var point = Host.ClickedPoint;


      // Automatically add to the match
      var match = Host.Visuals.SelectedInteractable.FirstOrDefault();
      var entity = match?.Entity as ContinuousEntity;
      if ( entity != null )
      {
        var matchResult = match.HitTest( Host.CanvasManager, point, Host.HitTestTolerance * 2.0 );
        if ( matchResult == VisualHitTestResult.Success )
        {
          // Clicking twice on the same point adds only one notch.
          if ( point == _lastClickedPosition )
          {
            return;
          }

          _lastClickedPosition = point;

          SetNotchByRegion( entity, point );



          Accept();


          return;
        }
      }


      // A click that misses the selected element instead tries to select whatever lies under the
      // pointer.
      TryToggleSelection( point );
    }

    
    /// <summary>
    /// Called to perform an action that results from a finished input event.
    /// </summary>
    /// <param name="id">
    /// The id of the input event.
    /// </param>
    /// <returns>
    /// An <see cref="Action{ProfileData}"/> containing the action to perform.
    /// </returns>
    public override System.Action<ProfileData> GetAction( string id )
    {
      if ( id == PositionTrackingId )
      {
        return TrackPosition;
      }
      if ( id == AddId )
      {
        return Add;
      }

      return base.GetAction( id );
    }


    /// <summary>
    /// Called to set focus from the host to the associated tool.
    /// </summary>
    public override void Focus()
    {
      // Percent units show a separate text box, so focus goes to whichever box is on screen.
      if ( IsNotchDistanceUnitsPercent )
      {
        _view.DistanceTextBox2.Focus();
      }
      else
      {
        _view.DistanceTextBox.Focus();
      }
    }
    #endregion


    #region Accept


    /// <summary>
    /// Called to accept the action that is performed by this tool at the current state.
    /// </summary>
    protected override void Accept()
    {
      var visual = Host.Visuals.SelectedInteractable.FirstOrDefault();
      if ( visual == null )
      {
        return;
      }


      var layer = Host.EditingSource.ToolMap.GetLayer( Settings.SelectedTool );
      // The layer is set again at accept time because the tool map can change after the preview
      // was built.
      var notch = Notch.WithLayer( layer );

      var source = new NotchDistanceSource( visual, new[ ] { Distance }, notch );


      // Record and Stop bracket the replacement, so one undo step removes exactly this notch.
      Host.UndoRedo.Record();
      Host.PatternManager.Replace( visual.Entity, source, GetEntityWithNotches, AddToHost );
      Host.UndoRedo.Stop( Resources.NotchAddedDescription );


      base.Accept();
    }


    /// <summary>
    /// Called to determine if the action performed by the tool can be accepted.
    /// </summary>
    /// <returns>
    /// <c>true</c> if the action can be accepted; otherwise, <c>false</c>.
    /// </returns>
    protected override bool CanAccept()
    {
      var element = Host.Visuals.Selected.FirstOrDefault();
      return element != null && IsContinuous( element );
    }


    #endregion
    #region Properties


    /// <summary>
    /// Gets the visual element used to determine a notch position by distance.
    /// </summary>
    public Double ElementLength
    {
      get { return _elementLength; }
      set
      {
        Set( () => ElementLength, ref _elementLength, value );
        RaisePropertyChanged( () => ElementLengthInUnit );
      }
    }


    /// <summary>
    /// Gets the length in the notch position unit.
    /// </summary>
    public Double ElementLengthInUnit
    {
      get
      {
        // Fractional and Percentage are relative scales whose whole length is 1 or 100; only
        // Native uses the real length.
        switch ( Notch.Position.DistanceUnits )
        {
          case DistanceUnits.Native:
            return _elementLength;
          case DistanceUnits.Fractional:
            return 1;
          case DistanceUnits.Percentage:
            return 100;
          default:
            throw new ArgumentOutOfRangeException();
        }
      }
    }


    /// <summary>
    /// Gets or sets a value indicating whether the selected Distance
    /// sets the relative location from the start of the selected element
    /// </summary>
    public Boolean IsFromStart
    {
      get { return Notch.Position.Placement == Placement.Start; }
      set
      {
        if ( value )
        {
          // The distance is converted so the notch stays at the same spot on the outline while its
          // placement changes. Example: 40 cm long, 10 from the end, becomes 30 from the start.
          var position = new Position(

            // Value of the distance
            ConvertToStartDistance( Notch.Position.Placement, _elementLength, Distance, Notch.Position.DistanceUnits ),

            // Indication of the distance markup
            Placement.Start,


            // Whether the given distance uses percentages or centimeters
            Notch.Position.DistanceUnits,


            // The side of the element the notch is placed on
            Notch.Position.Side,

            -1.0 );


          Notch = Notch.WithPosition( position );
          RaisePropertyChanged( () => Distance );
        }


        RaisePropertyChanged( () => IsFromStart );
      }
    }


    /// <summary>
    /// Gets or sets a value indicating whether the selected Distance
    /// sets the relative location from the middle of the selected element
    /// </summary>
    public Boolean IsFromMiddle
    {
      get { return Notch.Position.Placement == Placement.Middle; }
      set
      {
        if ( value )
        {
          var position = new Position(
            
            // Value of the distance
            ConvertToMiddletDistance( Notch.Position.Placement, _elementLength, Distance, Notch.Position.DistanceUnits ),

            // Indication of the distance markup
            Placement.Middle,


            // Whether the given distance uses percentages or centimeters
            Notch.Position.DistanceUnits,


            // The side of the element the notch is placed on
            Notch.Position.Side,

            -1.0 );


            // Example: 40 cm long, 30 from the start, becomes 10 from the middle.
            Notch = Notch.WithPosition( position );
          RaisePropertyChanged( () => Distance );
        }


        RaisePropertyChanged( () => IsFromMiddle );
      }
    }


    /// <summary>
    /// Gets or sets a value indicating whether the selected Distance
    /// sets the relative location from the end of the selected element
    /// </summary>
    public Boolean IsFromEnd
    {
      get { return Notch.Position.Placement == Placement.End; }
      set
      {
        if ( value )
        {
          var position = new Position(

            // Value of the distance
            ConvertToEndDistance( Notch.Position.Placement, _elementLength, Distance, Notch.Position.DistanceUnits ),

            // Indication of the distance markup
            Placement.End,


            // Whether the given distance uses percentages or centimeters
            Notch.Position.DistanceUnits,


            // The side of the element the notch is placed on
            Notch.Position.Side,

            -1.0 );


          // Example: 40 cm long, 5 from the middle, becomes 15 from the end.
          Notch = Notch.WithPosition( position );
          RaisePropertyChanged( () => Distance );
        }


        RaisePropertyChanged( () => IsFromEnd );
      }
    }


    /// <summary>
    /// Gets the minimum distance value in the current state of the notch.
    /// </summary>
    private Double GetMinimumDistance()
    {
      switch ( Notch.Position.Placement )
      {
        case Placement.Middle:
          switch ( Notch.Position.DistanceUnits )
          {
            case DistanceUnits.Native:
              // From the middle, a distance may run half the length to either side, so the lower
              // bound is negative.
              return -_elementLength / 2;
            case DistanceUnits.Fractional:
              return -0.50;
            case DistanceUnits.Percentage:
              return -50;
          }
          break;


        case Placement.Start:
        case Placement.End:
          return 0;

      }
      throw new NotSupportedException( "Notch placement not supported." );
    }


    /// <summary>
    /// Gets the maximum distance value in the current state of the notch.
    /// </summary>
    private Double GetMaximumDistance()
    {
      switch ( Notch.Position.Placement )
      {
        case Placement.Middle:
          switch ( Notch.Position.DistanceUnits )
          {
            case DistanceUnits.Native:
              return _elementLength / 2;
            case DistanceUnits.Fractional:
              return 0.5;
            case DistanceUnits.Percentage:
              return 50;
          }
          break;


        case Placement.Start:
        case Placement.End:
          switch ( Notch.Position.DistanceUnits )
          {
            case DistanceUnits.Native:
              return _elementLength;
            case DistanceUnits.Fractional:
              return 1;
            case DistanceUnits.Percentage:
              return 100;
          }
          break;
      }
      throw new NotSupportedException( "Notch placement not supported." );
    }


    /// <summary>
    /// Gets a value indicating whether the notch units are
    /// given in percent.
    /// </summary>
    public Boolean IsNotchDistanceUnitsPercent
    {
      get { return Settings.IsLocationAsPercentage; }
    }


    /// <summary>
    /// Gets or sets the relative distance that the notch will be placed relative
    /// to the selected geometry.
    /// </summary>
    public Double Distance
    {
      get { return Notch.Position.Distance; }
      set
      {
        // A value outside the range is dropped, but the change notice still fires so the bound
        // text box shows the stored distance again.
        if ( value >= GetMinimumDistance() && value <= GetMaximumDistance() )
        {
          Notch = Notch.WithPosition( Notch.Position.WithDistance( value ) );
        }


        RaisePropertyChanged( () => Distance );
      }
    }


    #endregion inputs


    #region Actions & Inputs


    /// <summary>
    /// Gets each input id that is applicable to the tool.
    /// </summary>
    public override IEnumerable<String> ActionIds
    {
      get
      {
        yield return PositionTrackingId;
        yield return AddId;


        foreach ( var action in base.ActionIds )
        {
          yield return action;
        }
      }
    }


    /// <summary>
    /// Gets each profile supported per action id.
    /// </summary>
    /// <param name="id">
    /// The action id being provided.
    /// </param>
    /// <returns>
    /// An <see cref="IEnumerable{T}"/> containing the profiles for the action.
    /// </returns>
    public override IEnumerable<Profile> GetProfiles( string id )
    {
      if ( id == PositionTrackingId )
      {
        yield return new MouseProfile( PositionTrackingId, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released );
      }

      if ( id == AddId )
      {
        // A notch is added on the press, not the release, of the mouse button.
        yield return new MouseProfile( AddId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released );
      }


      foreach ( var profile in base.GetProfiles( id ) )
      {
        yield return profile;
      }
    }
    #endregion
    #region Tool Commands


    /// <summary>
    /// The command showing the notch preview.
    /// </summary>    
    private RelayCommand _showPreviewCommand;


    /// <summary>
    /// Called to display the notch preview.
    /// </summary>
    private void ShowPreview()
    {
      // Focus moves to the button first, so a pending edit in a distance box is committed before
      // the preview reads Distance.
      _view.AddNotchButton.Focus();
      BuildPreview();
    }

    /// <summary>
    /// Provides the command to display the notch preview.
    /// </summary>
    public RelayCommand ShowPreviewCommand
    {
      get { return _showPreviewCommand ?? ( _showPreviewCommand = new RelayCommand( ShowPreview ) ); }
    }



    /// <summary>
    /// The command hiding the notch preview.
    /// </summary>    
    private RelayCommand _hidePreviewCommand;


    /// <summary>
    /// Called to hide the notch preview.
    /// </summary>
    private void HidePreview()
    {
      ClearPreview();
      // Returns keyboard focus to the canvas after the preview is removed.
      Host.FocusView();
    }

    /// <summary>
    /// Provides the command to hide the notch preview.
    /// </summary>
    public RelayCommand HidePreviewCommand
    {
      get { return _hidePreviewCommand ?? ( _hidePreviewCommand = new RelayCommand( HidePreview ) ); }
    }
    #endregion


    /// <summary>
    /// Called when the distance units change.
    /// </summary>
    private void Settings_SelectedDistanceUnitsChanged( object sender, System.EventArgs e )
    {
      RaisePropertyChanged( () => IsNotchDistanceUnitsPercent );
      // A change of units changes how Distance is shown, so bound controls are refreshed.
      RaisePropertyChanged( () => Distance );
    }


    #region Cleanup


    /// <summary>
    /// Called when the tool is removed from view from the drawing canvas.
    /// </summary>
    public override void Cleanup()
    {
      Settings.SelectedDistanceUnitsChanged -= Settings_SelectedDistanceUnitsChanged;

      base.Cleanup();
    }
    #endregion
  }
}
