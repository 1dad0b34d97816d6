/*
 * Holds the user-adjustable settings of the point-at-distance tool: a distance percentage, a datum
 * side and a repeat flag, each paired with a boolean Update companion. Every setting has a public
 * static default and a static AtomicElement that ties the backing field's name to that default and
 * to a version-1 XML element name with its read and build functions. The private fields start from
 * the same defaults, and every property setter goes through the inherited Set helper.
 */
using System;
using System.Reflection;

using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.PatternEditing.Tools;
using Quaneren.Presentation.Core.PatternEditing.Tools.Editing.Points.PointAtDistance;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Editing.Points.PointAtDistance
{
  [Obfuscation(Exclude = true)]
  public class ToolSettings : ToolSettingsBase
  {
    #region Static Members

    /// <summary>
    /// Serves both as the initial value of _distancePercent and as the default carried by
    /// DistancePercentElement, so the two cannot drift apart.
    /// </summary>
    public static readonly double DistancePercentDefault = 100;
    /// <summary>
    /// The name string matches the backing field below; version 1 reads the element with
    /// ReadAsDouble and writes the value unchanged with BuildAsIs.
    /// </summary>
    public static readonly AtomicElement<double> DistancePercentElement =
      new AtomicElement<double>("_distancePercent", DistancePercentDefault,
        new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.DistancePercent, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));

    public static readonly bool DistancePercentUpdateDefault = true;
    public static readonly AtomicElement<bool> DistancePercentUpdateElement =
      new AtomicElement<bool>("_distancePercentUpdate", DistancePercentUpdateDefault,
        new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.DistancePercentUpdate, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

    public static readonly DatumPoint SideDefault = DatumPoint.Start;
    /// <summary>
    /// Version 1 reads the stored value back through ReadAsEnum, so it comes back as a DatumPoint
    /// member.
    /// </summary>
    public static readonly AtomicElement<DatumPoint> SideElement =
      new AtomicElement<DatumPoint>("_side", SideDefault,
        new AtomicVersion<DatumPoint>(1, ToolSettingsXmlConstants.V0001.Side, AtomicReader.ReadAsEnum<DatumPoint>, AtomicBuilder.BuildAsIs));

    public static readonly bool SideUpdateDefault = true;
    public static readonly AtomicElement<bool> SideUpdateElement =
      new AtomicElement<bool>("_sideUpdate", SideUpdateDefault,
        new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.SideUpdate, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

    public static readonly bool RepeatDefault = false;
    public static readonly AtomicElement<bool> RepeatElement =
      new AtomicElement<bool>("_repeat", RepeatDefault,
        new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.Repeat, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

    public static readonly bool RepeatUpdateDefault = true;
    public static readonly AtomicElement<bool> RepeatUpdateElement =
      new AtomicElement<bool>("_repeatUpdate", RepeatUpdateDefault,
        new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.RepeatUpdate, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));
    #endregion

    #region Member Data

    private double _distancePercent = DistancePercentDefault;
    private bool _distancePercentUpdate = DistancePercentUpdateDefault;

    private DatumPoint _side = SideDefault;
    private bool _sideUpdate = SideUpdateDefault;

    private bool _repeat = RepeatDefault;
    private bool _repeatUpdate = RepeatUpdateDefault;
    #endregion

    #region Public Properties

    public override string Title
    {
      get { return Resources.PointAtDistanceLabel; }
    }


    /// <summary>
    /// Links these settings to the Tool class of this namespace.
    /// </summary>
    public override Type ToolType
    {
      get { return typeof(Tool); }
    }

    public override string Category
    {
      // Fully qualified to the shared Editing resource string rather than a tool-specific one.
      get { return Presentation.Core.Properties.Resources.Editing; }
    }

    public double DistancePercent
    {
      get { return _distancePercent; }
      // Set receives the property expression and the backing field, letting the base class store
      // the value and report the change under DistancePercent's name.
      set { Set(() => DistancePercent, ref _distancePercent, value); }
    }

    public bool DistancePercentUpdate
    {
      get { return _distancePercentUpdate; }
      set { Set(() => DistancePercentUpdate, ref _distancePercentUpdate, value); }
    }

    public DatumPoint Side
    {
      get { return _side; }
      set { Set(() => Side, ref _side, value); }
    }

    public bool SideUpdate
    {
      get { return _sideUpdate; }
      set { Set(() => SideUpdate, ref _sideUpdate, value); }
    }

    public bool Repeat
    {
      get { return _repeat; }
      set { Set(() => Repeat, ref _repeat, value); }
    }

    public bool RepeatUpdate
    {
      get { return _repeatUpdate; }
      set { Set(() => RepeatUpdate, ref _repeatUpdate, value); }
    }
    #endregion
  }
}
