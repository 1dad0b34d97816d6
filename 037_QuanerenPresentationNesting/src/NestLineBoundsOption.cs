/*
 * Two options naming how far nest line bounds extend: to the copies or to the material.
 */
namespace Quaneren.Presentation.Nesting
{
    public enum NestLineBoundsOption
    {
        ExtendToCopies,
        ExtendToMaterial
    }
}
