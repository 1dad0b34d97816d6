using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Imaging.States
{
    /// <summary>
    /// An <see cref="State"/> of the <see cref="IEditor"/> when the user is interacting with <see cref="Canvas"/>.
    /// </summary>
    public abstract class ViewerNavigation : State
    {
    }
}
