using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Properties;
using JetBrains.Annotations;
using System;
using System.Reflection;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Guides.AngleGuide
{
  [Obfuscation(Exclude = true)]
  public class ToolSettings : ToolSettingsBase
  {
    #region Static Fields

    /// <summary>
    /// The default value for the Angle
    /// </summary>
    public static readonly double AngleDefault;

    /// <summary>
    /// The element configuration for the Angle
    /// </summary>
    public static readonly AtomicElement<double> AngleElement;

    /// <summary>
    /// The default value for the AngleUpdate
    /// </summary>
    public static readonly bool AngleUpdateDefault;

    /// <summary>
    /// The element configuration for the AngleUpdate
    /// </summary>
    public static readonly AtomicElement<bool> AngleUpdateElement;

    #endregion

    #region Instance Fields
    
    /// <summary>
    /// Static field initializers of the type run before this instance initializer, so this gets the
    /// value set in the static constructor.
    /// </summary>
    private double _angle = AngleDefault;

    private bool _angleUpdate = AngleUpdateDefault;

    #endregion

    #region Construction and Destruction 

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
      // The angle is in radians; pi over 4 is 45 degrees.
      AngleDefault =  Math.PI / 4;

      // Version 1 reads and writes the Angle XML name as a double under the field name given here.
      AngleElement = new AtomicElement<double>("_angle", AngleDefault, new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.Angle, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));

      AngleUpdateDefault = true;

      AngleUpdateElement = new AtomicElement<bool>("_angleUpdate", AngleUpdateDefault, new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.AngleUpdate, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));
    }

    #endregion

    #region Properties 

    /// <inheritdoc />
    public override string Title => Resources.Angle;

    /// <inheritdoc />
    public override Type ToolType => typeof(Tool);

    /// <inheritdoc />
    public override string Category => Resources.Guides;

    public double Angle
    {
      get
      {
        return _angle;
      }

      set
      {
        // ReSharper disable once ExplicitCallerInfoArgument
        Set(() => Angle, ref _angle, value);
      }
    }

    /// <summary>
    /// When true, closing the tool copies its current angle back into these settings before they
    /// are saved.
    /// </summary>
    public bool AngleUpdate
    {
      get
      {
        return _angleUpdate;
      }

      set
      {
        // ReSharper disable once ExplicitCallerInfoArgument
        Set(() => AngleUpdate, ref _angleUpdate, value);
      }
    }

    #endregion
  }
}
