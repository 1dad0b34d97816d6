/*
 * Holds the settings of the circle-to-point action: a positive radius, a reference to a drill
 * tool, and two update flags. Each setting is described by a static AtomicElement that carries its
 * default, a version-1 XML name, and its read and build functions. Assigning SettingsSource
 * refreshes the drill-tool list and resolves the stored tool reference into SelectedTool. The
 * SelectedTool setter then writes the resolved tool's reference back into PointTool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.CircleToPoint
{
  //******************************************************************
  [System.Reflection.Obfuscation(Exclude = true)]
  public class ToolSettings : ToolSettingsBase
  {
    public static readonly double                RadiusDefault;
    public static readonly AtomicElement<double> RadiusElement;
    public static readonly bool                  RadiusUpdateDefault;
    public static readonly AtomicElement<bool>   RadiusUpdateElement;
    public static readonly AtomicElement<ToolReference>   PointToolElement;
    public static readonly bool                           PointToolUpdateDefault;
    public static readonly AtomicElement<bool>            PointToolUpdateElement;

    static ToolSettings()
    {
      // Each default is assigned before the element that reads it. A static readonly field read
      // before assignment still holds 0 or false, so reordering these lines would register wrong
      // defaults.
      RadiusDefault       = 1d;
      // The string equals the name of the private instance field that stores this value. The
      // version 1 entry pairs an XML name with its reader and builder.
      RadiusElement       = new AtomicElement<double>("_radius", RadiusDefault, new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.Radius, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));
      RadiusUpdateDefault = true;
      RadiusUpdateElement = new AtomicElement<bool>("_radiusUpdate", RadiusUpdateDefault, new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.RadiusUpdate, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));
      // PointToolDefault is a property rather than a field, so it is usable here regardless of
      // statement order and returns a new Drill reference on each read.
      PointToolElement      = new AtomicElement<ToolReference>("_pointTool", PointToolDefault, new AtomicVersion<ToolReference>(1, ToolSettingsXmlConstants.V0001.PointTool, ToolReferenceXml.ObjectBuilder.BuildObject, ToolReferenceXml.ElementBuilder.BuildElement));
      PointToolUpdateDefault = true;
      PointToolUpdateElement = new AtomicElement<bool>("_pointToolUpdate", PointToolUpdateDefault, new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.PointToolUpdate, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

    }
    //******************************************************************
    private double               _radius           = RadiusDefault;
    private bool                 _radiusUpdate     = RadiusUpdateDefault;

    //******************************************************************
    public ToolSettings()
    {
    }
    //----------------------------------------------------------
    public override string Title
    {
      get { return Quaneren.Presentation.Core.Properties.Resources.CircleToPointLabel; }
    }
    //******************************************************************
    public override Type ToolType
    {
      get { return typeof(Tool); }
    }
    //******************************************************************
    public override string Category
    {
      get { return Resources.Actions; }
    }
    //----------------------------------------------------------
    [System.Reflection.Obfuscation(Exclude = true)]
    public override Quaneren.Presentation.Core.Data.IPresentationSettingsSource SettingsSource
    {
      get { return base.SettingsSource; }
      set
      {
        base.SettingsSource = value;
        // RefreshTools runs after the base setter so that it sees the new source.
        RefreshTools();
      }
    }

    //******************************************************************
    private void RefreshTools()
    {
      // With no source there is no tool collection to query, so nothing is refreshed.
      if (SettingsSource == null) return;
      RaisePropertyChanged(() => PointTools);

      // This is a round trip: the stored reference is resolved to a tool, and the SelectedTool
      // setter writes that tool's reference back to PointTool when the lookup returns a tool.
      if (_pointTool != null)
        SelectedTool = SettingsSource.ToolCollection.GetTool(_pointTool);
    }

    /// <summary>
    /// Only drill tools can produce points.
    /// This throws if read while SettingsSource is null.
    /// </summary>
    public IEnumerable<Quaneren.Core.Plotting.Tool> PointTools => SettingsSource.ToolCollection.Where(t => t.ProcessType == ProcessType.Drill
      );

    private Quaneren.Core.Plotting.Tool _selectedTool;
    public Quaneren.Core.Plotting.Tool SelectedTool
    {
      get { return _selectedTool; }
      set
      {
        Set(() => SelectedTool, ref _selectedTool, value);
        // A null assignment is stored but leaves PointTool unchanged, so clearing the selection
        // does not clear the saved reference.
        if (value != null)
          PointTool = SettingsSource.ToolCollection.GetToolReference(_selectedTool);
      }
    }
    //----------------------------------------------------------
    public double Radius
    {
      get { return _radius; }
      set
      {
        // Zero and negative values are dropped silently. For example, setting 0 or -1 keeps the
        // previous radius, while 0.5 is stored.
        if (value <= 0) return;
        Set(() => Radius, ref _radius, value);
      }
    }

    //----------------------------------------------------------
    public bool RadiusUpdate
    {
      get { return _radiusUpdate; }
      set { Set(() => RadiusUpdate, ref _radiusUpdate, value); }
    }
    //----------------------------------------------------------
    public static ToolReference PointToolDefault => new ToolReference(ProcessType.Drill, 0);
    /// <summary>
    /// Each instance gets its own reference object, because PointToolDefault builds a new one on
    /// every read.
    /// </summary>
    private ToolReference _pointTool = PointToolDefault;

    public ToolReference PointTool
    {
      get { return _pointTool; }
      set { Set(() => PointTool, ref _pointTool, value); }
    }
    //----------------------------------------------------------
    private bool _pointToolUpdate = PointToolUpdateDefault;

    public bool PointToolUpdate
    {
      get { return _pointToolUpdate; }
      set { Set(() => PointToolUpdate, ref _pointToolUpdate, value); }
    }
  }
}
