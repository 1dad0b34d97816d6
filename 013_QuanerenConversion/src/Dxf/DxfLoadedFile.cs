namespace Quaneren.Conversion.Dxf
{
  using System.Collections.Generic;
  using System.Linq;
  using WW.Cad.Model;

  /// <summary>
  /// A DXF file read for import: its model and the custom layer names found in it, or the
  /// message of the error that stopped it from loading.
  /// </summary>
  public sealed class DxfLoadedFile
  {
    public DxfLoadedFile(string fileName, DxfModel model, IEnumerable<string> customLayers)
    {
      FileName = fileName;
      Model = model;
      CustomLayers = customLayers?.ToList().AsReadOnly();
    }

    public DxfLoadedFile(string fileName, string errorMessage)
    {
      FileName = fileName;
      ErrorMessage = errorMessage;
    }

    public string FileName { get; }

    public DxfModel Model { get; }

    public IReadOnlyCollection<string> CustomLayers { get; }

    public string ErrorMessage { get; }

    public bool HasFailedToLoad
    {
      get
      {
        return Model == null;
      }
    }
  }
}
