/*
 * Exposes the formatting culture and a separate user-interface culture.
 */
namespace Quaneren.Presentation.Core.Data
{
    public interface ICultureInfoSettings
    {
        System.Globalization.CultureInfo CultureInfo { get; }
        System.Globalization.CultureInfo UICultureInfo { get; }
    }
}
