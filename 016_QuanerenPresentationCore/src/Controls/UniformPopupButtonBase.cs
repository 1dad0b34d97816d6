using System.Windows.Controls;

namespace Quaneren.Presentation.Core.Controls
{
    /// <summary>
    /// Common base of the uniform buttons (UniformButton, UniformPopupButton). It adds nothing to
    /// Button; each subclass gets its look from the default style keyed to its own type.
    /// </summary>
    public abstract class UniformPopupButtonBase : Button
    {
    }
}
