/*
 * Persisted X and Y offsets for duplicating patterns. Each has a default of 1.0, an AtomicElement
 * linking the field name and default to a version-1 XML entry read as a double, and a property
 * that notifies through Set.
 */
using System.Linq.Expressions;
using Quaneren.Core.Serialization;
using Quaneren.PatternSmith.ProjectEditing.Duplicate;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.PatternSmith.ProjectEditing.Patterns
{
  public class PatternDuplicateDeltaSettings : SettingsBase
  {
    public static readonly double DeltaXDefault = 1.0;
    public static readonly AtomicElement<double> DeltaXElement = new AtomicElement<double>("_deltaX", DeltaXDefault,
      new[] { new AtomicVersion<double>(1, PatternDuplicateDeltaSettingsXml.Constants.V0001.DeltaX, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>) });

    public static readonly double DeltaYDefault = 1.0;
    public static readonly AtomicElement<double> DeltaYElement = new AtomicElement<double>("_deltaY", DeltaYDefault,
      new[] { new AtomicVersion<double>(1, PatternDuplicateDeltaSettingsXml.Constants.V0001.DeltaY, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>) });

    /// <summary>
    /// Fields start at the defaults, so a newly constructed instance holds an offset of 1.0 on both
    /// axes.
    /// </summary>
    private double _deltaX = DeltaXDefault;
    private double _deltaY = DeltaYDefault;

    public PatternDuplicateDeltaSettings()
    {
    }

    public double DeltaX
    {
      get => _deltaX;
      set => Set(() => DeltaX, ref _deltaX, value);
    }

    public double DeltaY
    {
      get => _deltaY;
      set => Set(() => DeltaY, ref _deltaY, value);
    }
  }
}
