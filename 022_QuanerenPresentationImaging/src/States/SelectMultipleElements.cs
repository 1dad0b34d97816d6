using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Imaging.States
{
    /// <summary>
    /// Represents the state of selecting multiple elements.
    /// </summary>
    public class SelectMultipleElements : State
    {
    }
}
