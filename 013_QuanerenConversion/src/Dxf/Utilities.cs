using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quaneren.Conversion.Dxf.Dxf;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using WW.Cad.IO;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Tables;
using WW.Math;

namespace Quaneren.Conversion.Dxf
{
    using Project = Quaneren.Core.Project;
    /// <summary>
    /// Shared layer and unit helpers for DXF import; subclasses decide how entity colors and layer
    /// names map to output layers.
    /// </summary>
    public abstract class Utilities
    {
        internal const string Cut1DxfLayerName = "CUT1";
        internal const string Cut2DxfLayerName = "CUT2";
        internal const string PlotDxfLayerName = "PLOT";
        internal const string ReferenceDxfLayerName = "REFERENCE";
        internal const string DrillDxfLayerName = "DRILL";
        internal const string NotchDxfLayerName = "NOTCH";
        internal const string PrintDxfLayerName = "PRINT";
        internal const string PunchDxfLayerName = "PUNCH";
        internal const string CreaseDxfLayerName = "CREASE";

        /// <summary>
        /// Maps the dxf layer names to the layers of the output.
        /// </summary>
        protected readonly IReadOnlyDictionary<string, Layer> LayerMap;

        /// <summary>
        /// This mapping will be populated based on the user selected mapping.
        /// </summary>
        private readonly Dictionary<string, Layer> _customLayerMapping;

        public Dictionary<string, Layer> CustomLayerMapping
        {
            get { return _customLayerMapping; }
        }

        public DxfModel DxfModel { get; set; }

        /// <summary>
        /// Initializes a new instance of the Utilities class.
        /// </summary>
        protected Utilities()
        {
            _customLayerMapping = new Dictionary<string, Layer>();
            DxfModel = null;

            // Layer names and color numbers both map here; lookups through TryGetLayerFromName
            // ignore case, so "cut" and "Cut" also reach the cut layer.
            LayerMap = new Dictionary<string, Layer>
            {
                { Cut1DxfLayerName, Project.DefaultCutLayer },
                { "CUT", Project.DefaultCutLayer },
                { "1", Project.DefaultCutLayer },
                { Cut2DxfLayerName, Project.DefaultCut2Layer },
                { "6", Project.DefaultCut2Layer },
                { PlotDxfLayerName, Project.DefaultPlotLayer },
                { "PEN", Project.DefaultPlotLayer },
                { "2", Project.DefaultPlotLayer },
                { ReferenceDxfLayerName, Project.DefaultReferenceLayer },
                { "REF", Project.DefaultReferenceLayer },
                { "3", Project.DefaultReferenceLayer },
                { DrillDxfLayerName, Project.DefaultDrillLayer },
                { NotchDxfLayerName, Project.DefaultNotchLayer },
                { PunchDxfLayerName, Project.DefaultPunchLayer },
                { PrintDxfLayerName, Project.DefaultPrintLayer },
                { CreaseDxfLayerName, Project.DefaultCreaseLayer }
            };
        }

        /// <summary>
        /// Summary: Returns a Boolean that represents whether or not the layerName
        /// is a custom layer (meant for unique mapping) or non-custom layer.
        /// </summary>
        /// <param name="entity">The DxfEntity to check.</param>
        /// <param name="layerName">Outputs a string.</param>
        /// <returns>Returns a Boolean.</returns>
        public abstract bool IsCustomLayer(DxfEntity entity, out string layerName);

        public abstract Layer GetLayerFromColorIndex(int index);

        /// <summary>
        /// Gets the actual layer the part is on.
        /// Input: Dxf Entity.
        /// Returns: Quaneren layer in the output template (file type).
        /// </summary>
        /// <param name="entity">The DxfEntity to check.</param>
        /// <returns>Returns an quaneren layer.</returns>
        public abstract Layer GetLayerFromEntity(DxfEntity entity);

        /// <summary>
        /// Checks if a color index is the system default color.
        /// </summary>
        /// <param name="index">The color index to check</param>
        /// <returns>True if the color index is the default, False otherwise.</returns>
        public abstract bool IsDefaultColorIndex(int index);

        /// <summary>
        /// Adds new custom layers to the layer mapping.
        /// </summary>
        /// <param name="newCustomLayers">Dictionary object (index, layer).</param>
        public void AddNewCustomLayers(Dictionary<string, Layer> newCustomLayers)
        {
            foreach (KeyValuePair<string, Layer> kvp in newCustomLayers)
            {
                // Indexer assignment rather than Add, so a repeated key replaces the earlier
                // choice instead of throwing.
                _customLayerMapping[kvp.Key] = kvp.Value;
            }
        }

