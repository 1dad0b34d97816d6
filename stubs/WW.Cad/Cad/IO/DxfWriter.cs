// Stand-in for WW.Cad (no registry serves it): the writer of ASCII DXF files that Quaneren.Conversion
// exports.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Tables;
using WW.Math;

namespace WW.Cad.IO
{
    /// <summary>
    /// Writes a <see cref="DxfModel"/> as an ASCII DXF file of AutoCAD 2013 (AC1027, UTF-8): HEADER,
    /// CLASSES, TABLES (with the line types, text style, layers and block records used), BLOCKS,
    /// ENTITIES, OBJECTS and EOF.
    /// </summary>
    public static class DxfWriter
    {
        private const string RootDictionaryHandle = "C";
        private const string GroupDictionaryHandle = "D";
        private const int FirstFreeHandle = 0x20;

        /// <param name="binary">Binary DXF is not written; must be false.</param>
        public static void Write(string path, DxfModel model, bool binary)
        {
            // Binary output is refused with a NotSupportedException in this stub, unlike WW.Cad,
            // whose writer can also write binary DXF when this flag is true.
            if (binary)
            {
                throw new NotSupportedException("Binary DXF is not written.");
            }

            var body = new StringWriter();
            var writer = new DxfGroupWriter(body, FirstFreeHandle);
            WriteClasses(writer);
            WriteTables(writer, model, out string modelSpace, out string paperSpace, out Dictionary<DxfBlock, string> blockRecords);
            WriteBlocks(writer, model, modelSpace, paperSpace, blockRecords);
            WriteEntities(writer, model, modelSpace);
            WriteObjects(writer);
            writer.Write(0, "EOF");

            using (var file = new StreamWriter(path, false, new UTF8Encoding(false)))
            {
                var header = new DxfGroupWriter(file, 0);
                WriteHeader(header, model, writer.HandleSeed);
                file.Write(body.ToString());
            }
        }

        private static void WriteHeader(DxfGroupWriter w, DxfModel model, int handleSeed)
        {
            w.Write(0, "SECTION");
            w.Write(2, "HEADER");
            w.Write(9, "$ACADVER");
            // The version is fixed at AC1027 here, whatever version the model was created with,
            // while WW.Cad writes the file in the model's own DXF version.
            w.Write(1, "AC1027");
            w.Write(9, "$DWGCODEPAGE");
            w.Write(3, "ANSI_1252");
            w.Write(9, "$HANDSEED");
            w.Write(5, handleSeed.ToString("X", System.Globalization.CultureInfo.InvariantCulture));
            w.Write(9, "$ANGDIR");
            w.Write(70, (int)model.Header.AngularDirection);
            w.Write(9, "$INSUNITS");
            w.Write(70, (int)model.Header.InsUnits);
            w.Write(9, "$EXTNAMES");
            w.Write(290, model.Header.ExtendedNames ? 1 : 0);
            w.Write(0, "ENDSEC");
        }

        private static void WriteClasses(DxfGroupWriter w)
        {
            w.Write(0, "SECTION");
            w.Write(2, "CLASSES");
            w.Write(0, "ENDSEC");
        }

        private static string BeginTable(DxfGroupWriter w, string name, int count)
        {
            string handle = w.NextHandle();
            w.Write(0, "TABLE");
            w.Write(2, name);
            w.Write(5, handle);
            w.Write(330, "0");
            w.Write(100, "AcDbSymbolTable");
            w.Write(70, count);
            return handle;
        }

        private static string BeginRecord(DxfGroupWriter w, string type, string table, string subclass, string name)
        {
            string handle = w.NextHandle();
            w.Write(0, type);
            w.Write(5, handle);
            w.Write(330, table);
            w.Write(100, "AcDbSymbolTableRecord");
            w.Write(100, subclass);
            w.Write(2, name);
            w.Write(70, 0);
            return handle;
        }

