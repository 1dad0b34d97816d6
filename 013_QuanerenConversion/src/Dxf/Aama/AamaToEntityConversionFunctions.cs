/*
 * Turns the DXF entities of an AAMA file into the program's entities. Each public Convert method
 * first resolves an output layer through GetLayer, then hands the entity and that layer to the
 * matching shared ToEntityConversionFunctions routine; a null layer drops the entity. GetLayer
 * reads the AAMA layer number through the injected AamaUtilities: internal lines (8) and sew lines
 * (14) follow the load options, and every other number keeps its usual mapping. ConvertDrillHole
 * and the notch line methods work differently. They skip GetLayer, build their entities directly
 * on fixed drill or notch layers, and apply the DXF entity's transform themselves.
 */
using System;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using WW.Cad.Model.Entities;
using WW.Math;

namespace Quaneren.Conversion.Dxf.Aama {
    using Project = Quaneren.Core.Project;
    /// <summary>
    /// Adapts each DXF entity type of an AAMA file to the shared conversion routines, taking the
    /// output layer from the AAMA layer number. Internal lines (layer 8) and sew lines (layer 14)
    /// follow the load options: marked, reference, or left out.
    /// </summary>
    public class AamaToEntityConversionFunctions {
        /// <summary>
        /// Every layer decision in this class goes through this helper, so its layer numbers and
        /// custom layer mapping decide where each converted entity lands.
        /// </summary>
        private readonly AamaUtilities _aamaUtilities;

        public AamaToEntityConversionFunctions(AamaUtilities aamaUtilities) {
            _aamaUtilities = aamaUtilities;
        }

        /// <summary>
        /// Each Convert method has this shape: a null layer means the load options leave this
        /// entity's lines out, so nothing is added to entities. Only the point and text converters
        /// pass options or importLayers on.
        /// </summary>
        public void ConvertArc(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, DxfLoadOptions options, ImportLayers importLayers) {
            var layer = GetLayer(dxfEntity, options);
            if(layer != null)
                ToEntityConversionFunctions.ConvertArc(dxfEntity, units, entities, layer);
        }

        public void ConvertCircle(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, DxfLoadOptions options, ImportLayers importLayers) {
            var layer = GetLayer(dxfEntity, options);
            if(layer != null)
                ToEntityConversionFunctions.ConvertCircle(dxfEntity, units, entities, layer);
        }

        public void ConvertEllipse(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, DxfLoadOptions options, ImportLayers importLayers) {
            var layer = GetLayer(dxfEntity, options);
            if(layer != null)
                ToEntityConversionFunctions.ConvertEllipse(dxfEntity, units, entities, layer);
        }

        public void ConvertLine(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, DxfLoadOptions options, ImportLayers importLayers) {
            var layer = GetLayer(dxfEntity, options);
            if(layer != null)
                ToEntityConversionFunctions.ConvertLine(dxfEntity, units, entities, layer);
        }

        public void ConvertRay(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, DxfLoadOptions options, ImportLayers importLayers) {
            var layer = GetLayer(dxfEntity, options);
            if(layer != null)
                ToEntityConversionFunctions.ConvertRay(dxfEntity, units, entities, layer);
        }

        public void ConvertXLine(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, DxfLoadOptions options, ImportLayers importLayers) {
            var layer = GetLayer(dxfEntity, options);
            if(layer != null)
                ToEntityConversionFunctions.ConvertXLine(dxfEntity, units, entities, layer);
        }

        public void ConvertPoint(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, DxfLoadOptions options, ImportLayers importLayers) {
            var layer = GetLayer(dxfEntity, options);
            // Points also get the options and importLayers. This is unlike the line and curve
            // types, which need only the layer.
            if(layer != null)
                ToEntityConversionFunctions.ConvertPoint(dxfEntity, units, entities, layer, options, importLayers);
        }

        public void ConvertPolyline(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, DxfLoadOptions options, ImportLayers importLayers) {
            var layer = GetLayer(dxfEntity, options);
            if(layer != null)
                ToEntityConversionFunctions.ConvertPolyline(dxfEntity, units, entities, layer);
        }

        public void Convert3DPolyline(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, DxfLoadOptions options, ImportLayers importLayers) {
            var layer = GetLayer(dxfEntity, options);
            if(layer != null)
                ToEntityConversionFunctions.ConvertPolyline3D(dxfEntity, units, entities, layer);
        }

        public void ConvertSolid(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, DxfLoadOptions options, ImportLayers importLayers) {
            var layer = GetLayer(dxfEntity, options);
            if(layer != null)
                ToEntityConversionFunctions.ConvertSolid(dxfEntity, units, entities, layer);
        }

        public void ConvertLwPolyline(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, DxfLoadOptions options, ImportLayers importLayers) {
            var layer = GetLayer(dxfEntity, options);
            if(layer != null)
                ToEntityConversionFunctions.ConvertLwPolyline(dxfEntity, units, entities, layer);
        }

