/*
 * Holds the arc offset tool's single persisted option, an offset defaulting to 1.0. It is
 * described by a static AtomicElement keyed on the field name, with a version-1 XML reading rule.
 */
using Quaneren.Core.Serialization;
using System;
using Quaneren.Presentation.Core;

namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
  [global::System.Reflection.Obfuscation(Exclude = true)]
  public class ArcOffsetToolSettings : EditingToolSettings
  {
    public static readonly double OffsetDefault = 1.0d;
    public static readonly AtomicElement<double> OffsetElement = new AtomicElement<double>
    (
      nameof(_offset),
      ArcOffsetToolSettings.OffsetDefault,
      new AtomicVersion<double>
      (
        1,
        ArcOffsetToolSettingsXml.Constants.V0001.Offset,
        AtomicReader.ReadAsDouble,
        AtomicBuilder.BuildAsIs
      )
    );

    private double _offset = ArcOffsetToolSettings.OffsetDefault;

    public override Type ToolType => typeof(ArcOffsetTool);

    public double Offset
    {
      get => this._offset;
      // Any value is stored through the inherited Set without bounds; the field starts at
      // OffsetDefault, which matches the element's default.
      set => Set(() => Offset, ref _offset, value);
    }
  }
}
