/*
 * Reads a DXF drawing through the WW.Cad model and turns it into a list of nesting patterns.
 * BuildPatterns is the entry point: it first creates the static converter state if needed, then
 * takes a loaded file from the options or opens one, maps custom layers to import layers, and
 * converts every block definition into a cache. It then walks the model-space entities. Inserts
 * are expanded from that cache and placed by scale, rotation and insertion point, while other
 * entities go through a dictionary of converters keyed by type; types with no entry are dropped.
 * If the model has no blocks and no entities, paper-space layouts are read instead, and each
 * non-empty result is trimmed, centred and turned into a pattern.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting;
using Quaneren.Core.Slicer;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Objects;
using WW.Cad.Model.Tables;

namespace Quaneren.Conversion.Dxf.Dxf
{
    using Project = Quaneren.Core.Project;
    public static class DxfImport
    {
        /// <summary>
        /// Shared static state, created once by BuildPatterns. LoadBlock, ImportAsSinglePattern and
        /// LoadFromPaperSpace read _conversionDictionary directly, so they work only after
        /// BuildPatterns has set it.
        /// </summary>
        private static DxfUtilities _utilities;
        private static DxfToEntityConversionFunctions _conversionFunctions;
        private static Dictionary<Type, EntityConversionFunction> _conversionDictionary;

        /// <summary>
        /// Keys are exact runtime types, and callers look up entity.GetType(). A derived DXF type
        /// is converted only if it has its own entry.
        /// </summary>
        public static Dictionary<Type, EntityConversionFunction> GetDxfEntityConversionDictionary(DxfToEntityConversionFunctions functions)
        {
            return new Dictionary<Type, EntityConversionFunction>
            {
                {typeof (DxfArc), functions.ConvertArc},
                {typeof (DxfCircle), functions.ConvertCircle},
                {typeof (DxfEllipse), functions.ConvertEllipse},
                {typeof (DxfLine), functions.ConvertLine},
                {typeof (DxfRay), functions.ConvertRay},
                {typeof (DxfXLine), functions.ConvertXLine},
                {typeof (DxfPoint), functions.ConvertPoint},
                {typeof (DxfPolyline2D), functions.ConvertPolyline},
                {typeof (DxfPolyline3D), functions.Convert3DPolyline},
                {typeof (DxfSolid), functions.ConvertSolid},
                {typeof (DxfLwPolyline), functions.ConvertLwPolyline},
                {typeof (DxfSpline), functions.ConvertSpline},
                {typeof (DxfPolyline2DSpline), functions.ConvertPolyline2DSpline},
                {typeof (DxfText), functions.ConvertText},
                {typeof (DxfMText), functions.ConvertMText},
                {typeof (DxfAttributeDefinition), functions.ConvertAttributeDefinition}
            };
        }

        /// <summary>
        /// Converters return nothing; each appends its result to entityCollection, so one
        /// collection can gather the output of many entities.
        /// </summary>
        public delegate void EntityConversionFunction(
            DxfEntity dxfEntity,
            LengthUnits lengthUnits,
            EntityCollection entityCollection,
            DxfLoadOptions options,
            ImportLayers layers);

        /// <summary>
        /// A null block yields an empty collection. A nested insert is resolved through
        /// ConvertDxfInsert, which reads knownBlocks and recurses here when the referenced block is
        /// not cached yet.
        /// </summary>
        private static EntityCollection LoadBlock(
            DxfBlock block,
            LengthUnits units,
            DxfLoadOptions options,
            Dictionary<DxfTableRecord, EntityCollection> knownBlocks,
            ImportLayers importLayers)
        {
            EntityCollection returnCollection = new EntityCollection();
            if (block == null)
                return returnCollection;

            foreach (var entity in block.Entities)
            {
                if (entity is DxfInsert dxfInsert)
                {
                    returnCollection.AddRange(ConvertDxfInsert(dxfInsert, units, options, knownBlocks, importLayers));
                    continue;
                }

                // Entity types with no converter, such as dimensions, are silently skipped.
                if (_conversionDictionary.TryGetValue(entity.GetType(), out var conversionFunctionEntry))
                    conversionFunctionEntry(entity, units, returnCollection, options, importLayers);
            }

            return returnCollection;
        }

        private static EntityCollection ConvertDxfInsert(
            DxfInsert dxfInsert,
            LengthUnits units,
            DxfLoadOptions options,
            Dictionary<DxfTableRecord, EntityCollection> blocks,
            ImportLayers importLayers)
        {
            // An insert that references no block contributes nothing.
            if (dxfInsert.Block == null)
                return new EntityCollection();

            // A block not yet in the cache is loaded here in centimetres and is not added to the
            // cache. Each such insert therefore converts its block again.
            var wasCachedBlock = blocks.TryGetValue(dxfInsert.Block, out var blockCollection);
            if (!wasCachedBlock)
                blockCollection = LoadBlock(dxfInsert.Block, LengthUnits.Centimeters, options, blocks, importLayers);

            var insertTransform = new Transform2d();
            // The scale factor is read in centimetres for a cached block and in the caller's units
            // for a block loaded just above.
            insertTransform.Scale(Utilities.ToPoint(dxfInsert.ScaleFactor, wasCachedBlock ? LengthUnits.Centimeters : units));
            insertTransform.Rotate(dxfInsert.Rotation);
            // Steps are added in the order scale, rotate, translate to the insertion point, which
            // is converted with the caller's units.
            insertTransform.Translate(Utilities.ToPoint(dxfInsert.InsertionPoint, units));

            return new EntityCollection(blockCollection.GetTransformedEntities(insertTransform));
        }

        /// <summary>
        /// Converts all model-space entities into one collection. Dimensions are skipped before the
        /// lookup, and inserts are expanded through the block cache.
        /// </summary>
        private static EntityCollection ImportAsSinglePattern(
            DxfModel archive,
            DxfLoadOptions options,
            Dictionary<DxfTableRecord, EntityCollection> blocks,
            ImportLayers importLayers)
        {
            var returnCollection = new EntityCollection();
            foreach (DxfEntity entity in archive.Entities)
            {
                if (entity is DxfDimension)
                    continue;
                if (entity is DxfInsert dxfInsert)
                {
                    returnCollection.AddRange(
                        ConvertDxfInsert(
                            dxfInsert,
                            options.Units,
                            options,
                            blocks,
                            importLayers));

                    continue;
                }

                if (_conversionDictionary.ContainsKey(entity.GetType()))
                    _conversionDictionary[entity.GetType()](entity, options.Units, returnCollection, options, importLayers);
            }

            return returnCollection;
        }

        /// <summary>
        /// Example: bounds from (10,20) to (30,60) have centre (20,40). Every entity is moved by
        /// (-20,-40), and the local origin is stored as (-20,-40).
        /// </summary>
        private static Pattern BuildPattern(EntityCollection collection, DxfLoadOptions options)
        {
            var bounds = collection.GetBounds();

            var transform = new Transform2d();
            // Geometry is moved so the centre of its bounds sits at the origin, and the old origin's
            // new place is kept as the local origin so the original position can be restored.
            transform.Translate(-bounds.Center);

            var pattern = new Pattern(
                    collection.GetTransformedEntities(transform))
                .With(
                    localOrigin: -bounds.Center);

            // When cut lines are forced left to right, the pattern is returned as soon as it is
            // centred. The perimeter and orientation steps below are skipped.
            if (options.IsForcingCutLinesLeftToRight)
                return pattern;

            // A derived perimeter is used only when box perimeters are off, the pattern has fewer
            // than 500 entities and the imported outline passes the validity check. Otherwise the
            // pattern keeps its default perimeter type.
            if (!options.IsBoxPerimeter && pattern.Entities.Count < 500 && pattern.ImportedPatternHasValidPerimeter())
            {
                pattern = pattern.With(
                    perimeterType: PerimeterType.Derived);
            }

            var counterClockwisePattern = pattern.WithCounterClockwisePerimeter();
            // Runs after the perimeter is made counter-clockwise, so it works on the reoriented
            // cycles.
            counterClockwisePattern.MakeCycleEndpointsCoincident();
            return counterClockwisePattern;
        }

        /// <summary>
        /// Opens the file read-only while letting others read it. Any exception becomes a failed
        /// DxfLoadedFile carrying the innermost exception's message instead of being thrown. The
        /// stream is disposed once this method returns, so the model and custom colours must be
        /// fully read before then.
        /// </summary>
        internal static DxfLoadedFile LoadFile(
            string fileName,
            DxfUtilities utilities,
            Dictionary<Type, EntityConversionFunction> entityConversionDictionary)
        {
            try
            {
                using (var openResult = FileUtilities.CallabexOpenStream(
                    fileName,
                    FileMode.Open,
                    FileAccess.Read,
                    FileShare.Read))
                {
                    var dxfModel = utilities.CreateDxfModel(openResult.Stream);
                    var customColors = utilities.GetCustomColors(dxfModel, entityConversionDictionary);

                    return new DxfLoadedFile(fileName, dxfModel, customColors);
                }
            }
            catch (Exception exception)
            {
                return new DxfLoadedFile(fileName, exception.GetBaseException().Message);
            }
        }

        /// <summary>
        /// The first reference whose layer name matches exactly (case-sensitive) decides the tool.
        /// With no match, the tool of the project's default reference layer is used.
        /// </summary>
        internal static Tool GetToolFromCustomLayerName(
            string layerName,
            IReadOnlyCollection<DxfLayerToolReference> customLayerToolReferences,
            ImportLayers importLayers)
        {
            var customLayer = customLayerToolReferences.FirstOrDefault(i => i.LayerName == layerName);
            if (customLayer == null)
                return importLayers.GetTool(Project.DefaultReferenceLayer);

            return
                importLayers.ToolCollection.GetTool(
                    customLayer.ToolReference);
        }

        /// <summary>
        /// Returns null when the file failed to load, and a possibly empty list otherwise.
        /// </summary>
        public static List<Pattern> BuildPatterns(
            string fileName,
            DxfLoadOptions options,
            IReadOnlyCollection<DxfLayerToolReference> customLayerToolReferences,
            ImportLayers importLayers)
        {
            if (options == null)
                throw new ArgumentNullException(nameof(options));
            if (importLayers == null)
                throw new ArgumentNullException(nameof(importLayers));

            // Created lazily on the first call and reused by every later call.
            if (_utilities == null)
                _utilities = new DxfUtilities();
            if (_conversionFunctions == null)
                _conversionFunctions = new DxfToEntityConversionFunctions(_utilities);
            if (_conversionDictionary == null)
                _conversionDictionary = GetDxfEntityConversionDictionary(_conversionFunctions);

            DxfLoadedFile fileLoadInfo;
            IReadOnlyCollection<DxfLayerToolReference> customLayers;

            // With the dialog, the file and its layer-to-tool choices must already be in the
            // options. A missing file throws instead of loading here.
            if (options.ShowImportOptionsDialog)
            {
                fileLoadInfo = options.LoadedFiles.FirstOrDefault(f => f.FileName == fileName);
                if (fileLoadInfo == null)
                    throw new NullReferenceException("Failed getting loaded file.");

                customLayers = options.CustomLayerToolReferences;
            }
            else
            {
                // Without the dialog, the file is loaded now, and each custom layer name gets the
                // tool chosen by GetToolFromCustomLayerName.
                fileLoadInfo = LoadFile(fileName, _utilities, _conversionDictionary);
                customLayers = fileLoadInfo.CustomLayers == null
                    ? new List<DxfLayerToolReference>()
                    : fileLoadInfo.CustomLayers
                    .Select(
                        l =>
                            new DxfLayerToolReference(
                                l,
                                importLayers.ToolCollection.GetToolReference(
                                    GetToolFromCustomLayerName(l, customLayerToolReferences, importLayers)))).ToList();
            }

            if (fileLoadInfo.HasFailedToLoad)
                return null;

            // The converters share _utilities, so the current model is set on it before custom
            // layers are added and entities are converted.
            _utilities.DxfModel = fileLoadInfo.Model;

            // ToDictionary throws if two references share a layer name. Each name maps to the
            // existing import layer whose tool reference matches, otherwise to the layer of that
            // tool.
            var layerMap = customLayers.ToDictionary(
                i => i.LayerName,
                i =>
                {
                    var knownLayer =
                        importLayers.ToolReferenceMap.FirstOrDefault(
                            k => k.Value.Equals(i.ToolReference)).Key;
                    if (knownLayer != null)
                        return knownLayer;

                    var tool = importLayers.ToolCollection.GetTool(i.ToolReference);
                    return importLayers.GetLayer(tool);
                });

            _utilities.AddNewCustomLayers(layerMap);
            // Blocks are converted in model order. Passing the cache lets inserts of blocks that
            // are already cached reuse their geometry.
            var blocksKnown = new Dictionary<DxfTableRecord, EntityCollection>();
            foreach (var block in fileLoadInfo.Model.Blocks)
            {
                blocksKnown[block] = LoadBlock(
                    block,
                    options.Units,
                    options,
                    blocksKnown,
                    importLayers);
            }

            var collections = new List<EntityCollection>();
            // In blocks-as-patterns mode, each top-level insert becomes its own collection. The
            // first other non-dimension entity triggers a full single-pattern import of the whole
            // model, inserts included, and ends the loop.
            if (!options.IsBlocksAsPatterns)
                collections.Add(ImportAsSinglePattern(
                    fileLoadInfo.Model,
                    options,
                    blocksKnown,
                    importLayers));
            else
                foreach (var entity in fileLoadInfo.Model.Entities)
                {
                    if (entity is DxfDimension)
                        continue;
                    if (entity is DxfInsert dxfInsert)
                    {
                        collections.Add(
                            ConvertDxfInsert(
                                dxfInsert,
                                options.Units,
                                options,
                                blocksKnown,
                                importLayers));

                        continue;
                    }

                    collections.Add(
                        ImportAsSinglePattern(
                            fileLoadInfo.Model,
                            options,
                            blocksKnown,
                            importLayers));
                    break;
                }

            // Only a drawing with no blocks and no model entities falls back to its paper-space
            // layouts.
            if (fileLoadInfo.Model.Blocks.Count == 0 && fileLoadInfo.Model.Entities.Count == 0)
                LoadFromPaperSpace(fileLoadInfo.Model.Layouts, collections, options.Units, options, importLayers);

            foreach (var collection in collections)
            {
                // Lines and polylines shorter than 0.01 in converted units are removed from every
                // collection.
                var tinyPolyLines = collection.ContinuousEntities.Where(
                    e => (e is LineEntity || e is PolyEntity) && e.GetArcLength() < 1E-2).ToList();
                collection.RemoveRange(tinyPolyLines);
            }

            // Collections left empty after the trim are dropped before patterns are built.
            return
                collections.Where(c => c.Count != 0)
                    .Select(c => BuildPattern(c, options))
                    .ToList();
        }

        /// <summary>
        /// Each layout yields at most one collection, and only from entities flagged as paper
        /// space. Inserts are not expanded here, because the dictionary has no insert entry.
        /// </summary>
        private static void LoadFromPaperSpace(
            DxfLayoutCollection modelLayouts,
            ICollection<EntityCollection> collections,
            LengthUnits units,
            DxfLoadOptions options,
            ImportLayers importLayers)
        {
            foreach (var layout in modelLayouts)
            {
                var entityCollection = new EntityCollection();
                foreach (var entity in layout.Entities)
                {
                    if (!entity.PaperSpace)
                        continue;
                        
                    if (_conversionDictionary.TryGetValue(entity.GetType(), out var conversionFunctionEntry))
                        conversionFunctionEntry(entity, units, entityCollection, options, importLayers);
                }

                // Layouts that produced no entities add no collection.
                if (entityCollection.Any())
                    collections.Add(entityCollection);
            }
        }
    }

    /// <summary>
    /// An immutable pair of a layer name and its colour, both set only through the constructor.
    /// </summary>
    public struct DxfLayerProperties
    {
        public DxfLayerProperties(string name, EntityColor color)
        {
            Name = name;
            Color = color;
        }

        public string Name { get; }
        public EntityColor Color { get; }
    }
}
