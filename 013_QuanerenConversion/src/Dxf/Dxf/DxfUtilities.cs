/*
 * Maps DXF entity colors and layers to project layers on import, and maps tool references back to
 * DXF layer names and colors on export. Built-in layers come from ACI indices 1, 2, 3 and 6 or
 * from the Indigo, Brown and LightGreen colors, and other indices or names are resolved through
 * the inherited GetCustomLayer. GetLayerFromEntity prefers the DXF layer name in LayerMap when a
 * DxfModel is set, and otherwise uses the color rules in GetLayerFromEntityLegacy, which defers to
 * the layer name whenever color yields only the reference layer. IsCustomLayer applies matching
 * rules to report whether an entity falls outside the built-in layers.
 */
using System.Collections.Generic;
using Quaneren.Conversion.Dxf.Dxf;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Tables;
using WW.Math;
using Point = Quaneren.Core.Geometry.Point2d;

namespace Quaneren.Conversion.Dxf.Dxf
{
    using Project = Quaneren.Core.Project;
    public class DxfUtilities : Utilities
    {


        #region ------------------------- PUBLIC METHODS --------------------------------

        /// <summary>
        /// Because &amp;&amp; binds before ||, this reads as indices 1 to 3, or 6, or one of three
        /// EntityColors indices, which are exactly the indices GetLayerFromColorIndex maps to
        /// built-in layers. Index 4, for example, is not a default index unless it equals one of
        /// those three.
        /// </summary>
        public override bool IsDefaultColorIndex(int index)
        {
            return 1 <= index && index <= 3 ||
                   index == 6 ||
                   index == EntityColors.Indigo.ColorIndex ||
                   index == EntityColors.Brown.ColorIndex ||
                   index == EntityColors.LightGreen.ColorIndex;
        }

        /// <summary>
        /// Returns true when the entity's color or layer points outside the built-in layers, with
        /// layerName set to the color index as text, or to the DXF layer name when no index
        /// applied. If TryGetLayerFromName already maps the layer name, the result is false, even
        /// though layerName may have been set.
        /// </summary>
        public override bool IsCustomLayer(DxfEntity entity, out string layerName)
        {
            layerName = "";
            switch (entity.Color.ColorType)
            {
                case ColorType.ByLayer:
                    // When the layer's color is not an index, layerName stays empty here, so the
                    // DXF layer name is used below.
                    if (entity.Layer.Color.ColorType == ColorType.ByColorIndex)
                    {
                        if (IsDefaultColorIndex(entity.Layer.Color.ColorIndex))
                        {
                            return false;
                        }

                        if (entity.Layer.Color.ColorIndex >= 0 && entity.Layer.Color.ColorIndex <= 255)
                        {
                            layerName = (entity.Layer.Color.ColorIndex).ToString();
                        }
                    }

                    break;

                case ColorType.ByColor:
                    // An explicit color equal to one of the seven built-in EntityColors is not
                    // custom, and any other color uses its ColorIndex as the name when it lies in
                    // 0 to 255.
                    if (entity.Color == EntityColors.Red ||
                        entity.Color == EntityColors.Yellow ||
                        entity.Color == EntityColors.Green ||
                        entity.Color == EntityColors.Purple ||
                        entity.Color == EntityColors.Indigo ||
                        entity.Color == EntityColors.Brown ||
                        entity.Color == EntityColors.LightGreen)
                    {
                        return false;
                    }

                    if (entity.Color.ColorIndex >= 0 && entity.Color.ColorIndex <= 255)
                    {
                        layerName = (entity.Color.ColorIndex).ToString();
                    }

                    break;


                case ColorType.ByColorIndex:
                    // This case reads the entity's own color index.
                    if (IsDefaultColorIndex(entity.Color.ColorIndex))
                    {
                        return false;
                    }

                    if (entity.Color.ColorIndex >= 0 &&
                        entity.Color.ColorIndex <= 255)
                    {
                        layerName = (entity.Color.ColorIndex).ToString();
                    }

                    break;

            }

            // Color types not handled by the switch leave layerName empty and are decided by the
            // layer name alone.
            if (TryGetLayerFromName(entity.Layer.Name, out var mappedLayer))
            {
                return false;
            }
            if (string.IsNullOrEmpty(layerName))
            {
                layerName = entity.Layer.Name;
            }
            return true;
        }

        /// <summary>
        /// The DxfModel path needs the entity's DXF layer name as a key in LayerMap, and a null
        /// model or a missing name both fall back to the color rules.
        /// </summary>
        public override Core.Layer GetLayerFromEntity(DxfEntity entity)
        {
            if (DxfModel == null)
            {
                return GetLayerFromEntityLegacy(entity);
            }
            else
            {
                var dxfLayer = DxfModel.GetLayer(entity);

                if (LayerMap.TryGetValue(dxfLayer.Name, out var layer))
                {
                    return layer;
                }
                else
                {
                    return GetLayerFromEntityLegacy(entity);
                }
            }
        }

