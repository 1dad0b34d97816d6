/*
 * Resolves the project layer of each DXF entity through the injected DxfUtilities and hands the
 * entity, the units, the target collection and that layer to the matching static method of
 * ToEntityConversionFunctions, which adds the converted result to entities. Every method takes the
 * same five parameters, even where options or importLayers go unused. For lines, rays, xlines,
 * polylines, lightweight and 3D polylines, solids and Polyline2DSpline entities, the LeftToRight
 * variant is picked only when DxfLoadOptions.IsForcingCutLinesLeftToRight is set and ImportLayers
 * reports the resolved layer as a cut layer. The class holds no state besides the utilities
 * object, whose layer lookup depends on that object's DxfModel and LayerMap.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Logging;
using Quaneren.Core.Plotting;
using WW.Cad.Model.Entities;
using WW.Cad.Util;
using WW.Math;
using WW.Math.Geometry;
namespace Quaneren.Conversion.Dxf.Dxf
{
    public class DxfToEntityConversionFunctions
    {
        /// <summary>
        /// Every layer lookup goes through this object: GetLayerFromEntity maps by DXF layer name
        /// when a model is set, and by color otherwise.
        /// </summary>
        private readonly DxfUtilities _dxfUtilities;

        public DxfToEntityConversionFunctions(DxfUtilities dxfUtilities)
        {
            _dxfUtilities = dxfUtilities;
        }

        /// <summary>
        /// Arcs, circles and ellipses ignore options and importLayers, so they never reach a
        /// LeftToRight variant, even on a cut layer.
        /// </summary>
        public void ConvertArc(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, DxfLoadOptions options, ImportLayers importLayers)
        {
            ToEntityConversionFunctions.ConvertArc(dxfEntity, units, entities, _dxfUtilities.GetLayerFromEntity(dxfEntity));
        }

        public void ConvertCircle(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, DxfLoadOptions options, ImportLayers importLayers)
        {
            ToEntityConversionFunctions.ConvertCircle(dxfEntity, units, entities, _dxfUtilities.GetLayerFromEntity(dxfEntity));
        }

        public void ConvertEllipse(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, DxfLoadOptions options, ImportLayers importLayers)
        {
            ToEntityConversionFunctions.ConvertEllipse(dxfEntity, units, entities, _dxfUtilities.GetLayerFromEntity(dxfEntity));
        }

        public void ConvertLine(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, DxfLoadOptions options, ImportLayers importLayers)
        {
            var quanerenLayer = _dxfUtilities.GetLayerFromEntity(dxfEntity);

            // Both conditions must hold. With the option set but the entity resolved to, for
            // example, the default reference layer, the plain ConvertLine runs, and a cut-layer
            // line with the option off also runs the plain one.
            if (options.IsForcingCutLinesLeftToRight && importLayers.IsCutLayer(quanerenLayer))
            {
                ToEntityConversionFunctions.ConvertLineLeftToRight(dxfEntity, units, entities, quanerenLayer);
            }
            else
            {
                ToEntityConversionFunctions.ConvertLine(dxfEntity, units, entities, quanerenLayer);
            }
        }

        public void ConvertRay(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, DxfLoadOptions options, ImportLayers importLayers)
        {
            var quanerenLayer = _dxfUtilities.GetLayerFromEntity(dxfEntity);

            // This follows the same rule as lines, and the layer is looked up again from the same
            // entity for the call itself.
            if (options.IsForcingCutLinesLeftToRight && importLayers.IsCutLayer(quanerenLayer))
            {
                ToEntityConversionFunctions.ConvertRayLeftToRight(dxfEntity, units, entities, _dxfUtilities.GetLayerFromEntity(dxfEntity));
            }
            else
            {
                ToEntityConversionFunctions.ConvertRay(dxfEntity, units, entities, _dxfUtilities.GetLayerFromEntity(dxfEntity));
            }
        }

        public void ConvertXLine(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, DxfLoadOptions options, ImportLayers importLayers)
        {
            var quanerenLayer = _dxfUtilities.GetLayerFromEntity(dxfEntity);

            if (options.IsForcingCutLinesLeftToRight && importLayers.IsCutLayer(quanerenLayer))
            {
                ToEntityConversionFunctions.ConvertXLineLeftToRight(dxfEntity, units, entities, _dxfUtilities.GetLayerFromEntity(dxfEntity));
            }
            else
            {
                ToEntityConversionFunctions.ConvertXLine(dxfEntity, units, entities, _dxfUtilities.GetLayerFromEntity(dxfEntity));
            }
        }

        /// <summary>
        /// Points receive the whole options and importLayers objects, so any option handling for
        /// points happens inside ToEntityConversionFunctions.ConvertPoint.
        /// </summary>
        public void ConvertPoint(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, DxfLoadOptions options, ImportLayers importLayers)
        {
            ToEntityConversionFunctions.ConvertPoint(dxfEntity, units, entities, _dxfUtilities.GetLayerFromEntity(dxfEntity), options, importLayers);
        }

        public void ConvertPolyline(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, DxfLoadOptions options, ImportLayers importLayers)
        {
            var quanerenLayer = _dxfUtilities.GetLayerFromEntity(dxfEntity);

            if (options.IsForcingCutLinesLeftToRight && importLayers.IsCutLayer(quanerenLayer))
            {
                ToEntityConversionFunctions.ConvertPolylineLeftToRight(dxfEntity, units, entities, _dxfUtilities.GetLayerFromEntity(dxfEntity));
            }
            else
            {
                ToEntityConversionFunctions.ConvertPolyline(dxfEntity, units, entities, _dxfUtilities.GetLayerFromEntity(dxfEntity));
            }
        }

        public void ConvertLwPolyline(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, DxfLoadOptions options, ImportLayers importLayers)
        {
            var quanerenLayer = _dxfUtilities.GetLayerFromEntity(dxfEntity);

            if (options.IsForcingCutLinesLeftToRight && importLayers.IsCutLayer(quanerenLayer))
            {
                ToEntityConversionFunctions.ConvertLwPolylineLeftToRight(dxfEntity, units, entities, _dxfUtilities.GetLayerFromEntity(dxfEntity));
            }
            else
            {
                ToEntityConversionFunctions.ConvertLwPolyline(dxfEntity, units, entities, _dxfUtilities.GetLayerFromEntity(dxfEntity));
            }
        }

        /// <summary>
        /// 3D polylines follow the same cut-layer rule under the Polyline3D method names.
        /// </summary>
        public void Convert3DPolyline(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, DxfLoadOptions options, ImportLayers importLayers)
        {
            var quanerenLayer = _dxfUtilities.GetLayerFromEntity(dxfEntity);

            if (options.IsForcingCutLinesLeftToRight && importLayers.IsCutLayer(quanerenLayer))
            {
                ToEntityConversionFunctions.ConvertPolyline3DLeftToRight(dxfEntity, units, entities, _dxfUtilities.GetLayerFromEntity(dxfEntity));
            }
            else
            {
                ToEntityConversionFunctions.ConvertPolyline3D(dxfEntity, units, entities, _dxfUtilities.GetLayerFromEntity(dxfEntity));
            }
        }

        /// <summary>
        /// Solids are handled like the line-type entities: on a cut layer with the option set, they
        /// also go to the LeftToRight variant.
        /// </summary>
        public void ConvertSolid(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, DxfLoadOptions options, ImportLayers importLayers)
        {
            var quanerenLayer = _dxfUtilities.GetLayerFromEntity(dxfEntity);

            if (options.IsForcingCutLinesLeftToRight && importLayers.IsCutLayer(quanerenLayer))
            {
                ToEntityConversionFunctions.ConvertSolidLeftToRight(dxfEntity, units, entities, _dxfUtilities.GetLayerFromEntity(dxfEntity));
            }
            else
            {
                ToEntityConversionFunctions.ConvertSolid(dxfEntity, units, entities, _dxfUtilities.GetLayerFromEntity(dxfEntity));
            }
        }

        /// <summary>
        /// Splines have no LeftToRight branch, unlike the Polyline2DSpline entities handled next.
        /// </summary>
        public void ConvertSpline(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, DxfLoadOptions options, ImportLayers importLayers)
        {
            ToEntityConversionFunctions.ConvertSpline(dxfEntity, units, entities, _dxfUtilities.GetLayerFromEntity(dxfEntity));
        }

        /// <summary>
        /// This keeps the same cut-layer rule as the other polylines.
        /// </summary>
        public void ConvertPolyline2DSpline(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, DxfLoadOptions options, ImportLayers importLayers)
        {
            var layer = _dxfUtilities.GetLayerFromEntity(dxfEntity);
            if (options.IsForcingCutLinesLeftToRight && importLayers.IsCutLayer(layer))
            {
                ToEntityConversionFunctions.ConvertPolyline2DSplineLeftToRight(dxfEntity, units, entities, _dxfUtilities.GetLayerFromEntity(dxfEntity));
            }
            else
            {
                ToEntityConversionFunctions.ConvertPolyline2DSpline(dxfEntity, units, entities, _dxfUtilities.GetLayerFromEntity(dxfEntity));
            }
        }
       

        /// <summary>
        /// Text receives importLayers and only the ConvertTextElementOption setting from options,
        /// not the whole options object.
        /// </summary>
        public void ConvertText(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, DxfLoadOptions options, ImportLayers importLayers)
        {
            ToEntityConversionFunctions.ConvertText(dxfEntity, units, entities, _dxfUtilities.GetLayerFromEntity(dxfEntity), importLayers, options.ConvertTextElementOption);
        }

        /// <summary>
        /// MText takes the same two extra arguments as ConvertText.
        /// </summary>
        public void ConvertMText(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, DxfLoadOptions options, ImportLayers importLayers)
        {
            ToEntityConversionFunctions.ConvertMText(dxfEntity, units, entities, _dxfUtilities.GetLayerFromEntity(dxfEntity), importLayers, options.ConvertTextElementOption);
        }
        /// <summary>
        /// Attribute definitions receive only the entity, units, target collection and layer, and
        /// options and importLayers are not forwarded.
        /// </summary>
        public void ConvertAttributeDefinition(WW.Cad.Model.Entities.DxfEntity dxfEntity, Quaneren.Core.LengthUnits units,
            Quaneren.Core.Entities.EntityCollection entities, Quaneren.Conversion.Dxf.DxfLoadOptions options, Quaneren.Conversion.ImportLayers importLayers)
        {
            ToEntityConversionFunctions.ConvertAttributeDefinition(dxfEntity, units, 
                entities, _dxfUtilities.GetLayerFromEntity(dxfEntity));
        }

    }
}
