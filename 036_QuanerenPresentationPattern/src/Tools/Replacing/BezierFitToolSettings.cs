/*
 * Holds the Bézier fit tool's tolerance, persisted through a version-1 AtomicElement keyed on the
 * field name. The setter passes every assigned value through MinMax with MinimumTolerance and
 * MaximumTolerance.
 */
using Quaneren.Core;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core;
using System;

namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
  [global::System.Reflection.Obfuscation(Exclude = true)]
  public class BezierFitToolSettings : EditingToolSettings
  {
    /// <summary>
    /// The default equals the minimum, 0.01; reading MinimumTolerance here is unaffected by
    /// initialisation order because it is a computed property, not a field.
    /// </summary>
    public static readonly double ToleranceDefault = BezierFitToolSettings.MinimumTolerance;
    public static readonly AtomicElement<double> ToleranceElement = new AtomicElement<double>
    (
      nameof(_tolerance),
      BezierFitToolSettings.ToleranceDefault,
      new AtomicVersion<double>
      (
        1,
        BezierFitToolSettingsXml.Constants.V0001.Tolerance,
        AtomicReader.ReadAsDouble,
        AtomicBuilder.BuildAsIs
      )
    );

    private double _tolerance = BezierFitToolSettings.ToleranceDefault;

    public override Type ToolType => typeof(BezierFitTool);

    public static double MinimumTolerance => 0.01d;

    public static double MaximumTolerance => 1.0d;

    public static double ToleranceTickFrequency => 0.1d;

    public double Tolerance
    {
      get => this._tolerance;
      // Assigned values are bounded by MinMax to the 0.01 and 1.0 limits, while the field
      // initialiser bypasses this setter.
      set => Set(() => Tolerance, ref _tolerance, value.MinMax(MinimumTolerance, MaximumTolerance));
    }
  }
}
