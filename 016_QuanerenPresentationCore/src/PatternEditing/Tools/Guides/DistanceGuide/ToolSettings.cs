using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Properties;
using JetBrains.Annotations;
using System;
using System.Reflection;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Guides.DistanceGuide
{
  [Obfuscation(Exclude = true)]
  public class ToolSettings : ToolSettingsBase
  {
    /// <summary>
    /// The default value for the Radius
    /// </summary>
    public static readonly double RadiusDefault;

    /// <summary>
    /// The element configuration for the Radius
    /// </summary>
    public static readonly AtomicElement<double> RadiusElement;

    /// <summary>
    /// The default value for the RadiusUpdate
    /// </summary>
    public static readonly bool RadiusUpdateDefault;

    /// <summary>
    /// The element configuration for the RadiusUpdate
    /// </summary>
    public static readonly AtomicElement<bool> RadiusUpdateElement;

    /// <summary>
    /// Static field initializers of the type run before this instance initializer, so this gets the
    /// value set in the static constructor.
    /// </summary>
    private double _radius = RadiusDefault;

    private bool _radiusUpdate = RadiusUpdateDefault;

    /// <summary>
    /// Initializes a new instance of the <see cref="ToolSettings"/> class.
    /// </summary>
    public ToolSettings()
    {
    }

    /// <summary>
    /// Initializes static members of the <see cref="ToolSettings"/> class.
    /// </summary>
    static ToolSettings()
    {
      // The default is used both as the initial field value and as the fallback for the serialized
      // element, so changing it changes both.
      RadiusDefault = 6;

      // Each element ties a private field name to its default and to a versioned reader and
      // builder; version 1 reads and writes the Radius XML name as a double.
      RadiusElement = new AtomicElement<double>("_radius", RadiusDefault, new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.Radius, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));

      RadiusUpdateDefault = true;

      RadiusUpdateElement = new AtomicElement<bool>("_radiusUpdate", RadiusUpdateDefault, new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.RadiusUpdate, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));
    }

    /// <inheritdoc />
    public override string Title => Resources.DistanceLabel;

    /// <inheritdoc />
    public override Type ToolType => typeof(Tool);

    /// <inheritdoc />
    public override string Category => Resources.Guides;

    public double Radius
    {
      get
      {
        return _radius;
      }

      set
      {
        // ReSharper disable once ExplicitCallerInfoArgument
        Set(() => Radius, ref _radius, value);
      }
    }

    /// <summary>
    /// When true, closing the tool copies its current radius back into these settings before they
    /// are saved.
    /// </summary>
    public bool RadiusUpdate
    {
      get
      {
        return _radiusUpdate;
      }

      set
      {
        // ReSharper disable once ExplicitCallerInfoArgument
        Set(() => RadiusUpdate, ref _radiusUpdate, value);
      }
    }
  }
}
