namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Notches
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Reflection;
  using Quaneren.Core.Entities;
  using Quaneren.Core.Entities.Notches;
  using Quaneren.Presentation.Core.Inputs;
  using Quaneren.Presentation.Core.PatternEditing.DataSources;
  using Quaneren.Presentation.Core.VisualModel;


  /// <summary>
  /// Provides base services for Add Notch tools.
  /// </summary>
  [Obfuscation(Exclude = true)]
  public abstract class ToolBase : ContentTool
  {


    /// <summary>
    /// The notch tool settings.
    /// </summary>
    private readonly ToolSettings _settings;


    /// <summary>
    /// Initializes a new instance of the <see cref="ToolBase"/> class.
    /// </summary>
    /// <param name="host">
    /// The host for this tool
    /// </param>
    /// <param name="branch">
    /// The host branch to service
    /// </param>
    protected ToolBase( IToolHost host, Branch branch ): base( host, branch )
    {
      // The settings object is shared with the host editor, so every change the tool makes to the
      // notch is also seen by the editor.
      _settings = host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();

     
      // Force the position away from an impossible transition type
      if ( _settings.Notch.ExecutionStyle == ExecutionStyle.Inline &&  _settings.Notch.Position.Side == Side.Internal )
      {
        // An Inline execution style cannot be combined with an internal-side position, so the style
        // falls back to Discrete and the internal side is kept.
        _settings.Notch = _settings.Notch.WithExecutionStyle( ExecutionStyle.Discrete );
      }


      // Indicate that the objects in the editor are not hit-testable with the tool
      foreach ( var visual in Host.Visuals )
      {
        // While this tool is active, handles show the plain arrow cursor so they do not look
        // draggable; Cleanup restores them.
        visual.SetHandleCursors( System.Windows.Input.Cursors.Arrow );
      }
    }


    /// <summary>
    /// Applies changes when the tool is removed from activity
    /// </summary>
    public override void Cleanup()
    {
      // Restore the default cursor for handle editing
      foreach ( var visual in Host.Visuals )
      {
        // Undoes the arrow cursor set in the constructor; without it, handles keep the arrow after
        // the tool is switched.
        visual.RestoreHandleCursors();
      }


      base.Cleanup();
    }


    /// <summary>
    /// Gets the settings shared by the host editor and the 
    /// notch tool.
    /// </summary>
    public ToolSettings Settings
    {
      get { return _settings; }
    }


    #region Notch


    /// <summary>
    /// Called when the preset associated with the notch changes.
    /// </summary>
    protected virtual void OnPresetChanged()
    {
    }


    /// <summary>
    /// Sets the position of the notch.
    /// </summary>
    /// <param name="position">
    /// The new position value.
    /// </param>
    protected virtual void SetNotchPosition( Position position )
    {
      // Notch is replaced with a new value rather than changed in place, so the property change
      // below is needed for bindings to notice it.
      _settings.Notch = _settings.Notch.WithPosition( position );

      RaisePropertyChanged( () => Notch );

      // Runs after the change notice so derived tools see the notch that has just been stored.
      OnPresetChanged();
    }


    #endregion
    #region Method: GetEntityWithNotches (static)


    /// <summary>
    /// Called to gets the entity with its notches.
    /// </summary>
    /// <param name="state">
    /// The additional data provided to the operator.
    /// </param>
    /// <returns>
    /// A new, immutable <see cref="ContinuousEntity"/> containing the notches
    /// </returns>
    protected static Entity GetEntityWithNotches( Object state )
    {
      // The state must be a NotchDistanceSource whose visual holds a ContinuousEntity; any other
      // state fails the cast with an InvalidCastException.
      var source = (NotchDistanceSource)state;
      var entity = (ContinuousEntity)source.Visual.Entity;

      var notches = entity.DynamicEntities.ToList();
      // One copy of the configured notch is made per requested distance, each differing only in
      // distance. An empty distance list leaves the existing notches unchanged.
      var notches2 = source.Distances.Select( d => source.Notch.WithPosition( source.Notch.Position.WithDistance(d) ) );
      notches.AddRange( notches2 );

      // Existing dynamic entities come first and the new notches are appended after them in
      // distance order. The two null arguments are passed to the entity's With method.
      return entity.With( null, null, notches.AsReadOnly() );
    }
    #endregion


    #region Method: ConvertToStartDistance (public)


    /// <summary>
    /// Converts the distance value in the given distance 
    /// units from start to the given distance 
    /// from the given placement.
    /// </summary>
    /// <param name="placement">
    /// The placement of the distance from the start, from the
    /// middle of the element, or from the end of the element.
    /// </param>
    /// <param name="length">
    /// The length of the element in centimeters
    /// </param>
    /// <param name="distance">
    /// The distance in the given distance units.
    /// </param>
    /// <param name="units">
    /// The units of the given distance value.
    /// </param>
    /// <returns>
    /// A double value indicating the distance of the notch from the start
    /// </returns>
    /// <exception cref="ArgumentOutOfRangeException">
    /// Thrown when the placement is unknown
    /// </exception>
    public static Double ConvertToStartDistance( Placement placement, Double length, Double distance, DistanceUnits units )
    {
      // Fractional and Percentage are treated as a fraction of the whole length (0 to 1) and as
      // percent (0 to 100), so length is used only for Native. Example: a 40 cm element, 5 cm
      // from the middle, gives 20 + 5 = 25 from the start.
      switch ( placement )
      {
        case Placement.Start:
          return distance;


        case Placement.Middle:
          switch ( units )
          {
            case DistanceUnits.Native:
              return length / 2 + distance;
            case DistanceUnits.Fractional:
              return 0.50 + distance;
            case DistanceUnits.Percentage:
              return 50 + distance;
          }
          // An unknown unit breaks out to the exception below, which names placement even though
          // the unit was at fault.
          break;


        case Placement.End:
          switch ( units )
          {
            case DistanceUnits.Native:
              // Example: 40 cm long, 10 from the end, gives 30 from the start; in percent, 10 from
              // the end gives 90.
              return length - distance;
            case DistanceUnits.Fractional:
              return 1.00 - distance;
            case DistanceUnits.Percentage:
              return 100 - distance;
          }
          break;
      }


      throw new ArgumentOutOfRangeException( "placement" );
    }


    #endregion
    #region Method: ConvertToMiddletDistance (public)


    /// <summary>
    /// Converts the distance value in the given distance 
    /// units from middle to the given distance 
    /// from the given placement.
    /// </summary>
    /// <param name="placement">
    /// The placement of the distance from the start, from the
    /// middle of the element, or from the end of the element.
    /// </param>
    /// <param name="length">
    /// The length of the element in centimeters
    /// </param>
    /// <param name="distance">
    /// The distance in the given distance units.
    /// </param>
    /// <param name="units">
    /// The units of the given distance value.
    /// </param>
    /// <returns>
    /// A double value indicating the distance of the notch from the middle.
    /// </returns>
    /// <exception cref="ArgumentOutOfRangeException">
    /// Thrown when the placement is unknown
    /// </exception>
    public static Double ConvertToMiddletDistance( Placement placement, Double length, Double distance, DistanceUnits units )
    {
      // Example: 40 cm long, 30 from the start, gives 30 - 20 = 10 from the middle; 20 percent
      // from the start gives -30. Positions before the middle are negative.
      switch ( placement )
      {
        case Placement.Start:
          switch ( units )
          {
            case DistanceUnits.Native:
              return distance - length / 2;
            case DistanceUnits.Fractional:
              return distance - 0.50;
            case DistanceUnits.Percentage:
              return distance - 50;
          }
          break;


        case Placement.Middle:
          return distance;


        case Placement.End:
          switch ( units )
          {
            case DistanceUnits.Native:
              // Measuring from the end runs the other way from the middle: 40 cm long, 5 from the
              // end, gives 20 - 5 = 15.
              return length / 2 - distance;
            case DistanceUnits.Fractional:
              return 0.50 - distance;
            case DistanceUnits.Percentage:
              return 50 - distance;
          }
          break;
      }
      throw new ArgumentOutOfRangeException( "placement" );
    }


    #endregion 
    #region Method: ConvertToEndDistance (public)


    /// <summary>
    /// Converts the distance value in the given distance 
    /// units from end to the given distance 
    /// from the given placement.
    /// </summary>
    /// <param name="placement">
    /// The placement of the distance from the start, from the
    /// middle of the element, or from the end of the element.
    /// </param>
    /// <param name="length">
    /// The length of the element in centimeters
    /// </param>
    /// <param name="distance">
    /// The distance in the given distance units.
    /// </param>
    /// <param name="units">
    /// The units of the given distance value.
    /// </param>
    /// <returns>
    /// A double value indicating the distance of the notch from the end
    /// </returns>
    /// <exception cref="ArgumentOutOfRangeException">
    /// Thrown when the placement is unknown
    /// </exception>
    public static Double ConvertToEndDistance( Placement placement, Double length, Double distance, DistanceUnits units )
    {
      // Each value is first brought to a distance from the start and then subtracted from the
      // whole. Example: 40 cm long, 5 from the middle, gives 40 - 25 = 15 from the end.
      switch ( placement )
      {
        case Placement.Start:
          switch ( units )
          {
            case DistanceUnits.Native:
              return length - distance;
            case DistanceUnits.Fractional:
              return 1.00 - distance;
            case DistanceUnits.Percentage:
              return 100 - distance;
          }
          break;


        case Placement.Middle:
          switch ( units )
          {
            case DistanceUnits.Native:
              return length - (length / 2 + distance);
            case DistanceUnits.Fractional:
              return 1.00 - (0.50 + distance);
            case DistanceUnits.Percentage:
              return 100 - (50 + distance);
          }
          break;


        case Placement.End:
          return distance;
      }
      throw new ArgumentOutOfRangeException( "placement" );
    }
    #endregion


    #region Notch


    /// <summary>
    /// Gets or sets the notch to render on the pattern.
    /// </summary>
    public virtual Notch Notch
    {
      get { return _settings.Notch; }
      set
      {
        // Unlike SetNotchPosition, this setter does not call OnPresetChanged.
        _settings.Notch = value;
        RaisePropertyChanged( () => Notch );
      }
    }
    #endregion
  }
}
