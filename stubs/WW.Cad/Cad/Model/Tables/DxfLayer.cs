// Stand-in for WW.Cad (no registry serves it): a layer of the LAYER table.
using WW.Cad.Model.Entities;

namespace WW.Cad.Model.Tables
{
    /// <summary>
    /// A layer; entities on it that are colored by layer take its color.
    /// </summary>
    public class DxfLayer : DxfTableRecord
    {
        internal const string DefaultName = "0";

        public DxfLayer(string name)
            : base(name)
        {
            Color = EntityColor.FromIndex(7);
        }

        /// <summary>
        /// The layer color; a layer that is off keeps its color here (the file stores it negative).
        /// </summary>
        public EntityColor Color { get; internal set; }
    }
}
