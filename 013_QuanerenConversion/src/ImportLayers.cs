using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Anchors;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Plotting;

namespace Quaneren.Conversion
{
    /// <summary>
    /// In order to preserve backwards compatibility, we will forgo traditional serialization and
    /// implement our own adapter classes.  These classes will load various text-based file 
    /// references, including the old nc format, and adapt them for our new file format.
    /// </summary>
    public class ImportLayers
    {
        /// <summary>
        /// Maps drawing layers to machine tools for imported files, falling back to the reference
        /// layer wherever no tool can produce the output.
        /// </summary>
        private readonly ToolCollection _toolCollection;

        private readonly Dictionary<Layer, ToolReference> _toolReferenceMap; 

        public ImportLayers(ToolCollection toolCollection)
        {
            _toolCollection = toolCollection;

            // The default map is copied, so layers added below or by GetLayer never change
            // Project.DefaultToolReferenceMap.
            _toolReferenceMap = new Dictionary<Layer, ToolReference>(Core.Project.DefaultToolReferenceMap);

            // Dictionary.Add throws if the key already exists, so the default map must not already
            // hold the print or crease layer.
            if (HasPrinter())
            {
                _toolReferenceMap.Add(Core.Project.DefaultPrintLayer, new ToolReference(ProcessType.Print, 0)); 
            }

            // The crease layer is mapped only when crease tool 0 exists, so crease geometry on a
            // machine without one falls back to reference in ValidateLayer.
            if (_toolCollection.HasTool(new ToolReference(ProcessType.Crease, 0)))
            {
                _toolReferenceMap.Add(Core.Project.DefaultCreaseLayer, new ToolReference(ProcessType.Crease, 0));
            }
        }

        public ToolCollection ToolCollection
        {
            get { return _toolCollection; }
        }

        public ReadOnlyDictionary<Layer, ToolReference> ToolReferenceMap
        {
            // This wraps the live dictionary rather than a snapshot, so layers that GetLayer adds
            // later also show through an earlier result.
            get { return new ReadOnlyDictionary<Layer, ToolReference>(_toolReferenceMap); }
        }

        public bool HasPrinter()
        {
            return _toolCollection.HasTool(new ToolReference(ProcessType.Print, 0));
        }

        public Layer GetLayer(Tool tool)
        {
            ToolReference toolRef = _toolCollection.GetToolReference(tool);

            // This is a linear scan. If several layers share one tool reference, the one returned
            // follows dictionary enumeration order. With no match, the default pair has a null
            // Key.
            Layer toolLayer = _toolReferenceMap.FirstOrDefault(r => r.Value.Equals(toolRef)).Key;

            if (toolLayer == null)
            {
                // An unmapped tool gets a new layer named after it, and that layer is registered
                // so later calls return the same instance.
                toolLayer = new Layer(tool.Name);
                _toolReferenceMap.Add(toolLayer, toolRef);
            }

            return toolLayer;
        }

        public Tool GetTool(Layer layer)
        {
            ToolReference toolRef;
            
            // An unmapped layer yields null. A layer that is mapped passes straight to
            // ToolCollection.GetTool.
            return _toolReferenceMap.TryGetValue(layer, out toolRef) ? _toolCollection.GetTool(toolRef) : null;
        }

        public bool IsCutLayer(Layer layer)
        {
            Tool tool = GetTool(layer);

            // An unmapped layer counts as not a cut layer.
            return tool != null && tool.ProcessType == ProcessType.Cut;
        }

        /// <summary>
        /// Confirm that the specified entity type can produce output on the specified layer.  If not, 
        /// reset the layer to reference, since reference entities are always valid.
        /// </summary>
        /// <param name="initialLayer"></param>
        /// <param name="entityType"></param>
        /// <returns></returns>
        public Layer ValidateLayer(Layer initialLayer, Type entityType)
        {
            ToolReference toolRef;

            // An unmapped layer cannot produce output, so it becomes reference.
            if (!_toolReferenceMap.TryGetValue(initialLayer, out toolRef))
            {
                return Core.Project.DefaultReferenceLayer;
            }

            return ProcessTypeUtilities.GetProcessTypesByEntityType(entityType).Contains(toolRef.ProcessType) ? 
                initialLayer : Core.Project.DefaultReferenceLayer;
        }

