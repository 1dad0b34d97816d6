/*
 * A seam preset: a name, a width, a tool reference and an active flag, each a notifying property
 * with a serialization element and a default. The Width setter keeps the width at 0.005 or more,
 * but the full constructor stores its arguments as they are. The defaults seed the fields. The
 * elements tie each field name to a version-1 XML key together with a reader and a builder.
 */
using Quaneren.Core;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using System;
using System.Reflection;
using Math = System.Math;

namespace Quaneren.Presentation.Core.Editors
{
  [Obfuscation(Exclude = true)]
  public class SeamPresetData : ObservableObject
  {
    /// <summary>
    /// The default name is read from the localized resources when the type initializes, so it
    /// follows the current culture at that moment.
    /// </summary>
    public static readonly string NameDefault = Properties.Resources.Seam;
    public static readonly AtomicElement<string> NameElement = new AtomicElement<string>(
      nameof(_name),
      NameDefault,
      new AtomicVersion<string>(1, SeamPresetDataXml.Constants.V0001.Name, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs)
    );

    public static readonly double WidthDefault = 0.500;
    public static readonly AtomicElement<double> WidthElement = new AtomicElement<double>(
      nameof(_width),
      WidthDefault,
      new AtomicVersion<double>(1, SeamPresetDataXml.Constants.V0001.Width, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs)
    );

    /// <summary>
    /// The default comes from a factory, so each use gets a new ToolReference instance rather than
    /// a shared one.
    /// </summary>
    public static readonly AtomicElement<ToolReference> ToolReferenceElement = new AtomicElement<ToolReference>(
      nameof(_toolReference),
      () => ToolReferenceDefault,
      new AtomicVersion<ToolReference>(1, SeamPresetDataXml.Constants.V0001.ToolReference, ToolReferenceXml.ObjectBuilder.BuildObject, ToolReferenceXml.ElementBuilder.BuildElement)
    );

    public static readonly bool IsActiveDefault = false;
    public static readonly AtomicElement<bool> IsActiveElement = new AtomicElement<bool>(
      nameof(_isActive),
      IsActiveDefault,
      new AtomicVersion<bool>(1, SeamPresetDataXml.Constants.V0001.IsActive, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
    );

    // objects
    private string _name = NameDefault;
    private double _width = WidthDefault;
    private ToolReference _toolReference = ToolReferenceDefault;
    private bool _isActive = IsActiveDefault;

    public SeamPresetData()
    {
    }


    /// <summary>
    /// None of these values is checked or clamped, so a width below 0.005 or a null name is kept as
    /// passed.
    /// </summary>
    public SeamPresetData(string name, double width, ToolReference toolReference, bool isActive = false)
    {
      _name = name;
      _width = width;
      _toolReference = toolReference;
      _isActive = isActive;
    }


    public string Name
    {
      get { return _name; }
      set { Set(() => Name, ref _name, value); }
    }

    public double Width
    {
      get { return _width; }
      // Values below 0.005 are raised to 0.005. For example, setting -1 or 0 stores 0.005, while
      // 0.3 is stored unchanged.
      set { Set(() => Width, ref _width, Math.Max(value, 0.005)); }
    }


    /// <summary>
    /// Each read returns a new default ToolReference.
    /// </summary>
    public static ToolReference ToolReferenceDefault => new ToolReference();
    public ToolReference ToolReference
    {
      get { return _toolReference; }
      set { Set(() => ToolReference, ref _toolReference, value); }
    }

    public bool IsActive
    {
      get { return _isActive; }
      set { Set(() => IsActive, ref _isActive, value); }
    }
  }
}
