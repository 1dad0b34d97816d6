/*
 * Exposes the configured UpdateQueryFrequency value, which consumers can only read.
 */
namespace Quaneren.Common.UI.Updates
{
    public interface IUpdateQuerySettings
    {
        UpdateQueryFrequency UpdateQueryFrequencySetting { get; }
    }
}
