
/*
 * Auto-nest settings: a maximum duration and the units it is given in.
 */
namespace Quaneren.Core.Nesting
{
    public interface IAutoNestSettings : ISettingsBase
    {
        int MaximumDuration { get; set; }

        TimeUnits SelectedMaximumDurationUnits { get; set; }
    }
}