        /// <summary>
        /// Linear scan instead of a dictionary lookup because the match must ignore case under the
        /// invariant culture; the first matching key wins.
        /// </summary>
        protected bool TryGetLayerFromName(string name, out Layer layer)
        {
            foreach (KeyValuePair<string, Layer> kvp in LayerMap)
            {
                if (kvp.Key.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                {
                    layer = kvp.Value;
                    return true;
                }
            }
            // Null on a miss, so callers must check the return value before using the layer.
            layer = null;
            return false;
        }

        /// <summary>
        /// Attempts to generate a DxfModel from the provided stream.
        /// </summary>
        /// <param name="stream">The stream to read from.</param>
        /// <exception cref="DxfParseException">Thrown if the DxfModel could not be created.</exception>
        public DxfModel CreateDxfModel(Stream stream)
        {
            try
            {
                // Invalid group codes are tolerated so slightly malformed files still load instead
                // of failing outright.
                DxfReader reader = new DxfReader(stream)
                {
                    ThrowExceptionOnInvalidGroupCode = false
                };

                return reader.Read();
            }
            catch (WW.Cad.Base.DxfException e)
            {
                throw new DxfParseException(e);
            }
        }

        /// <summary>
        /// Summary: Gets the list of custom colors found from all entities in entityDictionary.
        /// </summary>
        /// <param name="archive">Takes a DxfModel object.</param>
        /// <param name="entityDictionary">
        /// The entities used/converted into quaneren parts which contain customlayers based on color index of each entity.
        /// </param>
        /// <returns>String IEnumerable of all of the custom colors.</returns>
        public IEnumerable<string> GetCustomColors(DxfModel archive, Dictionary<Type, DxfImport.EntityConversionFunction> entityDictionary)
        {
            List<string> customColors = new List<string>();
            // Block definitions are scanned as well as model space, so colors used only inside
            // blocks are still offered for mapping.
            foreach (DxfBlock block in archive.Blocks)
            {
                foreach (DxfEntity entity in block.Entities)
                {
                    // Dimensions are never converted, so their colors are not reported.
                    if (entity is DxfDimension)
                    {
                        continue;
                    }
                    if (entity is DxfInsert)
                    {
                        DxfInsert currentInsert = (DxfInsert)entity;
                        List<string> colors = new List<string>(GetCustomColorsFromInsert(currentInsert, entityDictionary));
                        // Colors from an insert are not checked against the list here; duplicates
                        // are removed by the Distinct at the end.
                        foreach (string color in colors)
                        {
                            // Colors the user has already mapped are left out, so only unassigned
                            // ones are reported.
                            if (!_customLayerMapping.ContainsKey(color))
                            {
                                customColors.Add(color);
                            }
                        }
                        continue;
                    }
                    // Only entity types with a conversion function count; any other type is
                    // ignored even if its color is custom.
                    if (entityDictionary.ContainsKey((entity.GetType())))
                    {
                        string result;
                        if (IsCustomLayer(entity, out result) && !customColors.Contains(result) &&
                            !_customLayerMapping.ContainsKey(result))
                        {
                            customColors.Add(result);
                        }
                    }
                }
            }

            foreach (DxfEntity entity in archive.Entities)
            {
                if (entity is DxfDimension)
                {
                    continue;
                }
                if (entity is DxfInsert)
                {
                    DxfInsert currentInsert = (DxfInsert)entity;
                    List<string> colors = new List<string>(GetCustomColorsFromInsert(currentInsert, entityDictionary));
                    foreach (string color in colors)
                    {
                        if (!_customLayerMapping.ContainsKey(color))
                        {
                            customColors.Add(color);
                        }
                    }
                    continue;
                }
                if (entityDictionary.ContainsKey((entity.GetType())))
                {
                    string result;
                    if (IsCustomLayer(entity, out result) && !customColors.Contains(result) &&
                        !_customLayerMapping.ContainsKey(result))
                    {
                        customColors.Add(result);
                    }
                }
            }

            // Distinct removes duplicates that came in from inserts; first-seen order is kept.
            return customColors.Distinct();
        }

        /// <summary>
        /// Walks an insert's block, recursing into nested inserts. It does not filter out already
        /// mapped colors; the caller does that.
        /// </summary>
        private IEnumerable<string> GetCustomColorsFromInsert(DxfInsert insert, Dictionary<Type, DxfImport.EntityConversionFunction> entityDictionary)
        {
            List<string> customColors = new List<string>();
            // An insert whose block is unresolved yields an empty list rather than failing.
            if (insert.Block == null)
            {
                return customColors;
            }
            foreach (DxfEntity entity in insert.Block.Entities)
            {
                if (entity is DxfDimension)
                {
                    continue;
                }
                DxfInsert insertEntity = entity as DxfInsert;
                if (insertEntity != null)
                {
                    // Recursion follows nesting depth; a block that inserts itself would never
                    // end.
                    customColors.AddRange(GetCustomColorsFromInsert(insertEntity, entityDictionary));
                    continue;
                }
                string result;
                if (entityDictionary.ContainsKey(entity.GetType())
                    && IsCustomLayer(entity, out result)
                    && !customColors.Contains(result))
                {
                    customColors.Add(result);
                }
            }

            return customColors;
        }

        /// <summary>
        /// Summary: Maps a custom layer (string) to a given layer.
        /// </summary>
        /// <param name="layerString">Takes a layer in string form (essentially an index).</param>
        /// <returns>Returns the layer from the layer string, defaults to reference.</returns>
        public Layer GetCustomLayer(string layerString)
        {
            Layer layer;
            // Any string without a user mapping, including unknown colors, falls back to the
            // reference layer.
            if (CustomLayerMapping != null && CustomLayerMapping.TryGetValue(layerString, out layer))
            {
                return layer;
            }

            return Project.DefaultReferenceLayer;
        }

        /// <summary>
        /// Summary: Maps a custom layer (index) to a given layer.
        /// </summary>
        /// <param name="colorIndex">The index to map a layer to.</param>
        /// <returns>A layer associated to a given color index.</returns>
        public Layer GetCustomLayer(int colorIndex)
        {
            // Color numbers are keyed by their decimal text, so 7 looks up "7", matching the keys
            // in CustomLayerMapping.
            return GetCustomLayer(colorIndex.ToString());
        }

        /// <summary>
        /// Conversion from dxf to quaneren native units.
        /// </summary>
        /// <param name="d">The number.</param>
        /// <param name="units">The units.</param>
        /// <returns>The native number.</returns>
        public static double ToNative(double d, LengthUnits units)
        {
            return Units.GetUnits(units).ToNative(d);
        }

        /// <summary>
        /// Conversion from quaneren native to dxf units.
        /// </summary>
        /// <param name="d">The number.</param>
        /// <param name="units">The units.</param>
        /// <returns>The dxf number.</returns>
        public static double FromNative(double d, LengthUnits units)
        {
            return Units.GetUnits(units).FromNative(d);
        }

        /// <summary>
        /// Converts a DxfVertex2D to a Quaneren Point2d.
        /// </summary>
        public static Point2d ToPoint(DxfVertex2D vertex, LengthUnits units)
        {
            // Z is dropped; only X and Y are scaled into native units.
            return new Point2d(ToNative(vertex.Position.X, units), ToNative(vertex.Position.Y, units));
        }

        /// <summary>
        /// Converts a DxfVertex3D to a Quaneren Point2d.
        /// </summary>
        public static Point2d ToPoint(DxfVertex3D vertex, LengthUnits units)
        {
            return new Point2d(ToNative(vertex.Position.X, units), ToNative(vertex.Position.Y, units));
        }

        /// <summary>
        /// Converts a DxfLwPolyline.Vertex to a Quaneren Point2d.
        /// </summary>
        public static Point2d ToPoint(DxfLwPolyline.Vertex vertex, LengthUnits units)
        {
            return new Point2d(ToNative(vertex.X, units), ToNative(vertex.Y, units));
        }

        /// <summary>
        /// Converts a Vector3D to a Quaneren Point2d.
        /// </summary>
        public static Point2d ToPoint(Vector3D vertex, LengthUnits units)
        {
            return new Point2d(ToNative(vertex.X, units), ToNative(vertex.Y, units));
        }

        /// <summary>
        /// Converts a Point2D to a Quaneren Point2d.
        /// </summary>
        public static Point2d ToPoint(Point2D point, LengthUnits units)
        {
            return new Point2d(ToNative(point.X, units), ToNative(point.Y, units));
        }

        /// <summary>
        /// Converts a Point3D to an QuaneRen Point2d
        /// </summary>
        public static Point2d ToPoint(Point3D point, LengthUnits units)
        {
            return new Point2d(ToNative(point.X, units), ToNative(point.Y, units));
        }

        public static Point3D ToPoint3D(Point2d point, LengthUnits units)
        {
            // The 2D point is converted back to file units and placed at Z = 0.
            return new Point3D(
                new Point2D(
                    FromNative(point.X, units),
                    FromNative(point.Y, units)),
                0.0);
        }

        public static Point2D ToPoint2D(Point2d point, LengthUnits units)
        {
            return new Point2D(
                FromNative(point.X, units),
                FromNative(point.Y, units));
        }

        /// <summary>
        /// Converts a Matrix4D to an QuaneRen Transform2d, ignoring the z-vector.
        /// </summary>
        public static Transform2d Transform2dFromTransform4d(Matrix4D tm)
        {
            // Only the X and Y rows and columns of the linear part are copied; the Z terms are
            // dropped, so an extrusion direction of (0, 0, -1) mirrors about the Y axis.
            Transform2d transform = new Transform2d
            {
                Data = new[,]
                {
                    { tm.M00, tm.M01, 0 },
                    { tm.M10, tm.M11, 0 },
                    { 0, 0, 1.0 }
                }
            };

            return transform;
        }
    }
}
