// Stand-in for WW.Cad (no registry serves it): DIMENSION and ATTDEF entities, which Quaneren.Conversion
// only recognizes to skip.
namespace WW.Cad.Model.Entities
{
    /// <summary>
    /// A dimension (DIMENSION); its drawing is in an anonymous block.
    /// </summary>
    public class DxfDimension : DxfEntity
    {
        internal DxfDimension()
        {
        }
    }

    /// <summary>
    /// An attribute definition of a block (ATTDEF).
    /// </summary>
    public class DxfAttributeDefinition : DxfEntity
    {
        internal DxfAttributeDefinition()
        {
        }

        internal override bool HasObjectCoordinates
        {
            get { return true; }
        }
    }
}