        public void ConvertSpline(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, DxfLoadOptions options, ImportLayers importLayers) {
            var layer = GetLayer(dxfEntity, options);
            if(layer != null)
                ToEntityConversionFunctions.ConvertSpline(dxfEntity, units, entities, layer);
        }

        public void ConvertPolyline2DSpline(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, DxfLoadOptions options, ImportLayers importLayers) {
            var layer = GetLayer(dxfEntity, options);
            if(layer != null)
                ToEntityConversionFunctions.ConvertPolyline2DSpline(dxfEntity, units, entities, layer);
        }

        public void ConvertText(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, DxfLoadOptions options, ImportLayers importLayers) {
            var layer = GetLayer(dxfEntity, options);
            // Text passes importLayers and the options' text element choice through; MText below
            // does the same.
            if(layer != null)
                ToEntityConversionFunctions.ConvertText(dxfEntity, units, entities, layer, importLayers, options.ConvertTextElementOption);
        }

        public void ConvertMText(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, DxfLoadOptions options, ImportLayers importLayers) {
            var layer = GetLayer(dxfEntity, options);
            if(layer != null)
                ToEntityConversionFunctions.ConvertMText(dxfEntity, units, entities, layer, importLayers, options.ConvertTextElementOption);
        }

        /// <summary>
        /// A drill hole point (layer 13): a point on the drill layer, sized by the point's
        /// thickness and never below 0.0195.
        /// </summary>
        public void ConvertDrillHole(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities) {
            // Only a DxfPoint is accepted. Any other entity throws instead of being skipped, so a
            // wrong entity stops the conversion.
            if(!(dxfEntity is DxfPoint point))
                throw new InvalidOperationException("Entity must be a Point.");

            var position = point.Position;
            // The entity's transform is applied only when it is not the identity. The identity
            // would leave the position unchanged, so the check only saves the work.
            if(!point.Transform.Equals(Matrix4D.Identity))
                position = point.Transform.Transform(position);

            // The thickness is converted to native units and floored at 0.0195. For example, a
            // thickness of 0 gives a size of 0.0195, while one that converts to 0.05 stays 0.05.
            var size = Math.Max(Utilities.ToNative(point.Thickness, units), 0.0195);
            // The hole always goes on the default drill layer with rotation 0, whatever layer the
            // DXF point was on.
            entities.Add(new PointEntity(Project.DefaultDrillLayer, Project.DefaultSecondaryLayers, Utilities.ToPoint(position, units), 0, new NonnegativeDouble(size, 1e-5)));
        }

        /// <summary>
        /// A notch line as a line entity on the notch layer; it only carries the notch geometry.
        /// </summary>
        public LineEntity ConvertToLineEntity(DxfLine dxfLine, LengthUnits units) {
            // The layer is fixed to the notch layer, so neither the DXF layer nor the load options
            // affect notch lines.
            return new LineEntity(Project.DefaultNotchLayer, Project.DefaultSecondaryLayers, ConvertToLine2D(dxfLine, units));
        }

        public Line2d ConvertToLine2D(DxfLine dxfLine, LengthUnits units) {
            var start = dxfLine.Start;
            var end = dxfLine.End;
            // Both ends go through the same transform, so the line keeps its shape after any scale
            // or rotation in it.
            if(!dxfLine.Transform.Equals(Matrix4D.Identity)) {
                start = dxfLine.Transform.Transform(start);
                end = dxfLine.Transform.Transform(end);
            }
            // Both ends are converted from the given units by Utilities.ToPoint before the Line2d
            // is built.
            return new Line2d(Utilities.ToPoint(start, units), Utilities.ToPoint(end, units));
        }

        /// <summary>
        /// The entity's output layer; null when the load options leave its lines out.
        /// </summary>
        private Layer GetLayer(DxfEntity dxfEntity, DxfLoadOptions options) {
            // A layer name that is not a number reads as -1 and falls to the default branch, where
            // GetLayerFromEntity maps it by name. For example, layer "8" follows
            // options.InternalLines, "14" follows options.SewLines, and "1" goes to the cut layer.
            switch(_aamaUtilities.GetLayerAsInt(dxfEntity)) {
                case AamaUtilities.InternalLinesLayer:
                    return GetToolOptionLayer(options.InternalLines);
                case AamaUtilities.SewLinesLayer:
                    return GetToolOptionLayer(options.SewLines);
                default:
                    return _aamaUtilities.GetLayerFromEntity(dxfEntity);
            }
        }

        /// <summary>
        /// Mark sends the lines to the plot layer and Reference sends them to the reference layer.
        /// Any other option returns null, and the calling Convert method then adds nothing.
        /// </summary>
        private static Layer GetToolOptionLayer(AamaToolOption option) {
            switch(option) {
                case AamaToolOption.Mark:
                    return Project.DefaultPlotLayer;
                case AamaToolOption.Reference:
                    return Project.DefaultReferenceLayer;
                default:
                    return null;
            }
        }
    }
}
