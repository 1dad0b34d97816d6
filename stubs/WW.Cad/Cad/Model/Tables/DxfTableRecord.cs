// Stand-in for WW.Cad (no registry serves it): the common base of named table records.
namespace WW.Cad.Model.Tables
{
    /// <summary>
    /// A named record of a drawing table (layer, block).
    /// </summary>
    public abstract class DxfTableRecord
    {
        internal DxfTableRecord(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
