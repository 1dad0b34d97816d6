/*
 * Holds the arc fillet tool's two persisted options, a custom-radius switch and a radius. Each
 * option is paired with a static AtomicElement that ties the private field's name to its default
 * value and to a version-1 XML rule for reading and writing it.
 */
using Quaneren.Core.Serialization;
using System;
using Quaneren.Presentation.Core;

namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
  [global::System.Reflection.Obfuscation(Exclude = true)]
  public class ArcFilletToolSettings : EditingToolSettings
  {
    public static readonly bool UseCustomRadiusDefault = false;
    /// <summary>
    /// nameof makes the element's key the field's own name, so renaming _useCustomRadius changes
    /// that key as well.
    /// </summary>
    public static readonly AtomicElement<bool> UseCustomRadiusElement = new AtomicElement<bool>
    (
      nameof(_useCustomRadius),
      ArcFilletToolSettings.UseCustomRadiusDefault,
      new AtomicVersion<bool>(1, ArcFilletToolSettingsXml.Constants.V0001.UseCustomRadius, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
    );

    public static readonly double RadiusDefault = 1.0d;
    public static readonly AtomicElement<double> RadiusElement = new AtomicElement<double>
    (
      nameof(_radius),
      ArcFilletToolSettings.RadiusDefault,
      new AtomicVersion<double>(1, ArcFilletToolSettingsXml.Constants.V0001.Radius, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs)
    );

    /// <summary>
    /// Both fields start at the same static defaults the elements declare, so a fresh instance and
    /// the element defaults agree.
    /// </summary>
    private bool _useCustomRadius = ArcFilletToolSettings.UseCustomRadiusDefault;
    private double _radius = ArcFilletToolSettings.RadiusDefault;

    public override Type ToolType => typeof(ArcFilletTool);

    public bool UseCustomRadius
    {
      get => this._useCustomRadius;
      // Both setters pass through the inherited Set with a property expression, and neither
      // applies a range check.
      set => Set(() => UseCustomRadius, ref _useCustomRadius, value);
    }

    public double Radius
    {
      get => this._radius;
      set => Set(() => Radius, ref _radius, value);
    }
  }
}
