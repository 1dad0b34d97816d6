/*
 * Holds the convert-to-spline tool's tolerance, persisted through a version-1 AtomicElement keyed
 * on the field name, with the same 0.01 to 1.0 bounds and 0.1 tick value as the Bézier fit
 * settings.
 */
using Quaneren.Core.Serialization;
using System;
using Quaneren.Core;
using Quaneren.Presentation.Core;

namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
  [global::System.Reflection.Obfuscation(Exclude = true)]
  public class ConvertToSplineToolSettings : EditingToolSettings
  {
    /// <summary>
    /// The default of 0.5 lies inside the 0.01 to 1.0 range, so the field initialiser, which skips
    /// the setter, still starts in range.
    /// </summary>
    public static readonly double ToleranceDefault = 0.5;
    public static readonly AtomicElement<double> ToleranceElement = new AtomicElement<double>
    (
      nameof(_tolerance),
      ConvertToSplineToolSettings.ToleranceDefault,
      new AtomicVersion<double>
      (
        1,
        ConvertToSplineToolSettingsXml.Constants.V0001.Tolerance,
        AtomicReader.ReadAsDouble,
        AtomicBuilder.BuildAsIs
      )
    );

    private double _tolerance = ConvertToSplineToolSettings.ToleranceDefault;

    public override Type ToolType => typeof(ConvertToSplineTool);

    public static double MinimumTolerance => 0.01d;

    public static double MaximumTolerance => 1.0d;

    public static double ToleranceTickFrequency => 0.1d;


    public double Tolerance
    {
      get => this._tolerance;
      // Assigned values pass through MinMax against the static bounds before the inherited Set
      // stores them.
      set => Set(() => Tolerance, ref _tolerance, value.MinMax(MinimumTolerance, MaximumTolerance));
    }
  }
}
