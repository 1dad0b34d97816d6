using System;
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Core.Mathematics;

using static Quaneren.Conversion.Ntv.NtvToEntityConversionFunctions;

namespace Quaneren.Conversion.Ntv {
    using Project = Quaneren.Core.Project;
    /// <summary>
    /// One parsed entity header: its type, target layer, alignment code and closed flag.
    /// </summary>
    public class EntityHeader {
        /// <summary>
        ///     Entities supported by Quaneren
        /// </summary>
        public static readonly Dictionary<string, EntityType> SupportedEntityTypes = new Dictionary<string, EntityType> {
            {"A", EntityType.Arc},
            {"B", EntityType.Bezier},
            {"C", EntityType.Circle},
            {"L", EntityType.Line},
            {"+", EntityType.Point},
            {"R", EntityType.Rectangle},
            {"P", EntityType.Polyline},
            {"S", EntityType.Spline},
            {"T", EntityType.Text}
        };

        /// <summary>
        ///     Layers supported by Quaneren
        /// </summary>
        public static readonly Dictionary<string, Layer> SupportedLayers = new Dictionary<string, Layer> {
            {"R", Project.DefaultReferenceLayer},
            {"P", Project.DefaultPlotLayer},
            {"C", Project.DefaultCutLayer}
        };

        private EntityHeader(EntityType entityType, Layer layer, int alignHorizontally, bool isClosed) {
            EntityType = entityType;
            Layer = layer;
            AlignHorizontally = alignHorizontally;
            IsClosed = isClosed;
        }

        /// <summary>
        ///     What is the entity
        /// </summary>
        public EntityType EntityType { get; }

        public Layer Layer { get; }

        /// <summary>
        ///     Will the pattern align itself to the selected layer
        /// </summary>
        public int AlignHorizontally { get; }

        /// <summary>
        ///     Specifies if the entity is closed,without any gaps
        /// </summary>
        public bool IsClosed { get; }

        public static EntityHeader ParseEntityHeader(string header) {
            header = header.Trim(); // Be sure to remove white space
            // An entity header line starts with "1A" or "1 A"; anything else is not an entity
            // header.
            if (!HasPatternOrEntityHeaderTag(header, out int tagLength)) {
                return null; // If it's not an entity header, return null
            }

            // Get rid of the header flag
            string[] headerParts = header.Substring(tagLength).Trim().Split(' ');
            // Exactly six fields must follow the tag; any other count means the line is not an
            // entity header.
            if (headerParts.Length != 6) {
                return null; // Not an entity header, do nothing
            }

            EntityType constructionEntity = GetEntityType(headerParts[0]);
            if (constructionEntity == EntityType.Undefined) {
                return null;
            }

            // Field 1 and field 5 are never read; field 2 selects the layer and field 3 the
            // alignment code.
            Layer layer = GetLayer(headerParts[2]);
            int horizontalAlignment = GetInt(headerParts[3]);
            // Only "1" marks the entity as closed.
            bool closed = headerParts[4] == "1";

            return new EntityHeader(constructionEntity, layer, horizontalAlignment, closed);
        }

        /// <summary>
        ///     Converts the text entity type to the corresponding entity type
        /// </summary>
        /// <param name="entityType"></param>
        /// <returns></returns>
        private static EntityType GetEntityType(string entityType) {
            // A key that is not in the table throws KeyNotFoundException, which is turned into
            // Undefined.
            try {
                return SupportedEntityTypes[entityType];
            } catch (Exception) {
                return EntityType.Undefined;
            }
        }

        /// <summary>
        ///     Converts the layer type to system layers
        /// </summary>
        /// <param name="layerType"></param>
        /// <returns></returns>
        private static Layer GetLayer(string layerType) {
            // An unknown layer code does not drop the entity; it is put on the reference layer
            // instead.
            try {
                return SupportedLayers[layerType];
            } catch (Exception) {
                // Default layer is a reference layer
                return Project.DefaultReferenceLayer;
            }
        }
    }
}