        /// <summary>
        /// Starts from the reference layer, so an unhandled color type, a ByLayer layer color that
        /// is not an index, yellow and index 2 all end in the name lookup. For example, a red
        /// entity returns the cut layer at once, while a yellow entity on a DXF layer that
        /// TryGetLayerFromName maps gets that mapped layer.
        /// </summary>
        private Core.Layer GetLayerFromEntityLegacy(DxfEntity entity)
        {
            var quanerenLayer = Project.DefaultReferenceLayer;
            switch (entity.Color.ColorType)
            {
                case ColorType.ByLayer:
                    if (entity.Layer.Color.ColorType == ColorType.ByColorIndex)
                    {
                        quanerenLayer = GetLayerFromColorIndex(entity.Layer.Color.ColorIndex);
                    }
                    break;
                case ColorType.ByColor:
                    if (entity.Color == EntityColors.Red)
                    {
                        quanerenLayer = Project.DefaultCutLayer;
                    }
                    else if (entity.Color == EntityColors.Yellow)
                    {
                        quanerenLayer = Project.DefaultReferenceLayer;
                    }
                    else if (entity.Color == EntityColors.Green)
                    {
                        quanerenLayer = Project.DefaultPlotLayer;
                    }
                    else if (entity.Color == EntityColors.Purple)
                    {
                        quanerenLayer = Project.DefaultCut2Layer;
                    }
                    else if (entity.Color == EntityColors.Indigo)
                    {
                        quanerenLayer = Project.DefaultNotchLayer;
                    }
                    else if (entity.Color == EntityColors.Brown)
                    {
                        quanerenLayer = Project.DefaultDrillLayer;
                    }
                    else if (entity.Color == EntityColors.LightGreen)
                    {
                        quanerenLayer = Project.DefaultPrintLayer;
                    }
                    else 
                    {
                        // Any other explicit color is keyed by its color index, cast to int.
                        quanerenLayer =  GetCustomLayer((int)entity.Color.ColorIndex);
                    }

                    break;
                case ColorType.ByColorIndex:
                    quanerenLayer = GetLayerFromColorIndex(entity.Color.ColorIndex);
                    break;
            }

            // A custom layer from GetCustomLayer also returns here, as long as it is not the
            // reference layer.
            if (quanerenLayer != Project.DefaultReferenceLayer)
            {
                return quanerenLayer;
            }
            else
            {
                if (TryGetLayerFromName(entity.Layer.Name, out var mappedLayer))
                {
                    return mappedLayer;
                }
                else
                {
                    return GetCustomLayer(entity.Layer.Name);
                }
            }
        }

        public override Core.Layer GetLayerFromColorIndex(int index)
        {
            switch (index)
            {
                case 1:
                    return Project.DefaultCutLayer;
                case 2:
                    return Project.DefaultReferenceLayer;
                case 3:
                    return Project.DefaultPlotLayer;
                case 6:
                    return Project.DefaultCut2Layer;
                default:
                    if (index == EntityColors.Indigo.ColorIndex)
                    {
                        return Project.DefaultNotchLayer;
                    }
                    if (index == EntityColors.Brown.ColorIndex)
                    {
                        return Project.DefaultDrillLayer;
                    }
                    if (index == EntityColors.LightGreen.ColorIndex)
                    {
                        return Project.DefaultPrintLayer;
                    }
                    return GetCustomLayer(index);
            }
        }

        /// <summary>
        /// Works in the export direction: it looks up the tool reference for the project entity's
        /// layer and writes the matching DXF layer and color onto the DXF entity. Without a tool
        /// reference only the color is set, to yellow, and the layer is left as it is, while a
        /// process type missing from layerMap throws ArgumentException.
        /// </summary>
        public static void GetDxfLayerFromEntity(Entity ps8Entity, ToolReferenceMap toolMap, DxfEntity entity, Dictionary<ProcessType, List<DxfLayerProperties>> layerMap)
        {
            ToolReference toolRef = null;
            if (toolMap.TryGetValue(ps8Entity.Layer, out var temp))
            {
                toolRef = temp;
            }

            if (toolRef == null)
            {
                entity.Color = EntityColors.Yellow;
            }
            else
            {
                if (layerMap.TryGetValue(toolRef.ProcessType, out var properties))
                {
                    //  Inspection ToolReferences and Event ToolReferences do not have the same index as the DXF layerMap is using.
                    var index = properties.Count > toolRef.Index ? toolRef.Index : 0;
                    // With three properties and a tool index of 5, the index falls back to 0, so
                    // the first entry for that process type is used.
                    entity.Layer = new DxfLayer(properties[index].Name);
                    entity.Color = properties[index].Color;
                }
                else
                {
                    throw new System.ArgumentException($"Unknown process type in DXF export: {toolRef.ProcessType}");
                }
            }
        }

        #endregion
    }
}
