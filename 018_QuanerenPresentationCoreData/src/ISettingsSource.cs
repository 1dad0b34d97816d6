/*
 * Anything that holds a settable reference to the presentation settings source.
 */
namespace Quaneren.Presentation.Core.Data
{
    public interface ISettingsSource
    {
        IPresentationSettingsSource SettingsSource { get; set; }
    }
}
