namespace Quaneren.Conversion.Dxf
{
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;
  using Quaneren.Conversion.Dxf.Dxf;
  using Quaneren.Core.Plotting;

  /// <summary>
  /// Data of the DXF load options dialog: an editable copy of the options, the files read for
  /// import (with the error of any that failed) and one tool choice per custom layer found in
  /// them. GetNewOptions hands the choices back as new options carrying the loaded files, so the
  /// import does not read the files again.
  /// </summary>
  public class DxfLoadOptionsWindowContext : Core.ObservableObject
  {
    private readonly ImportLayers _importLayers;

    public DxfLoadOptionsWindowContext(
      IEnumerable<string> fileNames,
      DxfLoadOptions options,
      ReadOnlyCollection<DxfLayerToolReference> customLayerToolReferences,
      ImportLayers importLayers,
      bool isImporting)
    {
      _importLayers = importLayers;
      IsImporting = isImporting;
      Options = new DxfLoadOptions(options);

      var utilities = new DxfUtilities();
      var conversionDictionary = DxfImport.GetDxfEntityConversionDictionary(new DxfToEntityConversionFunctions(utilities));
      LoadedFiles = fileNames.Select(f => DxfImport.LoadFile(f, utilities, conversionDictionary)).ToList().AsReadOnly();

      // A layer found in several files is offered once; its first choice is the tool saved for
      // it, or the reference tool.
      var references = customLayerToolReferences ?? new List<DxfLayerToolReference>().AsReadOnly();
      CustomLayers = LoadedFiles
        .Where(f => !f.HasFailedToLoad && f.CustomLayers != null)
        .SelectMany(f => f.CustomLayers)
        .Distinct()
        .Select(l => new CustomLayerItem(l, DxfImport.GetToolFromCustomLayerName(l, references, importLayers)))
        .ToList()
        .AsReadOnly();
    }

    public DxfLoadOptions Options { get; }

    public bool IsImporting { get; }

    public ToolCollection ToolCollection
    {
      get
      {
        return _importLayers.ToolCollection;
      }
    }

    public ReadOnlyCollection<DxfLoadedFile> LoadedFiles { get; }

    public IEnumerable<DxfLoadedFile> FailedFiles
    {
      get
      {
        return LoadedFiles.Where(f => f.HasFailedToLoad);
      }
    }

    public bool HasFailedFiles
    {
      get
      {
        return FailedFiles.Any();
      }
    }

    public ReadOnlyCollection<CustomLayerItem> CustomLayers { get; }

    public bool HasCustomLayers
    {
      get
      {
        return CustomLayers.Count > 0;
      }
    }

    /// <summary>
    /// The edited options with the custom layer choices and the loaded files.
    /// </summary>
    public DxfLoadOptions GetNewOptions()
    {
      return new DxfLoadOptions(
        Options.SettingsSource,
        Options.Units,
        Options.ConvertTextElementOption,
        Options.IsCreatingNestWithCopies,
        Options.IsBoxPerimeter,
        Options.IsBlocksAsPatterns,
        Options.IsForcingCutLinesLeftToRight,
        Options.ImportDxfAsAama,
        Options.SewLines,
        Options.InternalLines,
        CustomLayers.Select(l => new DxfLayerToolReference(l.LayerName, ToolCollection.GetToolReference(l.Tool))),
        LoadedFiles,
        Options.ShowImportOptionsDialog,
        Options.DefaultPointSize);
    }

    /// <summary>
    /// One custom layer (a DXF layer name or colour number) and the tool chosen for it.
    /// </summary>
    public class CustomLayerItem : Core.ObservableObject
    {
      private Tool _tool;

      public CustomLayerItem(string layerName, Tool tool)
      {
        LayerName = layerName;
        _tool = tool;
      }

      public string LayerName { get; }

      public Tool Tool
      {
        get
        {
          return _tool;
        }

        set
        {
          Set(() => Tool, ref _tool, value);
        }
      }
    }
  }
}
