/*
 * Stores the auto-nesting preferences: the maximum duration, its unit and the window location.
 * Each persisted value has a default and an AtomicElement that maps it to a versioned XML entry
 * with its reader. Changing the unit converts the stored duration, and every duration assignment
 * passes through the MaximumDuration setter, which applies the minimum for the current unit.
 * Window size, maximized state and UI culture are not persisted here.
 */
namespace Quaneren.Nesting.Settings
{
  using System;
  using System.Collections.Generic;
  using System.Windows;
  using Quaneren.Core;
  using Quaneren.Core.Nesting;
  using Quaneren.Core.Serialization;
  using Quaneren.Presentation.Core.Data;

  //
  // AutonestSettings class:
  //

  public class AutonestSettings : SettingsBase, IAutoNestSettings
  {
    //
    // Constants:
    //

    const Int32 MinimumDurationInSeconds = 5;
    const Int32 MinimumDurationInMinutes = 1;

    //
    // MaximumDuration:
    //

    public static readonly Int32
      MaximumDurationDefault = 60;

    /// <summary>
    /// The string name matches the private _maximumDuration field below; version 1 reads the value
    /// as an integer.
    /// </summary>
    public static readonly AtomicElement<Int32>
      MaximumDurationElement = new AtomicElement<Int32>(
        "_maximumDuration",
        MaximumDurationDefault,
        new AtomicVersion<Int32>(
          1,
          AutonestSettingsXml.Constants.V0001.MaximumDuration,
          AtomicReader.ReadAsInteger,
          AtomicBuilder.BuildAsIs)
      );

    /// <summary>
    /// Yields Seconds first and then Minutes.
    /// </summary>
    public IEnumerable<TimeUnits> DurationUnits
    { 
      get 
      {
        yield return TimeUnits.Seconds;
        yield return TimeUnits.Minutes;
      }
    }

    public Int32 MaximumDuration
    {

        get => _maximumDuration;
        set 
        {
            // The minimum depends on the unit currently selected, so 3 becomes 5 in seconds but
            // stays 3 in minutes.
            int durationInMinutes = _selectedMaximumDurationUnits == TimeUnits.Seconds ?
                                    Math.Max(value, MinimumDurationInSeconds) :
                                    Math.Max(value, MinimumDurationInMinutes);
                                    
            Set(() => MaximumDuration, ref _maximumDuration, durationInMinutes);
        }
    }

    //
    // SelectedMaximumDurationUnits:
    //

    public static readonly TimeUnits
      SelectedMaximumDurationUnitsDefault = TimeUnits.Seconds;

    public static readonly AtomicElement<TimeUnits>
      SelectedMaximumDurationUnitsElement = new AtomicElement<TimeUnits>(
        "_selectedMaximumDurationUnits",
        SelectedMaximumDurationUnitsDefault,
        new AtomicVersion<TimeUnits>(
          1,
          AutonestSettingsXml.Constants.V0001.SelectedMaximumDurationUnits,
          AtomicReader.ReadAsEnum<TimeUnits>,
          AtomicBuilder.BuildAsIs)
      );

    public TimeUnits SelectedMaximumDurationUnits
    {
        get => _selectedMaximumDurationUnits;
        set
        {
            // Returning early when nothing changes keeps the duration from being converted twice.
            if (_selectedMaximumDurationUnits == value) return;

            // The unit is stored before converting, so the MaximumDuration setter applies the
            // minimum for the new unit.
            Set(() => SelectedMaximumDurationUnits, ref _selectedMaximumDurationUnits, value);

            switch (value)
            {
                case TimeUnits.Seconds:
                    // Minutes to seconds: 2 becomes 120. The result is never below 5.
                    MaximumDuration = Math.Max((int)Math.Ceiling(MaximumDuration * 60d), MinimumDurationInSeconds);
                    break;
                case TimeUnits.Minutes:
                    // Seconds to minutes, rounded up: 90 becomes ceil(1.5) = 2. The result is
                    // never below 1.
                    MaximumDuration = Math.Max((int)Math.Ceiling(MaximumDuration / 60d), MinimumDurationInMinutes);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }
    }

    //
    // MainWindowLocation:
    //

    public static readonly Point
      WindowLocationDefault = new Point(Double.PositiveInfinity, Double.PositiveInfinity);

    public static readonly AtomicElement<Point>
      WindowLocationElement = new AtomicElement<Point>(
        "_windowLocation",
        WindowLocationDefault,
        new AtomicVersion<Point>(
          1,
          AutonestSettingsXml.Constants.V0001.WindowLocation,
          AtomicReader.ReadAsPoint,
          AtomicBuilder.BuildAsIs)
      );

    public Point MainWindowLocation
    {
      get => _windowLocation;
      set => Set(() => MainWindowLocation, ref _windowLocation, value);
    }

    //
    // MainWindowSize:
    //

    public Size MainWindowSize { get; set; }

    //
    // MainWindowMaximized:
    //

    public bool MainWindowMaximized
    {
      // Always reports false, and the setter discards any value it is given.
      get => false;
      set { }
    }

    //
    // UiCulture:
    //

    public string UiCulture => string.Empty;

    //
    // Properties:
    //

    Int32
      _maximumDuration = MaximumDurationDefault;

    //
    // AutoNestSettings properties:
    //

    TimeUnits _selectedMaximumDurationUnits = SelectedMaximumDurationUnitsDefault;

    Point
      _windowLocation = WindowLocationDefault;
  }
}
