/*
 * Read-only switches for automatically assigning grade and group fill colors.
 */
namespace Quaneren.Presentation.Core.Data
{
    public interface IFillColorSettings
    {
        bool SetGradeColorAutomatically { get; }

        bool SetGroupColorAutomatically { get; }
    }
}
