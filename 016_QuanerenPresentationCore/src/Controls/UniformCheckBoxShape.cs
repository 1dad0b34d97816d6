/*
 * Two check box shapes; Square is zero and so is the enum default.
 */
namespace Quaneren.Presentation.Core.Controls
{
    public enum UniformCheckBoxShape
    {
        Square,
        Checkmark,
    }
}
