/*
 * Pairs one custom layer name with its tool reference; both are fixed at construction. Two static
 * element descriptors tell the serialization code how to read and build each field in version 1.
 */
namespace Quaneren.Conversion.Dxf
{
  using System.Reflection;
  using Quaneren.Core.Plotting;
  using Quaneren.Core.Serialization;
  using V0001 = Quaneren.Conversion.Dxf.DxfLayerToolReferenceXml.Constants.V0001;

  /// <summary>
  /// The tool chosen for one custom DXF layer (a layer or colour the import has no default
  /// mapping for), saved through DxfLayerToolReferenceXml.
  /// </summary>
  [Obfuscation(Exclude=true)]
  public sealed class DxfLayerToolReference
  {
    /// <summary>
    /// The layer name defaults to empty, is read as a string and is written unchanged.
    /// </summary>
    public static readonly AtomicElement<string> LayerNameElement =
      new AtomicElement<string>(
        "_layerName",
        string.Empty,
        new AtomicVersion<string>(
          1,
          V0001.LayerName,
          AtomicReader.ReadAsString,
          AtomicBuilder.BuildAsIs));

    /// <summary>
    /// The tool reference defaults to null through the factory; ToolReferenceXml reads and builds
    /// it.
    /// </summary>
    public static readonly AtomicElement<ToolReference> ToolReferenceElement =
      new AtomicElement<ToolReference>(
        "_toolReference",
        () => null,
        new AtomicVersion<ToolReference>(
          1,
          V0001.ToolReference,
          ToolReferenceXml.ObjectBuilder.BuildObject,
          ToolReferenceXml.ElementBuilder.BuildElement));

    private string _layerName = string.Empty;
    private ToolReference _toolReference;

    /// <summary>
    /// This constructor leaves the layer name empty and the tool reference null.
    /// </summary>
    public DxfLayerToolReference()
    {
    }

    public DxfLayerToolReference(string layerName, ToolReference toolReference)
    {
      _layerName = layerName;
      _toolReference = toolReference;
    }

    public string LayerName
    {
      get
      {
        return _layerName;
      }
    }

    public ToolReference ToolReference
    {
      get
      {
        return _toolReference;
      }
    }
  }
}
