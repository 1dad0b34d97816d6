/*
 * Print layout choice: text, barcode, or both together.
 */
namespace Quaneren.Core.Entities
{
    public enum PrintLayout
    {
        Text,
        Barcode,
        TextAndBarcode
    }
}
