using System.Collections.Generic;
using System.Collections.ObjectModel;
using Quaneren.Core;
using Quaneren.Core.Plotting;

namespace Quaneren.Conversion;

public class ExportLayers
{
    private readonly Dictionary<Layer, ToolReference> _toolReferenceMap;

    /// <summary>
    /// The given dictionary is stored as is, so later edits by the caller change what this export
    /// returns.
    /// </summary>
    public ExportLayers(Dictionary<Layer, ToolReference> toolReferenceMap)
    {
        _toolReferenceMap = toolReferenceMap;
    }

    /// <summary>
    /// Initializes with a copy of a read-only tool reference map.
    /// </summary>
    public ExportLayers(ReadOnlyDictionary<Layer, ToolReference> toolReferenceMap)
    {
        // The copy means later changes to the source map's underlying dictionary do not reach this
        // export.
        _toolReferenceMap = new Dictionary<Layer, ToolReference>();

        foreach (Layer layer in toolReferenceMap.Keys)
            _toolReferenceMap.Add(layer, toolReferenceMap[layer]);
    }

    /// <summary>
    /// Gets the read-only tool reference map for this export.
    /// </summary>
    public ReadOnlyDictionary<Layer, ToolReference> ToolReferenceMap =>
        new ReadOnlyDictionary<Layer, ToolReference>(_toolReferenceMap);

    // PsxmlPlotTypes = plot,cut,cut2,crease,ref
    public string GetPsxmlPlotTypeStringFromLayer(Layer layer)
    {
        // Defaults to reference layer. 
        if (!_toolReferenceMap.TryGetValue(layer, out ToolReference toolReference))
            return "ref";

        switch (toolReference.ProcessType)
        {
            case ProcessType.Mark:
                return "plot";
            case ProcessType.Cut:
                // A cut tool with a nonzero index is treated as a secondary cut; only index 0
                // is the primary cut.
                return toolReference.Index != 0 ? "cut2" : "cut";
            case ProcessType.Crease:
                return "crease";
            default:
                return "ref";
        }
    }

    /// <summary>
    /// Returns the layer type as a decimal string; a layer absent from the map gets "2", as does
    /// any unlisted process type.
    /// </summary>
    public string GetPsxmlPlotTypeIntStringFromLayer(Layer layer)
    {
        // Defaults to reference layer. 
        if (!_toolReferenceMap.TryGetValue(layer, out ToolReference toolReference))
            return "2";

        switch (toolReference.ProcessType)
        {
            case ProcessType.Mark:
                return "0";
            case ProcessType.Cut:
                // Same cut rule as the string mapping: index 0 gives "1", any other index gives
                // "3".
                return toolReference.Index != 0 ? "3" : "1";
            case ProcessType.Crease:
                return "4";
            default:
                return "2";
        }
    }

    // Target values are laytydefs found in QuanerenPsxRead2
    //   kLayerTypePlot		0      
    //   kLayerTypeCut			1      
    //   kLayerTypePlotAlt		2      
    //   kLayerTypeCut2		3      
    //   kLayerTypeCrease		4      
    public int GetPsxmlPlotTypeIntFromLayer(Layer layer)
    {
        // Defaults to reference layer. 
        if (!_toolReferenceMap.TryGetValue(layer, out ToolReference toolReference))
            return 2;

        switch (toolReference.ProcessType)
        {
            case ProcessType.Mark:
                return 0;
            case ProcessType.Cut:
                return toolReference.Index != 0 ? 3 : 1;
            case ProcessType.Crease:
                return 4;
            default:
                return 2;
        }
    }
}
