// Stand-in for WW.Cad (no registry serves it): a block definition of the BLOCKS section.
using System.Collections.Generic;
using WW.Cad.Model.Entities;
using WW.Math;

namespace WW.Cad.Model.Tables
{
    /// <summary>
    /// A named group of entities that inserts place in the drawing.
    /// </summary>
    public class DxfBlock : DxfTableRecord
    {
        public DxfBlock(string name)
            : base(name)
        {
            Entities = new List<DxfEntity>();
        }

        public List<DxfEntity> Entities { get; }

        /// <summary>
        /// The block's base point (group 10), the point of the block that an insert puts at its
        /// insertion point.
        /// </summary>
        internal Point3D BasePoint { get; set; }
    }
}
