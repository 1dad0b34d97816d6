// Stand-in for WW.Cad (no registry serves it): the drawing model that Quaneren.Conversion reads from
// and writes to DXF.
using System;
using System.Collections.Generic;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Objects;
using WW.Cad.Model.Tables;

namespace WW.Cad.Model
{
    /// <summary>
    /// A drawing: header, layers, block definitions, model-space entities and layouts.
    /// </summary>
    public class DxfModel
    {
        /// <summary>
        /// The layer table, by name without regard to case.
        /// </summary>
        internal readonly Dictionary<string, DxfLayer> LayerTable = new Dictionary<string, DxfLayer>(StringComparer.OrdinalIgnoreCase);

        public DxfModel(DxfVersion version)
            : this()
        {
            Version = version;
        }

        internal DxfModel()
        {
            Header = new DxfHeader();
            Entities = new List<DxfEntity>();
            Blocks = new List<DxfBlock>();
            Layouts = new DxfLayoutCollection();
            LayerTable.Add(DxfLayer.DefaultName, new DxfLayer(DxfLayer.DefaultName));
        }

        internal DxfVersion Version { get; set; }

        public DxfHeader Header { get; }

        /// <summary>
        /// The model-space entities.
        /// </summary>
        public List<DxfEntity> Entities { get; }

        /// <summary>
        /// The block definitions, without the model and paper space blocks.
        /// </summary>
        public List<DxfBlock> Blocks { get; }

        /// <summary>
        /// The model layout and one layout per paper space.
        /// </summary>
        public DxfLayoutCollection Layouts { get; }

        /// <summary>
        /// The layer the entity is on; layer "0" for an entity that names none.
        /// </summary>
        public DxfLayer GetLayer(DxfEntity entity)
        {
            return entity.Layer ?? GetOrAddLayer(DxfLayer.DefaultName);
        }

        internal DxfLayer GetOrAddLayer(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                name = DxfLayer.DefaultName;
            }

            if (!LayerTable.TryGetValue(name, out DxfLayer layer))
            {
                layer = new DxfLayer(name);
                LayerTable.Add(name, layer);
            }

            return layer;
        }
    }
}