        /// <summary>
        /// Notches without a parent entity are placed on a layer chosen by their style.
        /// </summary>
        /// <param name="notchStyle"></param>
        /// <param name="parentEntity"></param>
        /// <returns></returns>
        public Layer GetNotchLayer(Style notchStyle, ContinuousEntity parentEntity)
        {
            if (parentEntity == null)
            {
                // Parentless notches are placed by style; every style goes to the notch layer.
                switch (notchStyle)
                {
                    case Style.Slit:
                        return Core.Project.DefaultNotchLayer;
                    default:
                        return Core.Project.DefaultNotchLayer;
                }
            }

            if (parentEntity.Layer == Core.Project.DefaultPlotLayer)
            {
                return Core.Project.DefaultPlotLayer;
            }

            // A notch follows a plot or reference parent. A parent on any other layer, cut
            // included, sends the notch to the notch layer.
            return parentEntity.Layer == Core.Project.DefaultReferenceLayer ? Core.Project.DefaultReferenceLayer : Core.Project.DefaultNotchLayer;
        }

        /// <summary>
        /// Get the layer based on type.
        /// </summary>
        /// <param name="plotType"></param>
        /// <param name="anchorType"></param>
        /// <returns></returns>
        public Layer GetAnchorLayer(int plotType, AnchorEntityType anchorType)
        {
            // The numeric code uses the same table as the string form: 0 plot, 1 cut, 2 reference,
            // 3 cut2, 4 crease.
            return GetAnchorLayerFromPsxmlString(plotType.ToString(), anchorType);
        }

        /// <summary>
        /// Gets the layer from a passmark layer
        /// </summary>
        /// <param name="plotLayer"></param>
        /// <returns></returns>
        public Layer GetLayerFromNtvString(string plotLayer)
        {
            // Matching ignores case, so "r" and "R" are equal. Any other text, including empty,
            // gives reference, and null throws.
            string layer = plotLayer.ToUpper();

            if (layer == "R")
            {
                return Core.Project.DefaultReferenceLayer;
            }
            if (layer == "C")
            {
                return Core.Project.DefaultCutLayer;
            }
            if (layer == "P")
            {
                return Core.Project.DefaultPlotLayer;
            }

            return Core.Project.DefaultReferenceLayer;
        }

        /// <summary>
        /// Use this to convert a layer from a mastercam file into a layer for an nvc file
        /// </summary>
        /// <param name="plotLayer"></param>
        /// <returns></returns>
        public Layer GetLayerFromPsxmlString(string plotLayer)
        {
            // Names are compared in lower case, but digit codes are compared against the raw
            // string. For example, "CUT2" and "3" both give cut2, and anything unrecognised gives
            // reference.
            string layer = plotLayer.ToLower();

            if (layer == "ref" || plotLayer == "2")
            {
                return Core.Project.DefaultReferenceLayer;
            }
            if (layer == "cut" || layer == "cut1" || plotLayer == "1")
            {
                return Core.Project.DefaultCutLayer;
            }
            if (layer == "cut2" || plotLayer == "3")
            {
                return Core.Project.DefaultCut2Layer;
            }
            if (layer == "plot" || plotLayer == "0")
            {
                return Core.Project.DefaultPlotLayer;
            }
            if (layer == "crease" || plotLayer == "4")
            {
                return Core.Project.DefaultCreaseLayer;
            }

            return Core.Project.DefaultReferenceLayer;
        }

        public Layer GetNotchLayerFromPsxmlString(string plotLayer)
        {
            Layer layer = GetLayerFromPsxmlString(plotLayer);

            // Unrecognised or reference strings put notches on plot rather than reference. Cut and
            // cut2 become the notch layer, while plot and crease pass through.
            if (layer == Core.Project.DefaultReferenceLayer)
            {
                return Core.Project.DefaultPlotLayer;
            }
            
            return layer == Core.Project.DefaultCutLayer || layer == Core.Project.DefaultCut2Layer ? Core.Project.DefaultNotchLayer : layer;
        }

        public Layer GetAnchorLayerFromPsxmlString(string plotLayer, AnchorEntityType entityType)
        {
            Layer layer = GetLayerFromPsxmlString(plotLayer);

            // Only point anchors on cut are moved to drill. Cut2 and all other anchor types keep
            // their layer.
            return entityType == AnchorEntityType.Point && layer == Core.Project.DefaultCutLayer ? Core.Project.DefaultDrillLayer : layer;
        }
    }
}
