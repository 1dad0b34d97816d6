/*
 * Kind of material library message: Normal, Confirmation, Warning or Error.
 */
namespace Quaneren.Core.Nesting.MaterialLibrary.Data
{
    public enum MessageType
    {
        Normal,
        Confirmation,
        Warning,
        Error
    }
}
