/*
 * Enumerates three window kinds, backed by int values 0 to 2.
 */
namespace Quaneren.Common.UI
{
    public enum WindowType : int
    {
        Warning,
        Confirmation,
        Information
    }
}
