/*
 * Exposes a read-only float Angle together with the RotationVisual that an implementer supplies.
 */
namespace Quaneren.Presentation.Pattern.States
{
    using Quaneren.Presentation.Core.Editors.Visuals;

    public interface IRotationVisualProvider
    {
        float Angle { get; }

        RotationVisual RotationVisual { get; }
    }
}
