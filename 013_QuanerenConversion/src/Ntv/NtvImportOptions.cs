/*
 * An empty options type, handed unchanged to every entity converter.
 */
namespace Quaneren.Conversion.Ntv {
    public class NtvImportOptions { }
}
