/*
 * Reads a DXF file laid out for AAMA and turns it into a list of patterns. BuildPatterns first
 * creates shared static helpers once, plus a map from DXF entity type to converter. It then loads
 * the file, or reuses one already loaded, and maps its custom layers to import layers. Every block
 * is converted once into an entity collection, with notch points attached to the nearest
 * continuous entity. Each top-level insert becomes its own collection built from its converted
 * block, while text and other loose entities share one collection. Each non-empty collection is
 * centred on the origin and wrapped as a pattern.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Conversion.Dxf.Dxf;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Graphs;
using Quaneren.Core.IO;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Entities.Notches;
using Position = Quaneren.Core.Entities.Notches.Position;
using Quaneren.Core.Mathematics;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Tables;

namespace Quaneren.Conversion.Dxf.Aama {
    /// <summary>
    /// All state is static and shared across calls. ProcessBlock and ConvertInsert rely on the
    /// helpers that BuildPatterns sets up on its first call.
    /// </summary>
    public static class AamaImport {
        #region Fields
        private static AamaUtilities _utilities;
        private static AamaToEntityConversionFunctions _conversionFunctions;
        /// <summary>
        /// Looked up by exact runtime type, so a subclass of a listed DXF type finds no converter.
        /// </summary>
        private static Dictionary<Type, DxfImport.EntityConversionFunction> _conversionDictionary = null;
        #endregion

        #region Methods
        /// <summary>
        /// Returns a new dictionary on each call, with every entry bound to a method of the given
        /// functions object. Points, inserts and dimensions have no entry, so callers handle them
        /// separately.
        /// </summary>
        public static Dictionary<Type, DxfImport.EntityConversionFunction> GetDxfEntityConversionDictionary(AamaToEntityConversionFunctions functions) {
            return new Dictionary<Type, DxfImport.EntityConversionFunction> {
                {typeof(DxfArc), functions.ConvertArc},
                {typeof(DxfCircle), functions.ConvertCircle},
                {typeof(DxfEllipse), functions.ConvertEllipse},
                {typeof(DxfLine), functions.ConvertLine},
                {typeof(DxfRay), functions.ConvertRay},
                {typeof(DxfXLine), functions.ConvertXLine},
                {typeof(DxfPolyline2D), functions.ConvertPolyline},
                {typeof(DxfPolyline3D), functions.Convert3DPolyline},
                {typeof(DxfSolid), functions.ConvertSolid},
                {typeof(DxfLwPolyline), functions.ConvertLwPolyline},
                {typeof(DxfSpline), functions.ConvertSpline},
                {typeof(DxfPolyline2DSpline), functions.ConvertPolyline2DSpline},
                {typeof(DxfText), functions.ConvertText},
                {typeof(DxfMText), functions.ConvertMText}
            };
        }
        public static List<Pattern> BuildPatterns(string fileName, DxfLoadOptions options, ImportLayers importLayers) {
            #region Check required parameters
            if(options == null)
                throw new ArgumentNullException("options");
            if(importLayers == null)
                throw new ArgumentNullException("importLayers");
            #endregion
            #region Setup
            // Created once and then reused. The order matters: the conversion functions need the
            // utilities, and the dictionary needs the conversion functions.
            _utilities = _utilities ?? new AamaUtilities();
            _conversionFunctions = _conversionFunctions ?? new AamaToEntityConversionFunctions(_utilities);
            _conversionDictionary = _conversionDictionary ?? GetDxfEntityConversionDictionary(_conversionFunctions);
            DxfLoadOptions updatedOptions = new DxfLoadOptions(options);
            #endregion
            #region Load converted data
            // The stream is only used so GetOptions can fill updatedOptions from the file. It is
            // closed before the entities are loaded.
            using(var streamResult = FileUtilities.CallabexOpenStream(fileName)) {
                _utilities.GetOptions(streamResult.Stream, updatedOptions);
            }
            DxfLoadedFile dxfData;
            IReadOnlyCollection<DxfLayerToolReference> customLayers;
            // With the dialog shown, the file must already be in options.LoadedFiles under the
            // same file name, or a NullReferenceException is thrown.
            if(options.ShowImportOptionsDialog) {
                dxfData = options.LoadedFiles.FirstOrDefault((f) => f.FileName == fileName);
                if(dxfData == null)
                    throw new NullReferenceException("Failed getting loaded file.");
                customLayers = options.CustomLayerToolReferences;
            }    
            else {
                dxfData = DxfImport.LoadFile(fileName, new DxfUtilities(), _conversionDictionary);
                // Pairs each custom layer name with a tool reference from the tool collection. A
                // null CustomLayers gives an empty list.
                customLayers = dxfData.CustomLayers == null ? new List<DxfLayerToolReference>() : dxfData.CustomLayers.Select(i => new DxfLayerToolReference(i, importLayers.ToolCollection.GetToolReference(DxfImport.GetToolFromCustomLayerName(i, new List<DxfLayerToolReference>(), importLayers)))).ToList();
            }
            // A file that failed to load yields null rather than an empty list, so callers must
            // check for null.
            if(dxfData.HasFailedToLoad)
                return null;
            // Maps each custom layer name to the import-layer key whose tool reference equals the
            // chosen one. When no key matches, it falls back to the layer of that tool.
            // ToDictionary throws if two custom layers share a name.
            var layerNameDictionary = customLayers.ToDictionary(i => i.LayerName, i => importLayers.ToolReferenceMap.FirstOrDefault(k => k.Value.Equals(i.ToolReference)).Key ?? importLayers.GetLayer(importLayers.ToolCollection.GetTool(i.ToolReference)));
            _utilities.AddNewCustomLayers(layerNameDictionary);
            #endregion
            #region Process elements in correct order
            // Blocks are converted before any top-level entity so that inserts can find them. Each
            // block is converted once, however many inserts use it.
            Dictionary<DxfTableRecord, EntityCollection> blocks = new Dictionary<DxfTableRecord, EntityCollection>();
            foreach(DxfBlock block in dxfData.Model.Blocks)
                blocks[block] = ProcessBlock(block, updatedOptions, importLayers);
            var partCollections = new List<EntityCollection>();
            EntityCollection textCollection = new EntityCollection();
            foreach(DxfEntity dxfEntity in dxfData.Model.Entities) {
                switch(dxfEntity) {
                    // Dimensions are dropped.
                    case DxfDimension dxfDimension:
                        continue;
                    case DxfText _:
                    case DxfMText _:
                        // All top-level text goes into one shared collection, which later becomes
                        // a single box-perimeter pattern.
                        _conversionDictionary[dxfEntity.GetType()].Invoke(dxfEntity, updatedOptions.Units, textCollection, updatedOptions, importLayers);
                        continue;
                    case DxfInsert dxfInsert:
                        EntityCollection blockEntityCollection = new EntityCollection();
                        // Each insert gets its own collection, so each insert becomes a separate
                        // pattern.
                        ConvertInsert(dxfEntity, updatedOptions.Units, blockEntityCollection, blocks);
                        partCollections.Add(blockEntityCollection);
                        continue;
                    default:
                        // Other converted types also land in textCollection and so share its
                        // pattern. Types without a converter are skipped.
                        if(_conversionDictionary.TryGetValue(dxfEntity.GetType(), out DxfImport.EntityConversionFunction function))
                            function(dxfEntity, updatedOptions.Units, textCollection, updatedOptions, importLayers);
                        break;
                }
            }
            if(textCollection.Count > 0)
                partCollections.Add(textCollection);
            #endregion
            #region Convert into patterns
            // Drops empty collections, such as one from an insert whose block is null.
            // boxPerimeter is true only for the shared text collection, compared by reference.
            List<Pattern> returnValues = partCollections.Where((collection) => collection.Count != 0).Select((collection) => BuildPattern(collection, collection == textCollection)).ToList();
            #endregion
            return returnValues;
        }
        
        /// <summary>
        /// Converts a block's entities, handling points by layer number: layers 2 and 3 are
        /// ignored, and 4 and 80 to 83 are notch markers. Layer 13 points are drill holes, and
        /// points on other layers become point entities. The result is reordered, and notches are
        /// then attached to entities in that reordered collection.
        /// </summary>
        private static EntityCollection ProcessBlock(DxfBlock block, DxfLoadOptions options, ImportLayers importLayers) {
            EntityCollection returnValue = new EntityCollection();
            List<DxfPoint> notches = new List<DxfPoint>();
            List<DxfPoint> notchesNoCut = new List<DxfPoint>();
            List<DxfLine> notches2 = new List<DxfLine>();
            foreach(DxfEntity dxfEntity in block.Entities) {
                // DxfPoint has no dictionary entry, so points reach the else branch.
                if(_conversionDictionary.ContainsKey(dxfEntity.GetType()))
                    _conversionDictionary[dxfEntity.GetType()](dxfEntity, options.Units, returnValue, options, importLayers);
                else if(dxfEntity.GetType() == typeof(DxfPoint)) {
                    int layer = _utilities.GetLayerAsInt(dxfEntity);
                    switch(layer) {
                        case 2:
                        case 3:
                            continue;
                        case 4:
                        case 80:
                        case 81:
                        case 82:
                        case 83:
                            AddNotch(notches, notchesNoCut, (DxfPoint)dxfEntity);
                            continue;
                        case 13: _conversionFunctions.ConvertDrillHole(dxfEntity, options.Units, returnValue); continue;
                        default: 
                            _conversionFunctions.ConvertPoint(dxfEntity, options.Units, returnValue, options, importLayers);
                            continue;
                    }
                }
            }
            //Order entities
            EntityGroupResult groupResult = returnValue.GetGroupedEntities(PerimeterOptions.Everything, DirectionConstraint.None, CycleGroups.Continuous, Entity.JoinTolerance, null);
            EntityCollection partCollection = new EntityCollection(groupResult.Perimeter.Concat<Entity>(groupResult.PathsResult.SelectMany((c) => c).Concat<Entity>(groupResult.DiscreteEntities.Cast<Entity>())));
            // Notches are applied after the reorder because they refer to entities by index in
            // partCollection. Cut notches are added before nocut ones.
            ProcessPointNotches(notches, options.Units, partCollection, importLayers);
            ProcessPointNotches(notchesNoCut, options.Units, partCollection, importLayers, false);
            ProcessLineNotches(notches2, options.Units, partCollection, importLayers);
            return partCollection;
        }

        /// <summary>
        /// Keeps at most one notch per position in notches, matching absolute X and Y within 1e-12,
        /// so points differing only in sign count as the same place. A match whose Z has the same
        /// magnitude but opposite sign splits the pair. The positive-Z point goes to notchesNoCut
        /// and the negative-Z point stays in notches. For example, with current Z 0.25 and a new Z
        /// of -0.25, current moves to notchesNoCut and the new point takes its slot.
        /// </summary>
        private static void AddNotch(List<DxfPoint> notches, List<DxfPoint> notchesNoCut, DxfPoint notch) {
            if(notches.Count == 0) {
                notches.Add(notch);
                return;
            }
            for(int x = 0; x < notches.Count; x++) {
                var current = notches[x];
                double dx = System.Math.Abs(current.Position.X) - System.Math.Abs(notch.Position.X),
                       dy = System.Math.Abs(current.Position.Y) - System.Math.Abs(notch.Position.Y);
                if(System.Math.Abs(dx) < 1.0E-12 && System.Math.Abs(dy) < 1.0E-12) {
                    if(System.Math.Abs(current.Position.Z - notch.Position.Z) < 0.001) //Make sure this notch isn't a duplicate of existing ones; ie: Doesn't have same top/bottom status
                        return; 
                    if(System.Math.Abs(System.Math.Abs(current.Position.Z) - System.Math.Abs(notch.Position.Z)) < 0.001) { //Found a nocut notch for one already added. Replace the cut one so it comes out as nocut.
                        if(current.Position.Z > 0) {
                            notchesNoCut.Add(current);
                            notches[x] = notch;
                        }
                        else
                            notchesNoCut.Add(notch);
                        
                        return;
                    }
                }
            }
            // A point with no match, or one whose Z magnitude differs, is kept as a separate
            // notch.
            notches.Add(notch);
        }
        
        /// <summary>
        /// For each point, finds the nearest continuous entity within 0.02 and the closest segment
        /// of its polyline approximation. The notch position is the distance along the poly from
        /// its first vertex to the point projected onto that segment. Points with no entity in
        /// range are skipped.
        /// </summary>
        private static void ProcessPointNotches(List<DxfPoint> notches, LengthUnits units, EntityCollection entities, ImportLayers importLayers, bool considerCutLayers = true) {
            if(notches.Any()) {
                foreach(DxfPoint notchEntity in notches) {
                    Style notchStyle = _utilities.GetNotchStyle(notchEntity);
                    Point2d notch = Utilities.ToPoint(notchEntity.Position, units);
                    double offSet = Utilities.ToNative(notchEntity.Position.Z, units);
                    // A zero Z still gives a notch; the width falls back to 0.1 in native units.
                    // A negative Z gives a notch on the Internal side.
                    if(offSet == 0.0) 
                        offSet = 0.1;
                    int index = GetClosestEntityIndex(entities, notch);
                    if(index >= 0) {
                        if(entities[index] is ContinuousEntity contEnt) {
                            // The entity is flattened into a polyline with a 0.001 tolerance, the
                            // same one GetClosestEntityIndex uses.
                            Poly2d poly = contEnt.GetPoly(new PositiveDouble(0.001));
                            int segmentIndex = poly.ClosestSegment(notch);
                            Line2d segment = poly.GetSegment(segmentIndex);
                            Point2d perp = segment.Perpendicular(notch);
                            // The side comes from the sign of Z, so it must be read before the
                            // offset is made positive.
                            Side side = (offSet > 0.0 ? Side.External : Side.Internal);
                            offSet = System.Math.Abs(offSet);
                            Point2d start = segment.A;
                            double entityDistance = 0.0;
                            // Sums the vertex-to-vertex lengths until it reaches the first vertex
                            // equal to the segment's start. For example, with poly
                            // (0,0),(10,0),(10,5) and a notch at (10,2), the segment starts at
                            // (10,0). That gives 10 plus 2, so the notch is at 12.
                            for(int x = 0; poly[x] != start; x++)
                                entityDistance += poly[x].DistanceTo(poly[x + 1]);
                            entityDistance += start.DistanceTo(perp);
                            PositiveDouble notchWidth = new PositiveDouble(offSet);
                            double thickness = Utilities.ToNative(notchEntity.Thickness, units);
                            // Depth uses the DXF thickness when it is positive, otherwise the same
                            // value as the width.
                            NonnegativeDouble notchDepth = new NonnegativeDouble(thickness > 0 ? thickness : offSet);
                            // Always built with Side.External. An internal notch is switched
                            // afterwards, and its execution style is also set to Discrete.
                            Notch notchOut = new Notch(importLayers.GetNotchLayer(notchStyle, contEnt), notchStyle, notchWidth, notchDepth, new Position(entityDistance, Placement.Start, DistanceUnits.Native, Side.External));
                            var dynamicEntities = new DynamicEntityCollection(contEnt.DynamicEntities);
                            if(side == Side.Internal)
                                dynamicEntities.Add(notchOut.WithExecutionStyle(ExecutionStyle.Discrete).WithPosition(notchOut.Position.WithSide(Side.Internal)));
                            else
                                dynamicEntities.Add(notchOut);
                            // The updated entity replaces the original at the same index, so later
                            // notches on this entity build on the list that now includes this one.
                            entities[index] = contEnt.With(null, null, dynamicEntities.AsReadOnly());
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the index of the continuous entity whose nearest segment is closest to the
        /// point, or -1 when there is none. Ties keep the earlier index because the comparison is
        /// strict.
        /// </summary>
        private static int GetClosestEntityIndex(EntityCollection entities, Point2d point, double constraint = 0.02) {
            double distance = double.PositiveInfinity;
            int closestEntityIndex = -1;
            for(int identifier = 0; identifier < entities.Count; identifier++) {
                if(entities[identifier] is ContinuousEntity contEnt) {
                    Poly2d poly = contEnt.GetPoly(new PositiveDouble(0.001));
                    int segmentIndex = poly.ClosestSegment(point);
                    Line2d segment = poly.GetSegment(segmentIndex);
                    double distFromSeg = segment.DistanceTo(point);
                    if(distance > distFromSeg) {
                        distance = distFromSeg;
                        closestEntityIndex = identifier;
                    }
                }
            }
            if(distance > constraint) //Make sure that there actually is an entity to exert the notch to 
                closestEntityIndex = -1;
            return closestEntityIndex;
        }
        /// <summary>
        /// Reads the lines in order. If the next line is within 0.001 of the current one, the two
        /// form a T notch, the second line's length becomes the depth, and both lines are consumed.
        /// Otherwise the line is a slit notch with zero depth. In both cases the width is the first
        /// line's length.
        /// </summary>
        private static void ProcessLineNotches(List<DxfLine> notches, LengthUnits units, EntityCollection entities, ImportLayers importLayers) {
            if(!notches.Any())
                return;
            bool notchIsCut = false;
            // The step is 2 after a T pair so that its second leg isn't treated as a separate
            // notch.
            for(int x = 0; x < notches.Count; x = (notchIsCut ? x + 2 : x + 1)) {
                var notchStyle = Style.Slit;
                notchIsCut = false;
                double notchSecondLegLength = 0.0;
                LineEntity notchLine = _conversionFunctions.ConvertToLineEntity(notches[x], units);
                if(x + 1 < notches.Count) {
                    var notch2 = _conversionFunctions.ConvertToLine2D(notches[x + 1], units);
                    if(System.Math.Abs(notchLine.Geometry.DistanceTo(notch2)) - 0.001 < 0) {
                        notchStyle = Style.T;
                        notchSecondLegLength = notch2.Length;
                        notchIsCut = true;
                    }
                }
                Point2d firstenntotch = notchLine.A;
                Point2d otherEndPoint = notchLine.B;
                double wormholeWidth = notchLine.Geometry.Length;
                NonnegativeDouble length = new NonnegativeDouble(notchSecondLegLength);
                for(int identifier = 0; identifier < entities.Count; identifier++) {
                    if(entities[identifier] is ContinuousEntity contEnt) {
                        Poly2d poly = contEnt.GetPoly(new PositiveDouble(0.001));
                        int segmentIndex = poly.ClosestSegment(otherEndPoint);
                        Line2d segment = poly.GetSegment(segmentIndex);
                        Point2d perp1 = segment.Perpendicular(firstenntotch);
                        Point2d perp2 = segment.Perpendicular(otherEndPoint);
                        Point2d perp1dist = firstenntotch - perp1;
                        Point2d perp2dist = otherEndPoint - perp2;
                        // Chooses as the attach point the end of the notch line whose offset from
                        // the segment's perpendicular is smaller.
                        Point2d smallPoint = perp1dist.DistanceTo(Point2d.Zero) < perp2dist.DistanceTo(Point2d.Zero) ? firstenntotch : otherEndPoint;
                        // Attaches only when that end lies on the segment within 0.001. The first
                        // entity that qualifies gets the notch, and the search stops.
                        if(segment.DistanceTo(smallPoint) - 0.001 <= 0) {
                            Point2d start = segment.A;
                            double entityDistance = 0.0;
                            // Uses the same walk as the point notches, measuring along the poly up
                            // to the segment's start vertex and then to the attach point.
                            for(int x2 = 0; poly[x2] != start; x2++)
                                entityDistance += poly[x2].DistanceTo(poly[x2 + 1]);
                            entityDistance += start.DistanceTo(smallPoint);
                            PositiveDouble notchWidth = new PositiveDouble(wormholeWidth);
                            Notch notchOut = new Notch(importLayers.GetNotchLayer(notchStyle, contEnt), notchStyle, notchWidth, length, new Position(entityDistance, Placement.Start, DistanceUnits.Native, Side.External));
                            var dynamicEntities = new DynamicEntityCollection(contEnt.DynamicEntities);
                            dynamicEntities.Add(notchOut);
                            entities[identifier] = contEnt.With(null, null, dynamicEntities.AsReadOnly());
                            break;
                        }
                    }
                }
            }
        }
       /// <summary>
       /// Clones each entity of the converted block, transforms it by the insert's rotation and
       /// insertion point, and adds it to entities. The block's own collection is left unchanged,
       /// so later inserts of the same block start from it again.
       /// </summary>
       private static void ConvertInsert(DxfEntity dxfEntity, LengthUnits units, EntityCollection entities, Dictionary<DxfTableRecord, EntityCollection> blocks) {
            DxfInsert dxfInsert = dxfEntity as DxfInsert;
            if(dxfInsert == null)
                throw new InvalidOperationException("Only inserts are allowed for block types.");
            // An insert with no block adds nothing, and its empty collection is dropped when
            // patterns are built.
            if(dxfInsert.Block == null)
                return;
            if(!blocks.ContainsKey(dxfInsert.Block))
                throw new InvalidOperationException("The block corresponding to Insert \"" + dxfInsert.Block.Name + "\" has not been loaded.");
            var blockCollection = blocks[dxfInsert.Block];
            //Transformations
            Transform2d transform = new Transform2d();
            // Rotation is applied before translation, so the block turns about its own origin and
            // is then moved to the insertion point.
            transform.Rotate(dxfInsert.Rotation);
            transform.Translate(Utilities.ToPoint(dxfInsert.InsertionPoint, units));
            //Add geometry
            foreach(var entity in blockCollection.Select((ent) => ent.Clone())) {
                entity.Transform(transform);
                entities.Add(entity);
            }
        }

        /// <summary>
        /// Centres a clone of each entity so the source collection keeps its coordinates. The text
        /// collection gets a box perimeter, and other collections get one derived from their
        /// geometry. Both are made counter-clockwise.
        /// </summary>
        private static Pattern BuildPattern(EntityCollection collection, bool boxPerimeter) {
            var bounds = collection.GetBounds();
            Transform2d transform = new Transform2d();
            // Moves the piece so that the centre of its bounds sits at the origin. The original
            // centre is kept as the local origin (where the old origin now lies).
            transform.Translate(-bounds.Center);
            var ents = new List<Entity>();
            foreach(var entity in collection.Select((entity) => entity.Clone())) {
                entity.Transform(transform);
                ents.Add(entity);
            }
            if(boxPerimeter)
                return new Pattern(ents).With(entities: null, perimeterType: PerimeterType.Box, localOrigin: -bounds.Center).WithCounterClockwisePerimeter();
            return new Pattern(ents).With(entities: null, perimeterType: PerimeterType.Derived, localOrigin: -bounds.Center).WithCounterClockwisePerimeter();
        }
        #endregion
    }
}
