/*
 * Field used to group part templates, with None as 0.
 */
namespace Quaneren.Core.Entities.Parts
{
    public enum PartTemplateGroupBy
    {
        None,
        Cost,
        Vendor,
        UnitOfMeasure,
        LengthUnits,
    }
}
