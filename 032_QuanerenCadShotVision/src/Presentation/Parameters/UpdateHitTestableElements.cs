/*
 * Has no members, so an instance carries no data beyond its type.
 */
namespace Quaneren.CadShotVision.Presentation.Parameters
{
    public class UpdateHitTestableElements
    {
    }
}