        private static void WriteTables(DxfGroupWriter w, DxfModel model, out string modelSpace, out string paperSpace, out Dictionary<DxfBlock, string> blockRecords)
        {
            w.Write(0, "SECTION");
            w.Write(2, "TABLES");

            BeginTable(w, "VPORT", 0);
            w.Write(0, "ENDTAB");

            string table = BeginTable(w, "LTYPE", 3);
            foreach (string name in new[] { "ByBlock", "ByLayer", "Continuous" })
            {
                BeginRecord(w, "LTYPE", table, "AcDbLinetypeTableRecord", name);
                w.Write(3, name == "Continuous" ? "Solid line" : string.Empty);
                w.Write(72, 65);
                w.Write(73, 0);
                w.Write(40, 0.0);
            }

            w.Write(0, "ENDTAB");

            List<DxfLayer> layers = CollectLayers(model);
            table = BeginTable(w, "LAYER", layers.Count);
            foreach (DxfLayer layer in layers)
            {
                BeginRecord(w, "LAYER", table, "AcDbLayerTableRecord", layer.Name);
                w.WriteColor(layer.Color);
                w.Write(6, "Continuous");
            }

            w.Write(0, "ENDTAB");

            table = BeginTable(w, "STYLE", 1);
            BeginRecord(w, "STYLE", table, "AcDbTextStyleTableRecord", "Standard");
            w.Write(40, 0.0);
            w.Write(41, 1.0);
            w.Write(50, 0.0);
            w.Write(71, 0);
            w.Write(42, 2.5);
            w.Write(3, "txt");
            w.Write(4, string.Empty);
            w.Write(0, "ENDTAB");

            BeginTable(w, "VIEW", 0);
            w.Write(0, "ENDTAB");
            BeginTable(w, "UCS", 0);
            w.Write(0, "ENDTAB");

            table = BeginTable(w, "APPID", 1);
            BeginRecord(w, "APPID", table, "AcDbRegAppTableRecord", "ACAD");
            w.Write(0, "ENDTAB");

            string handle = w.NextHandle();
            w.Write(0, "TABLE");
            w.Write(2, "DIMSTYLE");
            w.Write(5, handle);
            w.Write(330, "0");
            w.Write(100, "AcDbSymbolTable");
            w.Write(70, 1);
            w.Write(100, "AcDbDimStyleTable");
            w.Write(71, 0);
            string record = w.NextHandle();
            w.Write(0, "DIMSTYLE");
            w.Write(105, record);
            w.Write(330, handle);
            w.Write(100, "AcDbSymbolTableRecord");
            w.Write(100, "AcDbDimStyleTableRecord");
            w.Write(2, "Standard");
            w.Write(70, 0);
            w.Write(0, "ENDTAB");

            table = BeginTable(w, "BLOCK_RECORD", model.Blocks.Count + 2);
            modelSpace = BeginRecord(w, "BLOCK_RECORD", table, "AcDbBlockTableRecord", "*Model_Space");
            paperSpace = BeginRecord(w, "BLOCK_RECORD", table, "AcDbBlockTableRecord", "*Paper_Space");
            blockRecords = new Dictionary<DxfBlock, string>();
            foreach (DxfBlock block in model.Blocks)
            {
                blockRecords[block] = BeginRecord(w, "BLOCK_RECORD", table, "AcDbBlockTableRecord", block.Name);
            }

            w.Write(0, "ENDTAB");
            w.Write(0, "ENDSEC");
        }

        /// <summary>
        /// The layers of the layer table and those the entities name, each name once (without
        /// regard to case), layer "0" first.
        /// </summary>
        private static List<DxfLayer> CollectLayers(DxfModel model)
        {
            var layers = new Dictionary<string, DxfLayer>(StringComparer.OrdinalIgnoreCase);
            var order = new List<DxfLayer>();
            void Add(DxfLayer layer)
            {
                if (!layers.ContainsKey(layer.Name))
                {
                    layers.Add(layer.Name, layer);
                    order.Add(layer);
                }
            }

            Add(model.GetOrAddLayer(DxfLayer.DefaultName));
            foreach (DxfLayer layer in model.LayerTable.Values)
            {
                Add(layer);
            }

            foreach (DxfEntity entity in model.Entities.Concat(model.Blocks.SelectMany(b => b.Entities)))
            {
                if (entity.Layer != null)
                {
                    Add(entity.Layer);
                }
            }

            return order;
        }

        private static void WriteBlock(DxfGroupWriter w, string name, string record, DxfEntity[] entities, Point3D basePoint)
        {
            w.Write(0, "BLOCK");
            w.Write(5, w.NextHandle());
            w.Write(330, record);
            w.Write(100, "AcDbEntity");
            w.Write(8, DxfLayer.DefaultName);
            w.Write(100, "AcDbBlockBegin");
            w.Write(2, name);
            w.Write(70, 0);
            w.Write(10, basePoint);
            w.Write(3, name);
            w.Write(1, string.Empty);
            w.Owner = record;
            foreach (DxfEntity entity in entities)
            {
                entity.Write(w);
            }

            w.Write(0, "ENDBLK");
            w.Write(5, w.NextHandle());
            w.Write(330, record);
            w.Write(100, "AcDbEntity");
            w.Write(8, DxfLayer.DefaultName);
            w.Write(100, "AcDbBlockEnd");
        }

        private static void WriteBlocks(DxfGroupWriter w, DxfModel model, string modelSpace, string paperSpace, Dictionary<DxfBlock, string> blockRecords)
        {
            w.Write(0, "SECTION");
            w.Write(2, "BLOCKS");
            var origin = new Point3D(0, 0, 0);
            WriteBlock(w, "*Model_Space", modelSpace, new DxfEntity[0], origin);
            WriteBlock(w, "*Paper_Space", paperSpace, new DxfEntity[0], origin);
            foreach (DxfBlock block in model.Blocks)
            {
                WriteBlock(w, block.Name, blockRecords[block], block.Entities.ToArray(), block.BasePoint);
            }

            w.Write(0, "ENDSEC");
        }

        private static void WriteEntities(DxfGroupWriter w, DxfModel model, string modelSpace)
        {
            w.Write(0, "SECTION");
            w.Write(2, "ENTITIES");
            w.Owner = modelSpace;
            foreach (DxfEntity entity in model.Entities)
            {
                entity.Write(w);
            }

            w.Write(0, "ENDSEC");
        }

        /// <summary>
        /// The root dictionary with the (empty) group dictionary.
        /// </summary>
        private static void WriteObjects(DxfGroupWriter w)
        {
            w.Write(0, "SECTION");
            w.Write(2, "OBJECTS");
            w.Write(0, "DICTIONARY");
            w.Write(5, RootDictionaryHandle);
            w.Write(330, "0");
            w.Write(100, "AcDbDictionary");
            w.Write(281, 1);
            w.Write(3, "ACAD_GROUP");
            w.Write(350, GroupDictionaryHandle);
            w.Write(0, "DICTIONARY");
            w.Write(5, GroupDictionaryHandle);
            w.Write(330, RootDictionaryHandle);
            w.Write(100, "AcDbDictionary");
            w.Write(281, 1);
            w.Write(0, "ENDSEC");
        }
    }
}
